/*
 * A formula delegate taking CreateFormulaEventArgs, plus an interface holding one delegate for
 * creating and one for checking.
 */
namespace Calculation.Controls.DataGrid.Editor
{
    public delegate void RepositoryItemCreateFormula(CreateFormulaEventArgs args);

    public interface IRepositoryItemCreateFormula
    {
        RepositoryItemCreateFormula CreateFormulaMethod { get; set; }

        RepositoryItemCreateFormula CanCreateFormulaMethod { get; set; }
    }
}
