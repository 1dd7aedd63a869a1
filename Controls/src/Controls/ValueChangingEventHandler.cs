/*
 * Handler signature receiving a sender and ValueChangingEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);
}
