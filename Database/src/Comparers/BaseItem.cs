using System.Collections.Generic;

namespace Calculation.Database.Comparers
{
	/// <summary>
	/// Base of the items that aggregate values over objects (SumItem, MulItem).
	/// </summary>
	public class BaseItem
	{
		/// <summary>
		/// Items whose values are folded into this item's value.
		/// </summary>
		public List<BaseItem> Childs = null;
	}
}
