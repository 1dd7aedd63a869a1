using Calculation.Controls;
using DevExpress.XtraEditors.Filtering;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Calculation.Database;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    /// <summary>
    /// Контрол: таблица отображения расписания PShedul
    /// </summary>
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
    }
}
