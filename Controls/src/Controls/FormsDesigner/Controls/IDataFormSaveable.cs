/*
 * Contract for a form element that saves itself with a single call.
 */
namespace Calculation.Controls.FormsDesigner.Controls
{
    public interface IDataFormSaveable
    {
        void Save();
    }
}
