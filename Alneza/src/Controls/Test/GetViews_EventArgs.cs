/*
 * Declares the handler signature for events that carry GetViews_EventArgs.
 */
namespace Calculation.Controls.Test
{
    public delegate void GetViews_EventHandler(object sender, GetViews_EventArgs e);
}
