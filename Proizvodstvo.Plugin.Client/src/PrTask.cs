/*
 * Configures a set of order rows, either on a background task from the task form or synchronously
 * on the caller's thread. ConfigureZakazs can let the user refine the selection in a dialog,
 * builds settings from the dialog's row and passes rows and settings to Start. Start packs them
 * into a two-element array that task_DoWork unpacks by index. task_DoWork loads, recalculates,
 * configures, saves and disposes each row in turn while database messages are locked, and
 * task_TaskCompleted detaches the handlers afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation;
using Calculation.Common;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Interfaces;
using Controls.Dialogs;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Preview;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client
{
    public class PrTask
	{
		public static void ConfigureZakazs(ObjectBaseList zakazs, bool showDialog = false, bool inThread = true)
		{
			var chapterList = new BaseChapterList();
			chapterList.Add(Part.GetChapter("Zakaz"));
			// prEditor is dynamic, so Selected and Row resolve at runtime; settings are read from
			// its Row even when the dialog is not shown.
			dynamic prEditor = DialogManager.Instance.GetDialogByName("ConfigureZakazForm") as FormDialog;
			prEditor.Selected = zakazs;
			DBObjectList allZakazs = zakazs;
			if (showDialog)
			{
				if (prEditor.ShowDialog() != DialogResult.OK)
					return;
				allZakazs = prEditor.Selected;
			}
			// A null or empty selection, including one returned by the dialog, ends without
			// starting any work.
			if (allZakazs == null || allZakazs.Count == 0)
				return;
			var args = new PrTask();
			var settings = new ConfigureZakazSettings { RecreatePartias = prEditor.Row.RecreatePartias, RecreatePartiasKolvo = prEditor.Row.RecreatePartiasKolvo, ShowMessages = false };
			args.Start(allZakazs, settings, inThread);
		}

		internal Task task = null;

		public void Start(DBObjectList rows, ConfigureZakazSettings settings, bool inThread = true)
		{
			// When inThread is false the work runs on the caller's thread with a null sender, so
			// no task is found and no progress is reported.
			if (inThread)
			{
				task = TaskForm.AddTask("Формирование заказов");
				task.DoWork += task_DoWork;
				task.TaskCompleted += task_TaskCompleted;

				// The element order (rows, settings) must match the indexes read in task_DoWork.
				task.StartTask(new object[] { rows, settings });
			}
			else
				task_DoWork(null, new DoWorkEventArgs(new object[] { rows, settings }));
		}

		void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Task task = Task.GetTask(sender);
			if (task != null)
			{
				task.DoWork -= task_DoWork;
				task.TaskCompleted -= task_TaskCompleted;
			}
		}

		void task_DoWork(object sender, DoWorkEventArgs e)
		{
			var rows = (e.Argument as Array).GetValue(0) as DBObjectList;
			var settings = (e.Argument as Array).GetValue(1) as ConfigureZakazSettings;
			Task task = Task.GetTask(sender);
			int progress = 0;
			var handler = new ProizvodstvoHandler();
			// Unlock sits in finally, so an exception on any row still releases the lock, though
			// the remaining rows are skipped.
			Calculation.Database.Service.DBMessagesService.Lock(true);
			try
			{
				foreach (Row row in rows)
				{
					// Each row gets its own DBCache keyed by its Id, disposed after the save.
					var zakaz = handler.LoadObject(null, row, new DBCache(row.Id), global::Service.IxsafenDateTime.MaxTime, true, false) as ContentObjectRow;
					API.PrintOutput(zakaz.BaseRow.Caption);

					zakaz.Load();
					CalculateHelper.Instance.Recalculate(zakaz, zakaz.BaseRow);
					var helper = new PrHelper();
					helper.ShowMessages = false;
					helper.ConfigureZakaz(zakaz, settings);
					zakaz.Save(false);
					zakaz.Dispose();
					zakaz.DBCache.Dispose();
					API.PrintOutput("Сформирован заказ " + row.Caption, EventResult.None, "", row);
					SystemEvent.CreateEvent(row, "Сформирован заказ " + row.Caption, SystemEventResult.None);
					progress++;
					// Doubles avoid integer division: after 3 of 4 rows, 3.0 / 4.0 * 100 gives 75.
					if (task != null)
						task.ReportProgress((int)((double)progress / (double)rows.Count * 100d), progress.ToString());
				}
			}
			finally
			{
				Calculation.Database.Service.DBMessagesService.Unlock();
			}
		}
	}
}
