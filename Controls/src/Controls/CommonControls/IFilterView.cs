/*
 * Contract for a view with toggles for base, parent and actual versions, a selected grid filter,
 * and button filters.
 */
using System.Collections.Generic;
using Calculation.Controls.Filters;

namespace Calculation.Controls.CommonControls
{
    public interface IFilterView
    {
        bool ShowBaseVersions { get; set; }
        bool ShowHaveParent { get; set; }
        bool ShowActualVersions { get; set; }

        IGridFilter SelectedFilter { get; }

        List<IGridButtonFilter> ButtonFilters { get; }

    }
}
