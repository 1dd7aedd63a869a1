/*
 * Handler signature receiving a sender and CreateFormulaEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void CreateFormulaEventHandler(object sender, CreateFormulaEventArgs e);
}
