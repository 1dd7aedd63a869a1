/*
 * Declares the link command flags, which are edited through a flags editor and converted for
 * display by a custom converter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls
{
    /// <summary>
    /// Same bit values as the plain link command enum.
    /// </summary>
    [Flags]
    [Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum VisibleLinkCommandEnum
    {
        All = 0,
        /// <summary>
        /// None equals All, so a zero value carries both names.
        /// </summary>
        None = All,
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
