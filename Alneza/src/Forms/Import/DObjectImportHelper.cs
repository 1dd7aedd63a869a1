/*
 * Runs the import of a DObject through the import editor chosen for it and records the outcome on
 * an import row. Import either hands the work to a Task from TaskForm or calls the same work and
 * completion handlers directly, so both paths share task_DoWorkStatic and
 * task_TaskCompletedStatic. Import1 imports one object inside a task the caller already owns.
 * ImportRow is the state they all share: createRow sets it, each editor receives it, and it is
 * marked Applyed once the work ends.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using Service;

namespace Calculation.Forms.Import
{
	public class DObjectImportHelper
	{
			#region fields

			private Row importRow;
			#endregion



		#region methods
			/// <param name="createRow">Создавать новый объект импорта</param>
			/// <param name="inTask">Если true, то загружать объект в отдельном потоке</param>
			public void Import(DObject obj, bool createRow, bool inTask)
			{
				// When createRow is false the previous ImportRow is reused, and it may be null if
				// none was ever set.
				if (createRow)
					ImportRow = DObjectImportForm.CreateRow(obj);

				if (inTask)
				{
					Task task = TaskForm.AddTask("Обновление данных по составу", false);
					task.DoWork += task_DoWorkStatic;
					task.TaskCompleted += task_TaskCompletedStatic;
					task.StartTask(obj);
				}
				else
				{
					// The direct path has no worker, so the handlers are called in order with a
					// null sender. The completion args carry the work's Result and Cancel, and an
					// exception thrown by the work leaves Import before completion runs.
					System.ComponentModel.DoWorkEventArgs e = new System.ComponentModel.DoWorkEventArgs(obj);
					task_DoWorkStatic(null, e);
					task_TaskCompletedStatic(null, new System.ComponentModel.RunWorkerCompletedEventArgs(e.Result, null, e.Cancel));
				}
			}

			/// <param name="createRow">Создавать новый объект импорта</param>
			public void Import1(DObject obj, bool createRow, Task task)
			{
				if (createRow)
					ImportRow = DObjectImportForm.CreateRow(obj);

				DObjectImportBase editor;
				if (obj != null)
				{
					// Unlike task_DoWorkStatic, this path ignores HasChildFileTypes and imports
					// only obj itself.
					editor = DObjectHelper.Instance.GetEditor(ImportRow, obj);
					obj.SetParent();
					if (editor != null)
						editor.Prepare(obj);
					if (editor != null)
						editor.Import(task, ImportRow, obj);
					else
						IxsafenMessage.ShowError("Не найден обработчик импорта");
				}

				// The row is marked applied whenever it exists, whether or not an editor was found
				// or obj was null.
				if (ImportRow != null)
				{
					// Any failure during check-out, save or check-in is shown to the user, and the
					// row stays unapplied.
					try
					{
						ImportRow.CheckOut();
						ImportRow["Applyed"] = true;
						DatabaseHelper.Connector.SaveRow(ImportRow);
						ImportRow.CheckIn(true);
					}
					catch (Exception ex)
					{
						IxsafenMessage.ShowError(ex.Message);
					}


				}
			}

#endregion

	#region properties

			public Row ImportRow
			{
				get
				{
					return importRow;
				}
				set
				{
					importRow = value;
				}
			}
			#endregion



		#region eventhandlers


			/// <summary>
			/// Unsubscribes first so that a reused Task does not run these handlers twice, then
			/// records that the import was applied unless the work failed or was cancelled.
			/// </summary>
			void task_TaskCompletedStatic(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
			{
				Task task = Task.GetTask(sender);
				if (task != null)
				{
					task.DoWork -= task_DoWorkStatic;
					task.TaskCompleted -= task_TaskCompletedStatic;
				}

				if (ImportRow != null && e.Error == null && !e.Cancelled)
				{
					try
					{
						ImportRow.CheckOut();
						ImportRow["Applyed"] = true;
						DatabaseHelper.Connector.SaveRow(ImportRow);
						ImportRow.CheckIn(true);
					}
					catch (Exception ex)
					{
						IxsafenMessage.ShowError(ex.Message);
					}
				}
			}

			void task_DoWorkStatic(object sender, System.ComponentModel.DoWorkEventArgs e)
			{
				DObject obj = e.Argument as DObject;
				Task task = Task.GetTask(sender);

				DObjectImportBase editor;
				if (obj != null)
				{
					// A missing HasChildFileTypes value counts as false. When it is true, each
					// child is cloned, and the clone is re-parented, prepared and imported; a
					// child with no editor shows an error and the loop goes on to the next child.
					if (obj.GetValue("HasChildFileTypes") != null && Convert.ToBoolean(obj.GetValue("HasChildFileTypes")))
					{
						foreach (DObject child in obj.Childs)
						{
							DObject childTemp = child.Clone(true);
							editor = DObjectHelper.Instance.GetEditor(ImportRow, childTemp);
							childTemp.SetParent();
							if (editor != null)
								editor.Prepare(childTemp);
							if (editor != null)
								editor.Import(task, ImportRow, childTemp);
							else
								IxsafenMessage.ShowError("Не найден обработчик импорта");
						}
					}
					else
					{
						editor = DObjectHelper.Instance.GetEditor(ImportRow, obj);
						obj.SetParent();
						if (editor != null)
							editor.Prepare(obj);
						if (editor != null)
							editor.Import(task, ImportRow, obj);
						else
							IxsafenMessage.ShowError("Не найден обработчик импорта");

					}
				}
			}
		#endregion
	}
}
