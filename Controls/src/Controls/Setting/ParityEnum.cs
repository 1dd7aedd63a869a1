/*
 * Serial parity choices with display descriptions. Their declaration order gives the values 0 to 4
 * in the same order as System.IO.Ports.Parity, so a cast between the two maps each member by
 * number.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls.Setting;
using System.IO.Ports;

namespace Calculation.Controls.Setting
{
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum ParityEnum
    {
        [Description("Нет")]
        None,
        [Description("Отрицательная четность(odd)")]
        Odd,
        [Description("По нулевому биту(even)")]
        Even,
        [Description("По единичному биту(mark)")]
        Mark,
        [Description("По нулевому биту(space)")]
        Space
    }
}
