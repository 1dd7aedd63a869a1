/*
 * Handler signature receiving a sender and NeedCellDataEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void NeedCellDataEventHandler(object sender, NeedCellDataEventArgs e);
}
