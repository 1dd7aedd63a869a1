/*
 * Inherited, yes or no choice for saving form values; Inherited is zero, the default.
 */
namespace Calculation.Controls.FormsDesigner.Controls
{
    public enum SaveFormsValuesMode
    {
        Inherited,
        Yes,
        No
    }
}
