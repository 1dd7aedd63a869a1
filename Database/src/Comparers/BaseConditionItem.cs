using System;

namespace Calculation.Database.Comparers
{
	/// <summary>
	/// Condition of a grouping statement: tests one object, or decides whether two objects belong
	/// together. The base condition accepts everything.
	/// </summary>
	public class BaseConditionItem
	{
		/// <summary>
		/// Value a single object is compared with.
		/// </summary>
		public object Value;

		public virtual bool Result(DBObject x)
		{
			return true;
		}

		public virtual bool Result(DBObject x, DBObject y)
		{
			return true;
		}
	}
}
