/*
 * Creates daily shift plan documents from the workplace headers selected in the Gantt chart.
 * AddPlanes makes the user save pending edits, then locks database messages and structure updates
 * while a dialog collects the date range, shift and orders. Each selected header yields one plan:
 * either for its workplace or, when department-level plans are enabled, one plan per department.
 * When several headers are selected the plans share one group record. Plans that get no operations
 * are deleted, and the wait form and locks are released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;
using GanttChart;
using Service;
using Calculation.BaseControls;

namespace Proizvodstvo.Plugin.Client
{
	public partial class ShedullerGraphicForm
	{
		void AddPlanes()
		{
			// Holds the departments and workplace plans already created in this run; the loop uses
			// it to skip repeated departments.
			ObjectBaseList updaterow = new ObjectBaseList();
			List<Header> planes = ganttChartControl.SelectedHeaders;
			API.PrintOutputDebug("ganttChartControl.SelectedHeaders " + ganttChartControl.SelectedHeaders.Count.ToString());
			// Plans are built from the saved schedule, so unsaved edits must be saved first;
			// answering No aborts without creating anything.
			if(Modified)
			{
				var result = Calculation.Controls.IxsafenMessageOld.ShowQuestion("Перед созданием плана работы необходимо сохранить изменения. Сохранить изменения?", MessageBoxButtons.YesNo);

				if (result == DialogResult.Yes)
					Save(false, false);
				else
					return;
			}
			// These three calls are undone in the same order category by the outer finally block,
			// so an exception or cancelled dialog still releases them.
			Calculation.BaseControls.Wait.ShowWaitForm();
			Calculation.Database.Service.DBMessagesService.Lock(false);
			LockUpdateStructure();

            try
            {
	            dynamic dialog = Calculation.Controls.DialogManager.Instance.GetDialogByName("ShedullerSelectPlaneDays", false);
                dialog.SD = sd;
                // The dialog's range defaults to the chart's current time when one is set,
                // otherwise to the current clock time, as a single-instant range.
                DateTime DC = IxsafenDateTime.CurrentTime;
                if (ganttChartControl.CurrentTime != IxsafenDateTime.MinValue)
                    DC = ganttChartControl.CurrentTime;
                dialog.Row.Start = DC;
                dialog.Row.End = DC;
                if (dialog.ShowDialog() == DialogResult.OK)
                {

                    // Every plan in this run gets the same comment: one line per selected order
                    // caption, or empty when no orders were chosen.
                    string comment = "";
                    if (dialog.SelectedZakazs != null && dialog.SelectedZakazs.Count > 0)
                    {
                        foreach (var i in dialog.SelectedZakazs)
                        {
                            comment += i.Caption + Environment.NewLine;
                        }
                    }

                    var nv = new ObjectBaseList();
                    dynamic gr = null;
                    dynamic doc = null;
                    dynamic DCForm = Calculation.Controls.FormManager.Instance.GetFormByName("Form.DocDayPlane");
                    // error becomes true if any plan came out empty, even when others succeeded;
                    // success counts saved plans and decides whether the group survives.
                    bool error = false;
                    int success = 0;
                    try
                    {

                        API.PrintOutputDebug("ganttChartControl.SelectedHeaders " + ganttChartControl.SelectedHeaders.Count.ToString());
                        foreach (Header p in planes)
                        {
                            Row rabMesto = null;
                            dynamic podrazd = null;
                            dynamic rabMestoGroup = null;
                            // Headers whose tag is not a workplace entry are skipped, but they
                            // still count in planes.Count for the group decision.
                            if (p.Tag as PRabMesto == null)
                            {
                                continue;
                            }

                            podrazd = (p.Tag as PRabMesto).Uchastok;
                            rabMesto = (p.Tag as PRabMesto).Row;
                            rabMestoGroup = (p.Tag as PRabMesto).RabMestoGroup;

                            if (podrazd != null)
                            {
                                if (ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane)
                                {
                                    // Department-level planning needs both the global option and
                                    // the department's own flag; the workplace is then cleared so
                                    // one plan covers the whole department. For example, two
                                    // selected workplaces of such a department give one plan.
                                    if (podrazd.CreateDocDayPlane)
                                    {
                                        rabMesto = null;

                                        // The workplace group is kept on the department plan only
                                        // if that group also allows department plans.
                                        if (rabMestoGroup != null && !rabMestoGroup.CreateDocDayPlane)
                                            rabMestoGroup = null;
                                    }
                                }
                            }
                            else
                            {
                                rabMesto = (p.Tag as PRabMesto).Row;
                            }

                            // A department whose plan was created is kept in updaterow, so a second
                            // header of it is skipped. A department whose first plan came out empty
                            // can still be tried again by a later header.
                            if (rabMesto == null && updaterow.Find(x => x.ObjectId == podrazd.ObjectId) != null)
                            {
	                            continue;
                            }

                            // A group is made only when more than one header is selected, and only
                            // once per run, named after the first plan's workplace or department.
                            if (planes.Count > 1 && gr == null)
                            {
                                gr = Part.GetChapter("DocDayPlaneGroup").CreateObject() as Row;
                                // Uses the workplace caption, or the department caption when the
                                // plan is department-level, plus the dialog's start and end
                                // values.
                                gr.Name = string.Format("{0} - {1} - {2}", (rabMesto ?? podrazd).Caption, dialog.Row.Start, dialog.Row.End);
                                gr.Create(true);
                                gr.CheckIn(false);

                            }

                            doc = Part.GetChapter("DocDayPlane").CreateObject() as Row;
                            if (sd.PSchedule != null)
	                            doc.Document = sd.PSchedule.Row;
                            doc.Comment = comment;
                            doc.RabMesto = rabMesto;
                            doc.RabMestoGroup = rabMestoGroup;
                            doc.Podrazd = podrazd;
                            doc.CreationDate = dialog.Row.Start;
                            doc.CreationDateTo = dialog.Row.End;
                            doc.DocDayPlaneGroup = gr;
                            doc.Smena = dialog.Row.Smena;

                            // SetObjects runs before ChildRows is cleared, so any rows it may have
                            // added are removed before CreateItems fills the plan.
                            DCForm.SetObjects(doc);
                            doc.ChildRows.Clear();
                            nv.Add(doc);

                            ShedulerData sdata = sd;
                            doc.Create(true);

                            // Fills the plan's child rows from the schedule data and selected
                            // orders; the child count afterwards decides whether the plan is kept.
                            DCForm.CreateItems(doc, sdata, dialog.SelectedZakazs);

                            // An empty plan is reported for its workplace and, if set, its
                            // department, then deleted. doc is nulled so it is not opened later.
                            if (doc.ChildRows.Count == 0)
                            {
                                error = true;
                                if (rabMesto != null)
	                                API.PrintOutput(new Calculation.Interfaces.ImportEvent("Не удалось создать сменное задание для раб. места " + rabMesto.Caption + " отсутствуют операции ", EventResult.ERROR, ""));
                                if (podrazd != null)
	                                API.PrintOutput(new Calculation.Interfaces.ImportEvent("Не удалось создать сменное задание для подразделения " + podrazd.Caption + " отсутствуют операции ", EventResult.ERROR, ""));
                                doc.Delete();
                                doc = null;
                            }
                            else
                            {
                                // Department-level plans record the department, which the
                                // duplicate check above matches by ObjectId; workplace plans
                                // record the document itself.
                                updaterow.Add(rabMesto == null ? podrazd : doc);
                                DCForm.BeforeSave(doc);
                                API.PrintOutputDebug("doc.ChildRows.Count" + doc.ChildRows.Count.ToString());

                                success++;

                                // Each plan is saved, checked in and committed on its own, so
                                // plans created before a later failure stay stored.
                                doc.SaveAll();
                                doc.CheckIn(false);
                                API.Documents.Commit(doc, false);
                                API.PrintOutput(new Calculation.Interfaces.ImportEvent("Создано сменное задание " + doc.Caption, EventResult.SUCCESS, "", doc));
                            }
                        }
                        // A group whose plans were all empty is deleted, so no empty group
                        // remains.
                        if (gr != null)
                        {
                            if (success == 0)
                            {
                                API.PrintOutput(new Calculation.Interfaces.ImportEvent("Не удалось создать группу планов работы " + gr.Caption + " отсутствуют планы в группе ", EventResult.ERROR, ""));
                                gr.Delete();
                                gr = null;
                            }
                            else
                            {
                                API.PrintOutput(new Calculation.Interfaces.ImportEvent("Создана группа сменных заданий", EventResult.SUCCESS, "", gr));
                            }
                        }
                        // Saves the schedule after all plans are processed; this runs only if the
                        // loop finishes without an exception.
                        Save(true, false);
                    }
                    finally
                    {
                    }
                    if (!error)
	                    IxsafenMessage.ShowInformation("Сменные задания созданы успешно");
                    else
	                    IxsafenMessage.ShowWarning("Сменные задания  созданы с ошибками");
                    // The group is opened if it exists; otherwise only the last plan attempted,
                    // and only if it was kept.
                    if (dialog.Row.Show)
                    {
                        if (gr != null)
	                        API.Open(gr);
                        else
                        {
	                        if (doc != null)
		                        API.Open(doc);
                        }
                    }

                }
            }
            finally
            {
	            // Releases the locks taken before the dialog, on every exit path including cancel
	            // and exceptions.
	            Calculation.Database.Service.DBMessagesService.Unlock();
	            UnLockUpdateStructure(true);
	            Calculation.BaseControls.Wait.HideWaitForm();
            }
		}
	}
}
