/*
 * Writes diagnostic entries to LogManager when a schedule row changes in one of three ways: a
 * completed row is deleted, its Completed flag turns false, or its TimeEnd is set to
 * IxsafenDateTime.MinValue while it is still completed. Each entry is a separator, a tagged
 * caption and the current stack trace, which shows the call path that made the change.
 */
using System;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using BaseControls;
using Controls;
using Service;
using PartNamespace2;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {
        void r_Changed(dynamic sender, IsChanged_EventArgs e)
        {
            try
            {
                // If sender is not an ObjectBase, t is null and the next line throws. The empty
                // catch swallows that and any logging error.
                var t = sender as ObjectBase;
                if (t.Deleted && ((dynamic)t).Completed)
                {
                    LogManager.Add("====================================================");
                    LogManager.Add("RowDeleted " + ((dynamic)t).GetFullCaption());
                    LogManager.Add(Environment.StackTrace);

                }

                if (e.PropertyName == "Completed")
                {
                    // This reads the current value, so a row is logged only when it is no longer
                    // completed.
                    if (!sender.Completed)
                    {
                        LogManager.Add("====================================================");
                        LogManager.Add("RowCompleted " + ((dynamic)t).GetFullCaption());
                        LogManager.Add(Environment.StackTrace);
                    }
                }



                if (e.PropertyName == "TimeEnd")
                {
                    if (sender.TimeEnd == IxsafenDateTime.MinValue && sender.Completed)
                    {
                        LogManager.Add("====================================================");
                        LogManager.Add("RowTimeEnd " + ((dynamic)t).GetFullCaption());
                        LogManager.Add(Environment.StackTrace);
                    }
                }

            }
            catch { }
        }
    }
}
