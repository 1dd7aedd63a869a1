/*
 * Flags that select object link commands, each a separate bit combinable with OR; All is zero,
 * with no bit set.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls
{
    [Flags]
    [Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum VisibleObjectLinkCommandEnum
    {
        All = 0,
        Find = 1,
        SelectAll = 2,
        OpenCard = 4,
        Refresh = 8
    }
}
