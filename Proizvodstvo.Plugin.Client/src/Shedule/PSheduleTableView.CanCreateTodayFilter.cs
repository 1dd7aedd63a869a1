using System;
using System.Windows.Forms;
using Calculation.Forms;
using Calculation.Database;
using Calculation;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using System.Linq.Expressions;
using Calculation.Controls;
using DevExpress.XtraPrinting;

using Service;

using Calculation.Interfaces;
using BaseControls;
using Calculation.Properties;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    partial class PSheduleTableView
    {
        /// <summary>
        /// Keeps jobs planned for today that are not completed and have no actual start, recorded
        /// as IxsafenDateTime.MinValue.
        /// </summary>
        bool FilterCanCreateToday(Calculation.Database.ObjectBase obj)
        {
            // Members bind at runtime, so an object without these properties throws here.
            dynamic o = obj;
            // At 14:30 the window is 00:00 today to 00:00 tomorrow, both ends excluded.
            DateTime now = IxsafenDateTime.CurrentTime.Date;
            DateTime now_next = now.AddDays(1);
            //Дата начала > сегодня
            return (
            (o.TimeStartPlan > now ||
            o.TimePzPlan > now)
             && o.TimeStartPlan < now_next
             && o.Completed == false && o.TimeStart == IxsafenDateTime.MinValue
             );
        }

    }
}
