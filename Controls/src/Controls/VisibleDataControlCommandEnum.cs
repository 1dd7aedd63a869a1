/*
 * Declares the data control command flags, which are edited through a flags editor and shown
 * through a custom converter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls
{
    /// <summary>
    /// Bit flags with All as zero; each command has its own bit.
    /// </summary>
    [Flags]
    [Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum VisibleDataControlCommandEnum
    {
        All = 0,
        BaseVersions = 1,
        NonActualVersion = 2,
        ActualVersion = 4,
        HaveParent = 8,
        OpenCard = 16,
        Find = 32,
        SelectAll = 64,
        Add = 128,
        Remove = 256,
        Default = All,
        /// <summary>
        /// None is a set bit, 512, unlike All and Default, which are both zero.
        /// </summary>
        None = 512,
        Edit = 1024,
        /// <summary>
        /// Delete aliases Remove, so both names give 256.
        /// </summary>
        Delete = Remove,
        Filter = 2048,
        FilterByObject = 4096
    }
}
