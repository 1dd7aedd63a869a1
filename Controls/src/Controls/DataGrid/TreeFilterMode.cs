/*
 * Flags for tree filtering: children, parents, or All, which combines both.
 */
using System;

namespace Calculation.Controls.DataGrid
{
    [Flags]
    public enum TreeFilterMode
    {
        Childs = 1,
        Parents = 2,
        All = Childs | Parents
    }
}
