/*
 * Handler signature receiving a sender and TooltipEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void ToolTipEventHandler(object sender, TooltipEventArgs e);
}
