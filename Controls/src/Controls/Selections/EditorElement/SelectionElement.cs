#if !DNXCORE50
using Controls.Dialogs;
using Calculation.Database;

namespace Controls.Selections.EditorElement
{
	public class SelectionBaseElement
	{

		protected BaseCondition condition;
		public Row Row;
		public SelectedProperty Property;
		public RelationalOperators Operation;
		public virtual BaseCondition GetCondition()
		{
			return condition;
		}

		public virtual void SetCondition(BaseCondition condition)
		{
			this.condition = condition;
		}
	}

	public class ANDSelectionElement : SelectionBaseElement
	{
		public override void SetCondition(BaseCondition condition)
		{
			base.SetCondition(condition);
		}
		public override BaseCondition GetCondition()
		{
			return base.GetCondition();
		}
		
		public override string ToString()
		{
			if (Property == null)
				return "Новый элемент";
			
			return Property.Caption;
		}
	}
}
#endif
