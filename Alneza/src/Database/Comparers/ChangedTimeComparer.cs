using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Database;

namespace Database.Comparers
{
	/// <summary>
	/// Orders objects by the time of their last change.
	/// </summary>
	public class ChangedTimeComparer : IComparer<DBObject>
	{
		private ListSortDirection direction;

		public ChangedTimeComparer(ListSortDirection direction)
		{
			this.direction = direction;
		}

		public int Compare(DBObject x, DBObject y)
		{
			int result = (x as ObjectBase).ChangedTime.CompareTo((y as ObjectBase).ChangedTime);
			return direction == ListSortDirection.Ascending ? result : -result;
		}
	}
}
