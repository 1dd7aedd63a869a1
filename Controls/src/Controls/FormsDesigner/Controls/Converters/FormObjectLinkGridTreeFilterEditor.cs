namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using Calculation.Controls;
	using Calculation.Database;
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;

	/// <summary>
	/// Конвертер фильтра дерева объектов.
	/// </summary>
	internal class FormObjectLinkGridTreeFilterEditor : UITypeEditor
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
			if (context.Instance is FormObjectLinkGridTree)
			{
				// The tree is read first and checked for null before it is used.
				var treeElement = (context.Instance as FormObjectLinkGridTree).Tree;
				if (treeElement != null)
				{
					// Получаем указанную таблицу
					BaseChapter chapter = (context.Instance as FormObjectLinkGridTree).FilterChapter;
					// Если не указано имя фильтра, создаем его
					if (string.IsNullOrWhiteSpace(treeElement.FilterName))
						treeElement.FilterName = Guid.NewGuid().ToString();
					// Заполняем фильтр значениями свойств
					treeElement.FilterProperties(chapter, null, true, false);
					// FilterBody keeps the filter text; the property value itself is only the
					// filter name.
					var body = treeElement.Filter.GetString();
					(context.Instance as FormObjectLinkGridTree).FilterBody = body;
					return treeElement.FilterName;
				}
			}
			if (context.Instance is FormPlainLinkGridTree)
			{
				// The plain tree branch uses the chapter of its visible link template rather than
				// a filter chapter.
				var treeElement = (context.Instance as FormPlainLinkGridTree).Tree;
				if (treeElement != null)
				{
					// Получаем указанную таблицу
					BaseChapter chapter = Part.GetChapter(treeElement.VisibleLinkTemplate);
					// Создаем новое имя фильтра
					(context.Instance as FormPlainLinkGridTree).FilterName = Guid.NewGuid().ToString();
					// Заполняем фильтр значениями свойств
					treeElement.FilterProperties(chapter, null, true, false);
					var body = treeElement.Filter.GetString();
					(context.Instance as FormPlainLinkGridTree).FilterBody = body;
					return treeElement.FilterName;
				}
			}
			return value;
		}
	}
}
