/*
 * Edits and searches the production schedule shown in the Gantt chart. It can refresh the chart,
 * delete selected operation times, add repair or idle intervals to a workplace, split an operation
 * at the timeline cursor, and select or find items. Each editing method locks chart and structure
 * updates, then changes rows and calls sd.ReloadZakazs to rebuild the model. It then unlocks in a
 * finally block and redraws with UpdateChart. Find passes the first operation row of each batch to
 * FindForm, and results come back through ApplyFind, which acts according to Mode.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Interfaces;
using Calculation.Controls.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Service;
using Service;
using Proizvodstvo.Plugin.Client.Shedule;

using GanttChart;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database.Interfaces;


namespace Proizvodstvo.Plugin.Client
{
	partial class ShedullerGraphicForm
	{
		/// <summary>
		/// Unlocking and redrawing sit in finally, so a failing reload still leaves the chart
		/// unlocked and redrawn; calculate is passed straight to UpdateChart.
		/// </summary>
		void RefreshChart(bool calculate=true)
		{
			LockUpdateChart();
			LockUpdateStructure();
			try
			{
				sd.ReloadZakazs();
			}
			finally
			{
				UnLockUpdateChart();
				UnLockUpdateStructure(true);
				UpdateChart(calculate, true);
			}

		}

		void DeleteObjects()
		{
			LockUpdateChart();
			LockUpdateStructure();
			// Stays false when the user declines, so the finally block unlocks without redrawing.
			bool updateChart=false;
			try
			{
				if( IxsafenMessageOld.ShowQuestion ( string.Format("Удалить {0} {1}",ganttChartControl.MainSelected.Count, HelperMethods.GetNumericCase(ganttChartControl.MainSelected.Count, "элемент", "элемента", "элементов") ) ) == DialogResult.Yes )
				{
					updateChart=true;
					foreach(var e in ganttChartControl.MainSelected)
					{
						POperTime oper = e.Tag as POperTime;
						Row row = null;
						if(oper.POper!=null)
							row = oper.POper.Row;
						// When the operation time has no operation, or its operation has no row,
						// the owner is taken as the workplace stored under the element's Key.
						if(row==null)
						{
							var rm = sd.RabMesta[(Guid)e.Key];
							row=rm.Row;
						}
						// The row is unlinked from its owner and then registered as deleted on
						// that owner.
						row.RemoveLink(oper.Row);
						row.AddDeleted(oper.Row);
					}
					sd.ReloadZakazs();
				}
				
			}
			finally
			{
				UnLockUpdateChart();
				UnLockUpdateStructure(true);
				if(updateChart)
					UpdateChart(true, true);
			}
		}

		void AddRabMestoTime(bool remont)
		{
			LockUpdateChart();
			LockUpdateStructure();
			try
			{
				PRabMesto rm = (ganttChartControl.HeaderOnLine.Tag as PRabMesto);
				if(rm==null)
				{
					IxsafenMessage.ShowError("Не выбрано рабочее место");
					return;
				}
				// Both times start at the timeline cursor, so the dialog opens with a zero-length
				// interval for the user to adjust.
				Row row = Part.GetChapter("OperTime").CreateObject() as Row;
				dynamic dop = row;
				dop.TimeStart = ganttChartControl.TimeLinePoint;
				dop.TimeEnd = ganttChartControl.TimeLinePoint;
				dop.RabMesto = rm.Row;
				if(remont)
					dop.OperTimeType = Enum_Enum_OperTimeType.Remont;
				else
					dop.OperTimeType = Enum_Enum_OperTimeType.Prostoi;
				RowDialog rd = new RowDialog(row);
				DialogResult result = rd.ShowDialog();
				// Retry is accepted the same as OK.
				if((result==DialogResult.OK)||(result==DialogResult.Retry))
				{
					rm.Row.AddLink(row);
					rm.AddOperTime(new POperTime(row));
				}
			}
			finally
			{
				UnLockUpdateChart();
				UnLockUpdateStructure(true);
				// Passes false, so the chart is redrawn without recalculation.
				UpdateChart(false, true);
			}
		}

		void SplitOper()
		{
			// Works on the first selected element only and expects it to belong to an operation.
			POperTime oper = ganttChartControl.MainSelected[0].Tag as POperTime;
			if (oper.Kolvo == 0)
			{
				IxsafenMessage.ShowWarning("Невозможно разбить операцию без количества");
				return;
			}
			DateTime timeCursor=ganttChartControl.TimeLinePoint;
			TimeSpan ts= timeCursor - oper.TimeStart;
			// Counts the units that fit between the start of this operation time and the cursor,
			// at TSh minutes per unit: 90 minutes at TSh 30 gives 3.
			int left=(int)(ts.TotalMinutes / oper.POper.TSh);
			//новый диалог разделения
			dynamic fd=DialogManager.Instance.GetDialogByName("SelectShedullerSplitOperOptions");
			fd.Row.All=oper.Kolvo;
			fd.Row.Left=left;
			if(fd.ShowDialog()!=DialogResult.OK)
			{
				return;
			}
			LockUpdateChart();
			LockUpdateStructure();

			try
			{
				// The dialog returns Left, the units kept here, and Rigth, the units moved out.
				int oldKolvo = (int)fd.Row.Left;
				int right = (int)fd.Row.Rigth;
				int oldRight = oldKolvo;
				
				//оперативки
				int rhs = oldRight;
				var idx=oper.POper.OperTimes.IndexOf(oper);

				// rhs is Left plus the Kolvo of all earlier times of the operation, which stays
				// with the original. With earlier times 5 and 4, Left 3 and operation Kolvo 20,
				// the original keeps 12 and the clone gets 8.
				for (int i = 0; i < idx; i++)
				{
					rhs += oper.POper.OperTimes[i].Kolvo;
				}
				int all = oper.POper.Kolvo;
				Row operRow = oper.POper.Row;
				//создадим клон операции для правого
				Row rhsOper = operRow.Clone(true, false) as Row;
				dynamic ddrhsOper = rhsOper;
				ddrhsOper.Kolvo = oper.POper.Kolvo - rhs;
				oper.POper.Kolvo = rhs;
				//делаем ссылку между новой операцией и партией
				Row partiaRow = oper.POper.Partia.Row;
				// The clone is linked to the same batch row as the original operation.
				Link operPartiaLink = partiaRow.CreateLink(typeof(Link), rhsOper) as Link;
				partiaRow.AddLink(operPartiaLink);
				//--операция переезжает к партии
				foreach (Link link in operRow.OwnLinks)
				{
					// Non-OperTime children are cloned onto the new operation; operation times are
					// redistributed below.
					if (link.ChildChapter.Type != "OperTime")
					{
						var newLink = link.ChildRow.Clone(true, false) as Row;
						rhsOper.AddLink(newLink);
					}
				}
				//--удаляем все операции начиная с текущей
				for (int i = idx; i < oper.POper.OperTimes.Count; i++)
				{
					operRow.RemoveLink(oper.POper.OperTimes[i].Row);
				}
				//--к правой операции добавим операции начиная со следующей
				for (int i = idx+1; i < oper.POper.OperTimes.Count; i++)
				{
					rhsOper.AddLink(oper.POper.OperTimes[i].Row);
				}
				
				var end=oper.TimeEnd;
				
				// The moved part becomes a clone ending at the old end. With end 12:00, right 2
				// and TSh 30, it starts at 11:00, and the kept part now ends at 11:00.
				if(right>0)
				{
					Row leftOper=oper.POper.OperTimes[idx].Row.Clone(true,false) as Row;
					dynamic ddleftOper=leftOper;
					ddleftOper.Kolvo=right;
					ddleftOper.TimeStart=oper.TimeEnd-IxsafenDateTime.GetTimeSpan(right*oper.POper.TSh);
					end=ddleftOper.TimeStart;
					
					rhsOper.AddLink(leftOper);
				}
				// The current time is relinked to the original only if it keeps units; otherwise
				// it stays removed.
				if (oldKolvo>0) //если леый остался
				{
					//--после разделения операции записываем тайминги правой операции в левую
					oper.Kolvo = oldKolvo;
					//--тайминги
					oper.TimeEnd=end;
					operRow.AddLink(oper.Row);
				}


				sd.ReloadZakazs();
			}
			finally
			{
				UnLockUpdateChart();
				UnLockUpdateStructure(true);
				
			}
			// Runs only when the split completes without an exception.
			UpdateChart(true, true);			
		}
		
		/// <summary>
		/// Clears the selection even when izdelie is null. Returns true once the batch's series is
		/// found, whether or not any element matched operTime.
		/// </summary>
		public bool SelectItem(PIzdPartia izdelie, POperTime operTime)
		{
			ganttChartControl.ClearSelection();
			if(izdelie==null)
				return false;
			foreach(Series serie in ganttChartControl.Series)
			{
				if (serie.Tag == izdelie)
				{
					serie.SetSelected(true);
					if(operTime==null)
						return true;
					foreach(var e in serie.Elements)
					{
						if(e.Tag==operTime)
						{
							e.UI.MainSelected=true;
							
						}
					}
					return true;
				}
			}
			return false;
		}
		
		void Find()
		{
			ObjectBaseList list = new ObjectBaseList();
			foreach ( PIzdelie izd in sd.PIzdelia.Values )
			{
				bool add=true;
				// With no active order, products from every order are included.
				if(ActiveZakaz!=null)
				{
					add=(izd.PZakaz==ActiveZakaz);
				}
				if(add)
				{
					foreach (PIzdPartia p in izd.Partias)
					{
						// A batch is represented by its first operation row, and batches without
						// operations are skipped.
						if (p.Opers.Count > 0)
						{
							list.Add(p.Opers[0].Row);
						}
					}
				}
			}
			
			var form = new Proizvodstvo.Plugin.Client.Shedule.FindForm(this, list);
			form.Show();
		}
		
		internal void ApplyFind(DBObjectList objects)
		{
			// Only the first found object is used. Its product and batch rows are mapped back to
			// model objects by ObjectId, and partia stays null if no batch matches.
			if(objects.Count>0)
			{
				dynamic d = objects[0];
				Row prow = d.Izdelie as Row;
				Row izdeliePartiaRow = d.IzdPartia as Row;
				PIzdelie izdelie = null;
				if(sd.PIzdelia.ContainsKey(prow.ObjectId))
				{
					izdelie = sd.PIzdelia[prow.ObjectId];
				}
				
				PIzdPartia partia=null;
				if(izdelie!=null)
				{
					partia = izdelie.Partias.Find(x => x.Row.ObjectId == izdeliePartiaRow.ObjectId);
				}
				if(Mode==Mode.Chart)
				{
					this.FindIzdelie(izdelie.PZakaz, partia);
				}
				if(Mode==Mode.Zakaz)
				{
					this.FindZakazModeIzdelie(izdelie);
				}
				if(Mode==Mode.ZakazTree)
				{
					this.FindZakazTreeModeIzdelie(izdelie);
				}
			}
		}
	}
}
