/*
 * Contract for a form element with a settable hidden flag named Hidded.
 */
namespace Calculation.Controls.FormsDesigner.Controls
{
    public interface IShowElement
    {
        bool Hidded { get; set; }
    }
}
