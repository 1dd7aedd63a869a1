/*
 * Handler signature receiving a sender and CellTagEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void CellTagEventHandler(object sender, CellTagEventArgs e);
}
