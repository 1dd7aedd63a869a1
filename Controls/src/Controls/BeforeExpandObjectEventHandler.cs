/*
 * Handler signature receiving a sender and BeforeExpandObjectEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void BeforeExpandObjectEventHandler(object sender, BeforeExpandObjectEventArgs e);
}
