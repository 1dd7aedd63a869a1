/*
 * Grid filter with options, shown as a checkable button with a default state and an image.
 */
namespace Calculation.Controls.Filters
{
    public interface IGridButtonFilter : IGridOptionsFilter, IGridFilter
    {
        bool DefaultChecked { get; set; }

        bool Checked { get; set; }

        System.Drawing.Image ButtonImage { get; set; }
    }
}
