/*
 * Compares, sorts, groups and totals DBObject instances, which may be a Row or a Link, by reading
 * named properties or fixed fields. Condition items test equality, GroupItem builds a comparer
 * tree from a condition with TrueItem and FalseItem branches, sort items give an order, and
 * SumItem and MulItem fold numeric values through nested child items. A Link mostly stands for its
 * ChildRow, so row properties are read first and the link's own properties are the fallback.
 * GroupStatement holds these pieces, with ChildStatement giving a nested level.
 */
using System;
using System.Collections.Generic;


namespace Calculation.Database.Comparers
{
	public class PropCondition : BaseConditionItem
	{
		public string Name;

		/// <summary>
		/// Two objects match when both resolve to rows (a Link becomes its ChildRow) whose Name
		/// values are non-null and equal. Otherwise the two links' own Name values are compared. If
		/// neither pair has both values present, the result is false, so two missing values never
		/// match.
		/// </summary>
		public override bool Result(DBObject x, DBObject y)
		{
			var result = false;

			if (Name == null)
				return false;

			var xx = x as Link;
			var yy = y as Link;

			var xr = x as Row;
			var yr = y as Row;

			if (xr == null && xx != null)
				xr = xx.ChildRow as Row;

			if (yr == null && yy != null)
				yr = yy.ChildRow as Row;

			// A row value takes precedence, and the links are consulted only when either row value
			// is missing.
			if (xr != null && yr != null)
			{
				//статичные свойства
				var xv = xr[Name];
				var yv = yr[Name];

				if (xv != null && yv != null)
				{
					result = xv.Equals(yv);
					return result;
				}
			}

			if (xx != null && yy != null)
			{
				var xl = xx[Name];
				var yl = yy[Name];

				if (xl != null && yl != null)
				{
					result = xl.Equals(yl);
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// Single-object form: the resolved row's Name value, or else the link's, is compared to
		/// Value with Equals. A missing property yields false.
		/// </summary>
		public override bool Result(DBObject x)
		{
			var result = false;

			if (Name == null)
				return false;

			var xx = x as Link;

			var xr = x as Row;


			if (xr == null && xx != null)
			{
				xr = xx.ChildRow as Row;
			}


			//статичные свойства

			if (xr != null)
			{
				var xv = xr[Name];
				if (xv != null)
				{
					result = xv.Equals(Value);
					return result;
				}
			}

			if (xx != null)
			{
				var xv = xx[Name];
				if (xv != null)
				{
					result = xv.Equals(Value);
					return result;
				}
			}

			return result;
		}
	}


	public class GroupStatement
	{
		public GroupItem Group
		{
			get => groupItem;
			set => groupItem = value;
		}

		public SumItem[] SumItems
		{
			get => sumItems;
			set => sumItems = value;
		}

		private SumItem[] sumItems = null;

		public BaseConditionItem Condition
		{
			get => condition;
			set => condition = value;
		}

		private BaseConditionItem condition = null;

		public BaseSortItem SortItem
		{
			get => sortItem;
			set => sortItem = value;
		}


		private BaseSortItem sortItem = null;

		private GroupItem groupItem;
		private GroupStatement childStatement;

		public GroupStatement ChildStatement
		{
			get => childStatement;
			set => childStatement = value;
		}
	}

	public class GroupItem : IComparer<DBObject>
	{
		/// <summary>
		/// Nulls sort first. With no Condition the result is 0, so all objects fall into one group.
		/// If the condition holds and TrueItem is null, the pair counts as the same group. If it
		/// fails and FalseItem is null, the objects are ordered by Id.
		/// </summary>
		public int Compare(DBObject x, DBObject y)
		{
			int result = 0;
			if (x == null && y == null)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			if (Condition != null)
			{
				var r = Condition.Result(x, y);
				if (r)
				{
					if (TrueItem == null)
						result = 0;
					else
						result = TrueItem.Compare(x, y);
				}
				else
				{
					if (FalseItem == null)
						result = x.Id.CompareTo(y.Id);
					else
						result = FalseItem.Compare(x, y);
				}
			}

			return result;
		}

		public BaseConditionItem Condition
		{
			get => condition;
			set => condition = value;
		}

		private BaseConditionItem condition;

		public GroupItem TrueItem
		{
			get => trueItem;
			set => trueItem = value;
		}

		private GroupItem trueItem = null;

		public GroupItem FalseItem
		{
			get => falseItem;
			set => falseItem = value;
		}

		private GroupItem falseItem = null;
	}

	public class BaseSortItem : IComparer<DBObject>
	{
		public virtual int Compare(DBObject x, DBObject y)
		{
			return 0;
		}
	}

	public class LinkFieldSort : BaseSortItem
	{
		public LinkFields? Field;

		public override int Compare(DBObject x, DBObject y)
		{
			int result = 0;
			// With no field chosen, every pair compares equal.
			if (!Field.HasValue)
				return 0;

			var xx = x as Link;
			var yy = y as Link;

			if (xx != null && yy != null)
			{

				// The enum member's name selects a field of Link by reflection. When either value
				// is not IComparable, the result stays 0.
				var type = typeof(Link);
				var xv = type.GetField(Field.Value.ToString()).GetValue(xx) as IComparable;
				var yv = type.GetField(Field.Value.ToString()).GetValue(yy) as IComparable;

				if (xv != null && yv != null)
				{
					result = xv.CompareTo(yv);
				}
			}

			return result;
		}
	}

	public class ObjectFieldSort : BaseSortItem
	{
		public Fields? Field;

		public override int Compare(DBObject x, DBObject y)
		{
			int result = 0;
			if (!Field.HasValue)
				return 0;

			var xx = x as ObjectBase;
			var yy = y as ObjectBase;

			// A Link is replaced by its ChildRow so both sides are compared as objects.
			if (xx == null)
			{
				var xxLink = (x as Link);
				if (xxLink != null)
					xx = xxLink.ChildRow;
			}

			if (yy == null)
			{
				var yyLink = (y as Link);
				if (yyLink != null)
					yy = yyLink.ChildRow;
			}

			if (xx != null && yy != null)
			{
				var type = typeof(Link);
				var xv = type.GetField(Field.Value.ToString()).GetValue(xx) as IComparable;
				var yv = type.GetField(Field.Value.ToString()).GetValue(yy) as IComparable;

				if (xv != null && yv != null)
				{
					result = xv.CompareTo(yv);
				}
			}

			return result;
		}
	}

	public class PropertySort : BaseSortItem
	{
		public string Name;

		/// <summary>
		/// Uses the same row-then-link lookup as PropCondition. Both values must be IComparable,
		/// otherwise that source is skipped and the result ends as 0.
		/// </summary>
		public override int Compare(DBObject x, DBObject y)
		{
			int result = 0;
			if (Name == null)
				return 0;

			var xx = x as Link;
			var yy = y as Link;

			var xr = x as Row;
			var yr = y as Row;

			if (xr == null && xx != null)
			{
				xr = xx.ChildRow as Row;
			}

			if (yr == null && yy != null)
			{
				yr = yy.ChildRow as Row;
			}

			if (xr != null && yr != null)
			{
				//статичные свойства

				var xv = xr[Name];
				var yv = yr[Name];

				if (xv != null && yv != null)
				{
					var c1 = xv as IComparable;
					var c2 = yv as IComparable;

					if (c1 != null && c2 != null)
					{
						result = c1.CompareTo(c2);
						return result;
					}
				}
			}


			if (xx != null && yy != null)
			{
				var xv = xx[Name];
				var yv = yy[Name];
				if (xv != null && yv != null)
				{
					var c1 = xv as IComparable;
					var c2 = yv as IComparable;

					if (c1 != null && c2 != null)
					{
						result = c1.CompareTo(c2);
						return result;
					}
				}
			}

			return result;
		}
	}

	public class SumItem : BaseItem
	{
		public string Name = null;
		/// <summary>
		/// For a Link, true reads and writes its parent Row instead of its ChildRow.
		/// </summary>
		public bool Parent = false;

		public double StartValue = 0;

		/// <summary>
		/// Unlike GetValue, this writes the link's own property first, if that property already has
		/// a value. Otherwise it writes the resolved row, and only when the row already holds a
		/// non-null value, so no new property is created.
		/// </summary>
		public virtual void SetValue(DBObject x, double value)
		{
			var r = x as Row;
			var l = x as Link;

			if (r == null && x is Link)
			{
				if (Parent)
					r = (x as Link).Row as Row;
				else
					r = (x as Link).ChildRow as Row;
			}

			if (l != null)
			{
				var v = l[Name];
				if (v != null)
				{
					l[Name] = value;
					return;
				}
			}

			if (r != null)
			{
				var val = r[Name];
				if (val != null)
				{
					r[Name] = value;
				}
			}
		}

		/// <summary>
		/// NaN marks "not found yet": the row is tried first, then the link, and a value missing
		/// from both gives 0.
		/// </summary>
		public virtual double GetValue(DBObject x)
		{
			double result = double.NaN;

			var r = x as Row;
			var l = x as Link;

			if (r == null && x is Link)
			{
				if (Parent)
					r = (x as Link).Row as Row;
				else
					r = (x as Link).ChildRow as Row;
			}

			if (r != null)
			{
				var v = r[Name];
				if (v != null)
					result = Convert.ToDouble(v);
			}

			if (double.IsNaN(result) && l != null)
			{
				var v = l[Name];
				if (v != null)
					result = Convert.ToDouble(v);
			}

			if (double.IsNaN(result))
			{
				result = 0;
			}
			return result;
		}

		public virtual double Calculate(DBObject x, double curValue, double value)
		{
			return curValue + value;
		}

		/// <summary>
		/// The object's own value is first folded through each child SumItem, then combined with
		/// curValue through Calculate. Example: curValue 10, own value 2, and one plain child whose
		/// value is 3 give 2+3=5 from the child, then 10+5=15.
		/// </summary>
		public virtual double Sum(DBObject x, double curValue)
		{
			var value = GetValue(x);
			if (Childs != null)
			{
				foreach (var child in Childs)
				{
					var sum = child as SumItem;
					if (sum != null)
						value = sum.Sum(x, value);
				}
			}

			value = Calculate(x, curValue, value);
			return value;
		}
	}


	public class MulItem : SumItem
	{
		/// <summary>
		/// Same fold as SumItem but multiplied. A caller that starts curValue at 0 always gets 0,
		/// so a product needs 1 as its start.
		/// </summary>
		public override double Calculate(DBObject x, double curValue, double value)
		{
			return curValue * value;
		}
	}
}
