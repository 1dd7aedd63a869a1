/*
 * Handler signature receiving a sender and ValueChangedEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
