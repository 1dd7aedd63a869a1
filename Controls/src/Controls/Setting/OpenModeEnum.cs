/*
 * Choice of opening as a card or in an editor, each with a display description.
 */
using System.ComponentModel;

namespace Calculation.Controls.Setting
{
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum OpenModeEnum
    {
        [Description("Карточка")]
        Card,
        [Description("Редактор")]
        Editor 
    }
}
