/*
 * Modal property editor for an object grid's filter. It rejects multi-selection, then keeps or
 * creates the filter name and fills the tree's filter from the grid's FilterChapter. It stores the
 * filter text in FilterBody and returns the name.
 */
namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using Calculation.BaseControls;
	using Calculation.Database;
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;

	/// <summary>
	/// Конвертер фильтра списка объектов.
	/// </summary>
	internal class FormObjectsGridFilterEditor : UITypeEditor
	{
		/// <inheritdoc/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With several controls selected the instance is an array. Editing is then refused
			// with an exception rather than applied to one control.
			if (context.Instance is Array)
				throw new Exception("Запрещено редактирование более одного выделенного элемента");
			// An existing non-blank filter name is kept, so repeated edits update the same filter;
			// only a blank or whitespace name gets a new GUID.
			var treeElement = (context.Instance as FormObjectGrid).Tree;
			// Если не указано имя фильтра, создаем его
			if (string.IsNullOrWhiteSpace(treeElement.FilterName))
				treeElement.FilterName = Guid.NewGuid().ToString();
			FormObjectGrid gridControl = context.Instance as FormObjectGrid;
			// Получаем указанную таблицу
			var chapter = gridControl.FilterChapter;
			// Заполняем фильтр значениями свойств
			treeElement.FilterProperties(chapter, null, true, false);
			var body = treeElement.Filter.GetString();
			(context.Instance as FormObjectGrid).FilterBody = body;
			return treeElement.FilterName;
		}
	}
}
