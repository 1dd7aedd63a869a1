using System.ComponentModel;

namespace Reports.Plugin.QuadeDor.Items.Service
{
    /// <summary>
    /// Kind of value a mask formats. The values start at 1: the mask editor's list index is the value minus one.
    /// </summary>
    public enum MaskType
    {
        [Description("Текст")]
        Text = 1,
        [Description("Число")]
        Number = 2,
        [Description("Дата/время")]
        DateTime = 3
    }
}
