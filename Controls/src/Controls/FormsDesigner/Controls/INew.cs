/*
 * Contract exposing a settable flag that marks whether something is new.
 */
namespace Calculation.Controls.FormsDesigner.Controls
{
    public interface INew
    {
        bool IsNew { get; set; }
    }
}
