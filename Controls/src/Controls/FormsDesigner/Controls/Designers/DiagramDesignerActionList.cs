namespace Calculation.Controls.FormsDesigner.Controls.Designers
{
	using System.ComponentModel;
	using System.ComponentModel.Design;

	/// <summary>
	/// Строка меню дизайнера.
	/// </summary>
	internal class DiagramDesignerActionList : DesignerActionList
	{
		/// <summary>
		/// Дизайнер для диаграммы.
		/// </summary>
		/// <param name="component">Диаграмма</param>
		public DiagramDesignerActionList(IComponent component)
			: base(component)
		{
		}
		/// <summary>
		/// Редактировать.
		/// </summary>
		protected internal virtual void Edit()
		{
			// Invoked by name through the action method item below; renaming it breaks the
			// smart-tag entry.
			this.FormDiagram.Edit();
		}
		/// <summary>
		/// Диаграмма.
		/// </summary>
		protected virtual FormDiagram FormDiagram
		{
			get
			{
				return (FormDiagram)this.Component;
			}
		}
		/// <summary>
		/// Отсортированный список действий.
		/// </summary>
		/// <returns>Список действий.</returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			items.Add(new DesignerActionHeaderItem("Редактирование"));
			// The name "Edit" must match the method above, and true also lists it as a designer
			// verb in the context menu.
			items.Add(new DesignerActionMethodItem(this, "Edit", "Редактировать", "Редактирование", true));
			return items;
		}
	}
}
