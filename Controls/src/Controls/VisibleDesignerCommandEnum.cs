/*
 * Flags that select designer commands, edited with a flags editor. All and None are both zero, so
 * they cannot be told apart.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls
{
    [Flags]
    [Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum VisibleDesignerCommandEnum
    {
        All = 0,
        None = All,
        AddRow = 1,
        AddLink = 2,
        Remove = 4,
        SelectAll = 8
    }
}
