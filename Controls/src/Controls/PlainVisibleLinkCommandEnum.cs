/*
 * Flags that select link commands, edited with a flags editor. Each command owns its own bit, so
 * values combine with bitwise OR, and All is zero, the value with no bit set.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls
{
    [Flags]
    [Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum PlainVisibleLinkCommandEnum
    {
        All = 0,
        CreateRow = 1,
        CreateVersion = 2,
        AddRow = 4,
        AddFromCommonChapter = 8,
        RemoveLink = 16,
        Refresh = 32,
        Find = 64,
        SelectAll = 128,
        OpenCard = 256
    }
}
