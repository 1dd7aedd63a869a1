namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using Calculation.Controls.Dialogs;
	using Calculation.Database;

	/// <summary>
	/// Выбор видимых разделов: типы выбранных разделов через ';'.
	/// </summary>
	internal class FormChildGridVisibleChaptersEditor : UITypeEditor
	{
		/// <inheritdoc/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (Part.ActivePart == null) return value;
			ChapterSelectorDlg dlg = new ChapterSelectorDlg(Part.ActivePart.Config, true);
			dlg.ConfigTree.MultiSelect = true;
			if (dlg.ShowDialog() != DialogResult.OK) return value;
			List<string> types = new List<string>();
			foreach (BaseChapter chapter in dlg.ConfigTree.SelectedChapters)
			{
				if (!types.Contains(chapter.Type)) types.Add(chapter.Type);
			}
			return string.Join(";", types);
		}
	}
}
