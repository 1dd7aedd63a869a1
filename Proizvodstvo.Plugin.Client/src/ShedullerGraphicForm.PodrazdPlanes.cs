/*
 * Creates a division work plan for the division in the first selected Gantt header. Unsaved
 * schedule changes must be saved first, then a dialog asks for the date range, which starts at the
 * chart cursor time or the current time. The plan row is created, workplace rows tied to that
 * section or workshop are collected, and the plan form fills the plan's items, optionally limited
 * to the selected orders. A plan with items is saved and checked in; an empty one is deleted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList;
using GanttChart;
using OfficeOpenXml;
using Service;
using Part = Calculation.Database.Part;

namespace Proizvodstvo.Plugin.Client
{
	public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
		
		private void AddPodrazdPlanes()
		{
			// Headers are read before any save; headers[0] later supplies the division, so at
			// least one header must be selected.
			List<Header> headers = ganttChartControl.SelectedHeaders;

			// Declining the save prompt aborts the whole creation.
			if (Modified)
			{
				var result = IxsafenMessageOld.ShowQuestion("Перед созданием плана работы необходимо сохранить изменения. Сохранить изменения?",
					MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
					Save(false, false);
				else
					return;
			}

			dynamic fd = DialogManager.Instance.GetDialogByName("ShedullerSelectPlaneDays");
			((dynamic) fd).SD = sd;
			((IElementWithProperties) fd.Row).SetPropertyBrowsable("Smena", false);

			DateTime date = IxsafenDateTime.CurrentTime;
			if (ganttChartControl.CurrentTime != IxsafenDateTime.MinValue) //если установили на графике курсор, то СОЗДАЕМ план на стартовую дату
				date = ganttChartControl.CurrentTime;
			// Start and End get the same date, so the default range is a single day.
			fd.Row.Start = date;
			fd.Row.End = date;
			bool anyErrorOccured = false;
			if (fd.ShowDialog() == DialogResult.OK)
			{
				dynamic plane = null;
				// The lock and the wait form are released in the finally block even if plan
				// creation throws.
				LockUpdateStructure();
				Wait.ShowWaitForm();
				try
				{
					dynamic form = FormManager.Instance.GetFormByName("Form.PodrazdDocDayPlane");
					var div = headers[0].Tag as Row;

					plane = Part.GetChapter("PodrazdDocDayPlane").CreateObject() as Row;
					plane.Podrazd = div;
					plane.CreationDate = fd.Row.Start;
					plane.CreationDateTo = fd.Row.End;
					var text = "";
					plane.Create(true);

					var sd1 = sd;
					var uchastki = new ObjectBaseList();
					// Copies the workplace values into a list before iterating.
					var workPlaces = new List<PRabMesto>(sd.RabMesta.Values);
					foreach (PRabMesto rabMesto in workPlaces)
					{
						// Despite its name, uchastki collects workplace rows: for a section, those
						// whose Uchastok is the division; for a workshop, those whose section
						// belongs to it.
						if (div.ChapterElement.Type == "Uchastok")//если создается по участку
						{
							if (((dynamic)rabMesto.Row).Uchastok != null && ((dynamic)rabMesto.Row).Uchastok == div) 
								uchastki.Add(rabMesto.Row);
						}
						if (div.ChapterElement.Type == "Podrazd")//если создается по цеху
						{
							if (((dynamic)rabMesto.Row).Uchastok != null && ((dynamic)rabMesto.Row).Uchastok.Podrazd != null && ((dynamic)rabMesto.Row).Uchastok.Podrazd == div) //добавление об-в, в которых запланировали на нашем цехе
								uchastki.Add(rabMesto.Row);
						}
					}
					if (((dynamic) fd).SelectedZakazs != null && ((dynamic) fd).SelectedZakazs.Count > 0)
					{
						// With two selected orders, the comment gets this header line plus two
						// caption lines.
						text += "Созданный план фильтруется по документам: " + System.Environment.NewLine;
						foreach (var selectedZakaz in ((dynamic) fd).SelectedZakazs)
						{
							text += selectedZakaz.Caption + System.Environment.NewLine;
						}
					}
					form.CreateItems(plane, uchastki, sd1, ((dynamic) fd).SelectedZakazs);

					plane.BeforeSave(plane);

					plane.Comment = text;
					// An empty plan is deleted and plane becomes null, so nothing is saved or
					// opened.
					if (plane.ChildRows.Count == 0)
					{
						anyErrorOccured = true;
						API.PrintOutput(new ImportEvent("Не удалось создать план работы подразделения '" + div.Caption +
						                                "' отсутствуют операции ", EventResult.Error, ""));
						plane.Delete();
						plane = null;
					}

					if (plane != null)
					{
						plane.SaveAll();
						plane.CheckIn(false);
					}

					// The schedule is saved whether or not a plan was kept.
					Save(true, false);
				}
				finally
				{
					Wait.HideWaitForm();
					UnLockUpdateStructure();
				}


				// The error flag is set only for an empty plan, so plane is non-null here.
				if (!anyErrorOccured)
				{
					API.PrintOutput(new ImportEvent("Создан план работы подразделения " + plane.Caption, EventResult.Success, "", plane));
					IxsafenMessage.ShowInformation("План работы подразделения создан успешно");
				}
				else
					IxsafenMessage.ShowWarning("План работы подразделения создать не удалось");
				if (fd.Row.Show)
				{
					if (plane != null)
						API.Open(plane);
				}
			}
		}

    }
}
