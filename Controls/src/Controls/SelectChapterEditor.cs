/*
 * Text editor for picking a chapter. Its ellipsis button opens a chapter selector over all
 * chapters of the active part's configuration. Confirming the dialog stores the chosen chapter,
 * and its caption becomes the shown text.
 */
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Controls.Dialogs;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace Calculation.Controls
{
	public class SelectChapterEditor : IxsafenTextBox
	{
		private BaseChapter selectedChapter;

		public SelectChapterEditor() : base()
		{
			this.Update();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			// The ellipsis button is added only at run time, not in the designer.
			if (!this.DesignMode)
				this.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis) });
		}

		public BaseChapter SelectedChapter
		{
			get { return selectedChapter; }
			set
			{
				// Setting null clears the text as well as the selection.
				selectedChapter = value;
				if (value != null)
					this.Text = selectedChapter.Caption;
				else
					this.Text = "";
			}
		}

		protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
		{
			ChapterSelectorDlg dlg = new ChapterSelectorDlg(DataSchema.Instance.ActivePart.Config.AllChapters, false);
			dlg.SystemDialog = false;
			dlg.ConfigTree.ExpandAll();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				this.SelectedChapter = dlg.ConfigTree.SelectedChapter;
			}
			// The dialog is disposed whether or not the user confirmed it.
			dlg.Dispose();
		}
	}

}
