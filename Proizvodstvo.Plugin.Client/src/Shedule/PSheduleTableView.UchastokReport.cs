/*
 * Builds a work-plan report for the current section, master, date and shift, lets the user edit it
 * in a dialog, then fills its items, saves it, logs it and opens it. Database messages stay locked
 * for the whole run and are unlocked in the outer finally. The wait form is shown only around the
 * report steps and is hidden even if one of them throws. Unsaved form changes must be saved first,
 * or nothing is created.
 */
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using DevExpress.XtraGrid.Views.Grid;
using Proizvodstvo.ObjectTypes;
using Service;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {

        private void CreateUchastokReport()
        {
            // The lock is taken before the try, so the matching Unlock in the finally runs on
            // every exit, including the early return.
            DBMessagesService.Lock(false);
            try
            {
                if (Form.Modified)
                {
                    var q = IxsafenMessage.ShowQuestion("Перед созданием отчета необходимо сохранить изменения. Сохранить изменения?", MessageButtons.YesNo);
                    if (q == MessageResult.Yes)
                        Form.Save();
                    else
                    {
                        // Declining the save ends here: the outer finally still unlocks, and the
                        // wait form has not been shown yet.
                        return;
                    }
                }

                Wait.ShowWaitForm();
                try
                {
                    var chapter = (Part.GetChapter(@"ReportUchastokDocDayPlane") as ChapterElement);

                    
                        dynamic report = chapter.CreateObject();
                        report.Uchastok = this.CurrentUchastok;
                        report.Master = this.CurrentMaster;
                        report.CreationDate = this.CurrentDate;
                        // Both date bounds get the same current date, so the report covers a
                        // single day.
                        report.CreationDateTo = this.CurrentDate; 
                        report.Smena = this.CurrentSmena;
                        report.NeedCommit = false;

                        // Only on OK is the report linked to the schedule row, filled, saved and
                        // opened; cancelling leaves it unsaved.
                        if (RowDialog.Execute(report) == System.Windows.Forms.DialogResult.OK)
                        {
                            report.Document = sd.PSchedule.Row;

                            if (grid.Checked.Count > 0)
                            {
                                ObjectBaseList opers = new ObjectBaseList();
                                foreach (dynamic row in grid.Checked)
                                {
                                    if (row.Oper != null)
                                    {
                                        foreach (OperTime op in ((row.Oper as Calculation.Database.Row).OwnLinks.FindChapterLinks("OperTime").ToObjectsList()))
                                        {
                                            // For example, if an oper has three OperTime links,
                                            // two pointing to this row and one of those completed,
                                            // only that one is added.
                                            if ((op.DayPlaneRow == row) && op.Completed)
                                            {
                                                opers.Add(op);
                                            }

                                        }
                                    }


                                }
                                report.CreateItemsOperTimes(opers);
                            }
                            else
                            {
                                // With no rows checked, items come from the report's own
                                // CreateItems instead of chosen operation times.
                                report.CreateItems();
                            }
                       
                        (report as Calculation.Database.Row).SaveAll();
                        // Logging and opening come after SaveAll, so both refer to the saved
                        // report.
                        Calculation.Database.API.PrintOutput(new ImportEvent("Создан отчет по плану работы " + report.Caption, EventResult.OK, "", report), false);
                        Calculation.Database.API.Open(report);
                                            }
                }
                finally
                {
                    Wait.HideWaitForm();
                }
            }
            finally
            {
                DBMessagesService.Unlock();
            }
        }
    }
}
