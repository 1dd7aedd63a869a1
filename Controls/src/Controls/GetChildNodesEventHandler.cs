/*
 * Handler signature receiving a sender and GetChildNodesEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void GetChildNodesEventHandler(object sender, GetChildNodesEventArgs e);
}
