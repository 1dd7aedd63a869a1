/*
 * Splitter states, including the transitional Expanding and Collapsing phases.
 */
namespace Calculation.Controls
{
    public enum SplitterState
    {
        Collapsed,
        Expanding,
        Expanded,
        Collapsing
    }
}
