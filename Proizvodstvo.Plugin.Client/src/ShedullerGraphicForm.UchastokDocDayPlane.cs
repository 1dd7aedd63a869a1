/*
 * Creates an Uchastok daily plan document for the first header selected in the Gantt chart. The
 * user is first offered a save of pending changes, then picks a date range in a dialog. A new
 * document row is filled through the Uchastok_DocDayPlane form's CreateItems from the work places
 * whose row belongs to that Uchastok. The document is saved and checked in if it got child rows,
 * and deleted otherwise. Chart structure updates are locked and a wait form is shown while it is
 * built; both are released in a finally block, and the result is reported as an output event and a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
        private void AddUchastokDocDayPlane()
        {
            var s = ganttChartControl.SelectedHeaders;
            // Declining the save aborts the whole operation, so no document is built while there
            // are unsaved changes.
            if (Modified)
            {
                DialogResult res = IxsafenMessageOld.ShowQuestion("Перед созданием задания на участок необходимо сохранить изменения. Сохранить изменения?", MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                    Save(false, false);
                else
                    return;
            }

            dynamic f = DialogManager.Instance.GetDialogByName("ShedullerSelectPlaneDays") as FormDialog;
            ((dynamic)f).SD = sd;
            ((IElementWithProperties)f.Row).SetPropertyBrowsable("Smena", false);

            // Both ends of the dialog's range default to the chart's current time, falling back to
            // the system time when the chart holds MinValue.
            DateTime dt = IxsafenDateTime.CurrentTime;
            if (ganttChartControl.CurrentTime != IxsafenDateTime.MinValue)
                dt = ganttChartControl.CurrentTime;
            f.Row.Start = dt;
            f.Row.End = dt;

            // Er is set only when the new document ends up with no child rows; it chooses between
            // the success and the warning message.
            bool Er = false;
            if (f.ShowDialog() == DialogResult.OK)
            {
                dynamic UchastokDocDayPlaneR = null;
                LockUpdateStructure();
                Wait.ShowWaitForm();
                try
                {
                    dynamic f2 = FormManager.Instance.GetFormByName("Form.Uchastok_DocDayPlane");

                    Row Uchastok = s[0].Tag as Row;
                    UchastokDocDayPlaneR = Part.GetChapter("UchastokDocDayPlane").CreateObject() as Row;
                    UchastokDocDayPlaneR.NeedCommit = false;
                    UchastokDocDayPlaneR.Uchastok = Uchastok;
                    UchastokDocDayPlaneR.CreationDate = f.Row.Start;
                    UchastokDocDayPlaneR.CreationDateTo = f.Row.End;
                    string Comment = "";
                    UchastokDocDayPlaneR.Create(true);
                    ShedulerData SD = sd;
                    ObjectBaseList Zakazs = new ObjectBaseList();
                    List<PRabMesto> listSD = new List<PRabMesto>(sd.RabMesta.Values);
                    // The type check sits inside the loop, so if the selected row's chapter type
                    // is not "Uchastok" no work place is added and Zakazs stays empty.
                    foreach (var t in listSD)
                        if (Uchastok.ChapterElement.Type == "Uchastok")
                        {
                            if (((dynamic)t.Row).Uchastok != null && ((dynamic)t.Row).Uchastok == Uchastok)
                            {
                                Zakazs.Add(t.Row);
                            }
                        }
                    // The comment gets one caption line per selected Zakaz; with none selected it
                    // stays empty.
                    if (((dynamic)f).SelectedZakazs != null && ((dynamic)f).SelectedZakazs.Count > 0)
                    {
                        foreach (var z in ((dynamic)f).SelectedZakazs)
                        {
                            Comment += z.Caption + System.Environment.NewLine;
                        }
                    }

                    f2.CreateItems(UchastokDocDayPlaneR, Zakazs, SD, ((dynamic)f).SelectedZakazs);

                    UchastokDocDayPlaneR.BeforeSave(UchastokDocDayPlaneR);

                    // The comment is assigned after BeforeSave has run on the document.
                    UchastokDocDayPlaneR.Comment = Comment;

                    // An empty document is deleted and set to null, so it is neither saved nor
                    // opened later; the form is still saved below in either case.
                    if (UchastokDocDayPlaneR.ChildRows.Count == 0)
                    {
                        Er = true;
                        API.PrintOutput(new ImportEvent("Не удалось создать задание участка '" + Uchastok.Caption + "' отсутствуют операции ", EventResult.Error, ""));
                        UchastokDocDayPlaneR.Delete();
                        UchastokDocDayPlaneR = null;
                    }

                    if (UchastokDocDayPlaneR != null)
                    {
                        UchastokDocDayPlaneR.SaveAll();
                        UchastokDocDayPlaneR.CheckIn(false);
                    }

                    Save(true, false);
                }
                finally
                {
                    Wait.HideWaitForm();
                    UnLockUpdateStructure(true);
                }
                if (!Er)
                {
                    // This branch runs only when Er is false, which here means the document was
                    // kept and is not null.
                    API.PrintOutput(new ImportEvent("Создано задание участка " + UchastokDocDayPlaneR.Caption, EventResult.OK, "", UchastokDocDayPlaneR));
                    IxsafenMessage.ShowInformation("Задание участка создано успешно");
                }
                else
                    IxsafenMessage.ShowWarning("Задание участка создать не удалось");
                // The Show option from the dialog opens the document only if one was actually
                // created.
                if (f.Row.Show)
                {
                    if (UchastokDocDayPlaneR != null)
                        API.Open(UchastokDocDayPlaneR);
                }
            }
        }
    }
}
