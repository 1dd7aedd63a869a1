using System.ComponentModel;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Order matches System.IO.Ports.StopBits, because the listener casts the stored value straight
    /// to it.
    /// </summary>
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum StopBitsEnum
    {
        [Description("Нет")]
        None,
        [Description("1")]
        One,
        [Description("2")]
        Two,
        [Description("1.5")]
        OnePointFive
    }
}
