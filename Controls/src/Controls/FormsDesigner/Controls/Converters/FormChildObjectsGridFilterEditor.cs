/*
 * Modal property-grid editor that rebuilds the filter of a child-objects grid. It gives the grid a
 * new filter name and has the tree fill its filter with property values for the grid's current
 * chapter. It then stores the filter's string form on the grid as FilterBody.
 */
namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;

	/// <summary>
	/// Конвертер фильтра списка дочерних объектов.
	/// </summary>
	internal class FormChildObjectsGridFilterEditor : UITypeEditor
	{
		/// <inheritdoc/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without visible chapters the value comes back unchanged and no filter name is
			// generated.
			if ((context.Instance as FormChildObjectsGrid).VisibleChapters == null)
			{
				return value;
			}
			var currentChapter = (context.Instance as FormChildObjectsGrid).Grid.Chapter;
			var treeElement = (context.Instance as FormChildObjectsGrid).Tree;
			// Создаем новое имя фильтра
            (context.Instance as FormChildObjectsGrid).FilterName = Guid.NewGuid().ToString();
			// Заполняем фильтр значениями свойств
			treeElement.FilterProperties(currentChapter, null, true, false);
			var body = treeElement.Filter.GetString();
			(context.Instance as FormChildObjectsGrid).FilterBody = body;
			// The result is read from the tree's FilterName, not from the GUID just stored on the
			// grid.
			return treeElement.FilterName;
		}
	}
}
