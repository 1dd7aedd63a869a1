namespace Calculation.Controls.FormsDesigner.Controls.Designers
{
	using Calculation.Controls;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Дизайнер для диаграммы.
	/// </summary>
	internal class DiagramDesigner : ParentControlDesigner
	{
		/// <summary>
		/// Коллекция действий
		/// </summary>
		private readonly DesignerActionListCollection actionListCollection = new DesignerActionListCollection();

		/// <summary>
		/// Строка меню дизайнера.
		/// </summary>
		private DiagramDesignerActionList diagramDesignerActionList;

		/// <summary>
		/// Коллекция действий
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// The same collection instance is returned each time; it is filled once in
				// Initialize.
				return actionListCollection;
			}
		}
		/// <summary>
		/// Диаграмма.
		/// </summary>
		protected virtual FormDiagram FormDiagram
		{
			get
			{
				// The designer assumes its component is a FormDiagram; any other component causes
				// an InvalidCastException.
				return (FormDiagram)Component;
			}
		}
		/// <summary>
		/// Выполняет специфичное для дизайнера действие из коллекции, или по умолчанию.
		/// </summary>
		public override void DoDefaultAction()
		{
			// A double-click on the diagram in the designer opens the same editor as the smart-tag
			// action.
			this.FormDiagram.Edit();
		}
		/// <summary>
		/// Инициализирует инфраструктуру дизайнера.
		/// </summary>
		/// <param name="component">Диаграмма дизайнера.</param>
		public override void Initialize(IComponent component)
		{
			// The base designer must be initialized before the action list is created, because the
			// list takes the component.
			base.Initialize(component);
			// Resize handles are shown only while the diagram is selected.
			AutoResizeHandles = true;
			this.diagramDesignerActionList = new DiagramDesignerActionList(component);
			this.actionListCollection.Add(this.diagramDesignerActionList);
		}
	}
}
