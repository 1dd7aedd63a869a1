/*
 * Contract exposing form, dialog and report managers.
 */
namespace Calculation.Controls.Interfaces
{
    public interface IFormScript
    {
        FormManager Forms { get; }

        DialogManager Dialogs { get; }

        Calculation.Database.IReportManager Reports { get; }
    }
}
