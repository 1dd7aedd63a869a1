/*
 * Handler signature receiving a sender and SortObjectsEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void SortObjectEventHandler(object sender, SortObjectsEventArgs e);
}
