// Stands in for DevExpress.XtraTreeList.ViewInfo.TreeNodeCellState: the state flags of a tree list cell.
using System;

namespace DevExpress.XtraTreeList.ViewInfo
{
    [Flags]
    public enum TreeNodeCellState
    {
        Dirty = 0,
        Focused = 1,
        Selected = 2,
        FocusedCell = 4,
        Even = 8,
        Odd = 16,
        FocusedAndSelected = Focused | Selected
    }
}
