using System;
using System.Collections.Generic;

namespace Calculation.Database.Filters
{
	/// <summary>
	/// The candidate columns a column filter dialog offers.
	/// </summary>
	[Serializable]
	public class PropList : List<Prop>
	{
		/// <summary>
		/// Orders the columns by name, so a property comes right before its dotted fields.
		/// </summary>
		public new void Sort()
		{
			Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
		}
	}
}
