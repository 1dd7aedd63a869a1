/*
 * Handler signature receiving a sender and GetViews_EventArgs.
 */
namespace Calculation.Controls
{
    public delegate void GetViews_EventHandler(object sender, GetViews_EventArgs e);
}
