using System.ComponentModel;
using Calculation.Database;
using Calculation.Service;
using Calculation.Common;
using Calculation.Forms;
using Calculation.BaseControls;
using Calculation.Controls;

namespace C1.Plugin
{
    /// <summary>
    /// тип соединения
    /// </summary>
    [TypeConverter(typeof(Service.EnumCustomConverter))]
    public enum C1ConnectType
    {
        /// <summary>
        /// ole
        /// </summary>
        [Description("OLE")]
        Ole = 0,
        /// <summary>
        /// web
        /// </summary>
        [Description("Web")]
        Web,
        /// <summary>
        /// никакой
        /// </summary>
        [Description("Отсутствует")]
        None
    };

    /// <summary>
    /// тип соединения
    /// </summary>
    [TypeConverter(typeof(Service.EnumCustomConverter))]
    public enum C1MethodConnectType
    {
        /// <summary>
        /// ole
        /// </summary>
        [Description("OLE")]
        Ole = 0,
         /// <summary>
        /// web
        /// </summary>
        [Description("Web")]
        Web,
        /// <summary>
        /// общий
        /// </summary>
        [Description("Общий")]
        Common,
    };

}
