/*
 * Decides whether a database row may be viewed or edited in a row editor form, and opens that
 * form. Viewing needs the object to be a Row whose chapter element enables the editor, with the
 * tree-editor permission either unset or granted. Editing also needs manual editing to be allowed
 * on the object. Edit and View both show a wait form, may ask the user for a date, then create the
 * form and register it as a document. They differ only in the starting date and the editable flag
 * they pass to the form.
 */
using System;

namespace Calculation.Controls.RowEditor
{
	public class EditorRow : Editors.EditorBase
	{
		private static EditorRow instance = null;
		/// <summary>
		/// Created on first access and reused after that.
		/// </summary>
		internal static EditorRow Instance
		{
			get
			{
				if (instance == null)
					instance = new EditorRow();
				return instance;
			}
		}

		public override bool CanEdit(Database.DBObject obj)
		{
			if (CanView(obj) && obj.CanManualEdit())
				return true;
			else
				return false;
		}

		public override bool CanView(Database.DBObject obj)
		{
			if (obj is Database.Row)
			{
				// A null result means no rule is set, which counts as allowed; only an explicit
				// false blocks viewing.
				bool? canOpen = Database.Part.ActivePart.Permissions.HasPermission("CanOpenTreeEditor");
				if ((obj as Database.Row).ChapterElement.Options.UseEditor &&
					(!canOpen.HasValue || canOpen.Value))
					return true;
			}
			return false;
		}

		public override void Edit(Database.DBObject obj)
		{
			BaseControls.Wait.ShowWaitForm();
			try
			{
				// Editing starts from the current service time, while View starts from the
				// object's creation time.
				DateTime date = global::Service.IxsafenDateTime.CurrentTime;
				if ((obj as Database.Row).ChapterElement.Options.SelectDate)
				{
					Dialogs.SelectDateDialog dialog = new Dialogs.SelectDateDialog();
					// Cancelling the date dialog returns without opening a form, and the finally
					// block still hides the wait form.
					if (dialog.ShowDialog(ServiceManager.Instance.ActiveWindow) == System.Windows.Forms.DialogResult.OK)
						date = dialog.Date;
					else
						return;
				}
				// The true argument opens the form in editable mode, and the child rows mode comes
				// from the chapter element options.
				RowEditorForm form = new RowEditorForm(ServiceManager.Instance.MainForm, 
					obj as Database.ObjectBase, date, true, ((obj as Database.ObjectBase).Chapter as Database.Chapter).ChapterElement.Options.ChildRowsMode);
				Database.API.AddDocument(form);
			}
			finally
			{
				BaseControls.Wait.HideWaitForm();
			}
		}

		public override void View(Database.DBObject obj)
		{
			BaseControls.Wait.ShowWaitForm();
			try
			{
				DateTime date = (obj as Database.ObjectBase).CreationTime;
				if ((obj as Database.Row).ChapterElement.Options.SelectDate)
				{
					Dialogs.SelectDateDialog dialog = new Dialogs.SelectDateDialog();
					if (dialog.ShowDialog(ServiceManager.Instance.ActiveWindow) == System.Windows.Forms.DialogResult.OK)
						date = dialog.Date;
					else
						return;
				}
				// The false argument opens the form read-only.
				RowEditorForm form = new RowEditorForm(ServiceManager.Instance.MainForm, obj as Database.ObjectBase, date, 
					false, ((obj as Database.ObjectBase).Chapter as Database.Chapter).ChapterElement.Options.ChildRowsMode);
				Database.API.AddDocument(form);
			}
			finally
			{
				BaseControls.Wait.HideWaitForm();
			}
		}

	}
}
