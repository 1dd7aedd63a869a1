/*
 * Grid filter whose options are edited through ShowOptions and stored as a string.
 */
namespace Calculation.Controls.Filters
{
    public interface IGridOptionsFilter : IGridFilter
    {
        void ShowOptions();

        string OptionsString { get; set; }
    }
}
