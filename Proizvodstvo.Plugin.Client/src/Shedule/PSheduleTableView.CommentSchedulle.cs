/*
 * Copies a row's schedule comment onto its matching schedule entry, its operation and any attached
 * operation times, then saves the operation and the entry.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Service;


namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {

        public void CommentSchedulle(Row obj)
        {
            dynamic a = sd.PSchedule.FindRow(((dynamic)obj).Oper);
            // When no match is found, nothing changes, not even the operation's own comment.
            if (a != null)
            {
                string comment = ((dynamic)obj).CommentSchedulle;
                a.Comment = comment;
                ((dynamic)obj).Oper.Comment = comment;
                ((dynamic)obj).Oper.Save();
                // The Tag entries get the comment in memory only, as no Save is called on them
                // here.
                List<POperTime> l = obj.Tag as List<POperTime>;
                if (l != null)
                {
                    foreach (var v in l)
                    {
                        v.Comment = a.Comment;
                    }
                }
                a.Save();
            }


        }
    }
}
