/*
 * Contract for a control that supplies a caption and an image.
 */
using Calculation.Database;

namespace Calculation.Controls.CommonControls
{
    public interface ICaptionControl
    {
        string GetCaption();
        System.Drawing.Image Image { get; }
    }
}
