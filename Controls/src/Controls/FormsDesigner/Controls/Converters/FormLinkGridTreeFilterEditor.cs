/*
 * Modal property editor that builds the filter for a link tree control and handles two control
 * kinds in turn. For each kind it takes the tree and picks the chapter whose properties seed the
 * filter. It then makes sure there is a filter name, fills the filter, copies its string form into
 * the control's FilterBody and returns the name as the new value. If neither branch applies, or
 * the tree is null, the value comes back unchanged.
 */
namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using Calculation.Controls;
	using Calculation.Database;
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>
	/// Конвертер фильтра дерева объектов.
	/// </summary>
	internal class FormLinkGridTreeFilterEditor : UITypeEditor
	{
		/// <inheritdoc/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Получаем табличную часть
			if (context.Instance is FormLinkGridTree)
			{
				// The chapter is the first visible link template. With an empty list,
				// FirstOrDefault passes null on to FilterProperties.
				var treeElement = (context.Instance as FormLinkGridTree).Tree;
				// A null tree falls through to the next type check instead of failing.
				if (treeElement != null)
				{
					// Получаем указанную таблицу
					BaseChapter chapter = treeElement.VisibleLinkTemplatesList.FirstOrDefault();
					// Если не указано имя фильтра, создаем его
					if (string.IsNullOrWhiteSpace(treeElement.FilterName))
						treeElement.FilterName = Guid.NewGuid().ToString();
					// Заполняем фильтр значениями свойств
					treeElement.FilterProperties(chapter, null, true, false);
					var body = treeElement.Filter.GetString();
					(context.Instance as FormLinkGridTree).FilterBody = body;
					return treeElement.FilterName;
				}
			}
			if (context.Instance is FormPlainLinkGridTree)
			{
				var treeElement = (context.Instance as FormPlainLinkGridTree).Tree;
				// Here the chapter comes from the single visible link template via
				// Part.GetChapter. The filter always gets a fresh GUID name, so an earlier name is
				// replaced on every edit.
				if (treeElement != null)
				{
					// Получаем указанную таблицу
					BaseChapter chapter = Part.GetChapter(treeElement.VisibleLinkTemplate);
					// Создаем новое имя фильтра
						treeElement.FilterName = Guid.NewGuid().ToString();
					// Заполняем фильтр значениями свойств
					treeElement.FilterProperties(chapter, null, true, false);
					var body = treeElement.Filter.GetString();
					(context.Instance as FormPlainLinkGridTree).FilterBody = body;
					return treeElement.FilterName;
				}
			}
			// Returning the incoming value leaves the property as it was.
			return value;
		}
	}
}
