/*
 * Registers two Excel import commands in the main form and handles them. If the active document's
 * selected chapter has an ImportFromExcel script method and allows import, the import runs
 * directly on the current selection. Otherwise a modal import dialog opens. Status shows the
 * object command only in that case, and only that command is offered in the context menu.
 */
using System;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Interfaces;

namespace Excel.Plugin
{
	/// <summary>
	/// Описание плагина для связи с Excel
	/// </summary>
	public class ExcelPlugin : IPlugin, ICommandManager
	{
		#region IPlugin

		string IPlugin.PluginName { get { return "Плагин связи с Excel"; } }

		object IPlugin.OptionsObject
		{
			get { return null; }
		}

		Type IPlugin.OptionsType
		{
			get { return null; }
		}

		void IPlugin.InitPlugin()
		{
			Command applications = ServiceManager.Instance.MainForm.FindCommand("Applications");
			Command importMenu = ServiceManager.Instance.MainForm.FindCommand("App_Import");
			// App_ImportExcel is attached under the import menu's button, and both commands pass
			// this object as their handler.
			Command cnn = ServiceManager.Instance.MainForm.AddCommand("App_ImportExcel", "Импорт из Excel (Общий)",null,
					true, importMenu.GetMenuButton(), false, null, false, null, this);
			cnn = ServiceManager.Instance.MainForm.AddCommand("App_ImportExcelObject", "Импорт из Excel (Общий)",null,
					false, null, true, null, false, null, this);
		}

		#endregion

		#region ICommandManager

		/// <summary>
		/// Returns true only for the two command names below; their branches run identical logic.
		/// </summary>
		bool ICommandManager.Execute(ICommand sender)
		{
			switch (sender.CommandName)
			{
				case "App_ImportExcel":
					{
						bool show = true;
						
						if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
						{
							ContentForm frm = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;

							// The chapter is null when nothing is selected or the selection is not
							// a ChapterElement, and both cases fall through to the dialog.
							ChapterElement chapter = frm.SelectedChapter != null ? frm.SelectedChapter.IChapter as ChapterElement : null;
							
							if (chapter != null)
								if (chapter.HasMethod("ImportFromExcel"))
								{
									bool can = true;
									// Import is allowed when the chapter lacks CanImportFromExcel;
									// otherwise the script result is cast to bool, so it must
									// return a boolean.
									if (chapter.HasMethod("CanImportFromExcel"))
										can = (bool)chapter.ExecuteScriptMethod("CanImportFromExcel", new object[] { });
									if (can)
									{
										// Clearing the flag stops the dialog from also opening
										// after the direct import.
										show = false;
										ImportForm form = new ImportForm();
										form.SelectedChapter = chapter;
										// The button handler is called directly with null
										// arguments, and the form itself is never shown on this
										// path.
										form.bName_ButtonClick(null, null);
										// Imports with an empty first argument, using the window's
										// current selection wrapped in an ObjectBaseList.
										form.Import("", new ObjectBaseList(frm.Selected));
									}
								}
						}

						if (show)
						{
							// Fallback path: a modal dialog owned by the main form, disposed when
							// it closes.
							using (ImportForm form = new ImportForm())
								form.ShowDialog(ServiceManager.Instance.MainForm);
						}

						return true;
					}
				case "App_ImportExcelObject":
					{
						bool show = true;
						
						if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
						{
							ContentForm frm = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;

							ChapterElement chapter = frm.SelectedChapter != null ? frm.SelectedChapter.IChapter as ChapterElement : null;
							
							if (chapter != null)
								if (chapter.HasMethod("ImportFromExcel"))
								{
									bool can = true;
									if (chapter.HasMethod("CanImportFromExcel"))
										can = (bool)chapter.ExecuteScriptMethod("CanImportFromExcel", new object[] { });
									if (can)
									{
										show = false;
										ImportForm form = new ImportForm();
										form.SelectedChapter = chapter;
										form.bName_ButtonClick(null, null);
										form.Import("", new ObjectBaseList(frm.Selected));
									}
								}
						}

						if (show)
						{
							using (ImportForm form = new ImportForm())
								form.ShowDialog(ServiceManager.Instance.MainForm);
						}

						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// Only App_ImportExcelObject is handled here; it becomes visible under the same chapter
		/// checks as Execute, and false is returned for any other command.
		/// </summary>
		bool ICommandManager.Status(ICommand sender)
		{
			bool res = false;
			switch (sender.CommandName)
			{
				case "App_ImportExcelObject":
					{
						if (ServiceManager.Instance.ActiveDocumentWindow is ContentForm)
						{
							ContentForm frm = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
							if (frm.SelectedChapter != null)
							{
								ChapterElement chapter = frm.SelectedChapter != null ? frm.SelectedChapter.IChapter as ChapterElement : null;
								if (chapter != null)
									if (chapter.HasMethod("ImportFromExcel"))
									{
										bool can = true;
										if (chapter.HasMethod("CanImportFromExcel"))
											can = (bool)chapter.ExecuteScriptMethod("CanImportFromExcel", new object[] { });
										if (can)
										{
											res = true;
										}
									}
							}
						}
					}
					// Visibility follows the checks, while the command stays enabled regardless.
					sender.Visible = res;
					sender.Enabled = true;
					return true;
			}
			return false;
		}

		bool ICommandManager.CanShowInContextMenu(ICommand sender)
		{
			switch (sender.CommandName)
			{
				// Only the object-level command appears in the context menu.
				case "App_ImportExcelObject":
					return true;
			}
			return false;
		}
		#endregion
	}
}
