/*
 * Event-argument classes and a sortable wrapper for grid cell tags. CellTagObject reads its Value
 * from the tag's property descriptor on every access and orders instances by that value. The
 * event-args classes carry database objects, row and cell tags, compared values and column names
 * to handlers. They expose settable Handled, Tooltip, Result and Order fields that a handler can
 * fill in. Nothing in this file raises or consumes these events.
 */
using System;
using System.Collections;

using Calculation.Database;

namespace Calculation.Controls
{
	/// <summary>
	/// Pairs a cell tag with a display label and implements IComparable, so a list of these sorts
	/// by the underlying cell value rather than by the label.
	/// </summary>
	public class CellTagObject : System.IComparable
	{
		private CellTag		tag			= null;
		private string		displayName	= null;

		public CellTagObject(CellTag tag, string displayName)
		{
			this.tag	     = tag;
			this.displayName = displayName;
		}

		public CellTag Tag
		{
			get{
				return this.tag;
			}
			set{
				this.tag = value;
			}
		}

		public string DisplayName
		{
			get{
				return this.displayName;
			}
			set{
				this.displayName = value;
			}
		}

		/// <summary>
		/// Not cached: each read calls GetValue on the tag's descriptor against tag.Object, so it
		/// needs a non-null tag and reflects later changes to that object.
		/// </summary>
		public object Value
		{
			get{
				return this.tag.PropertyDescriptor.GetValue(tag.Object);
			}
		}

		/// <summary>
		/// Delegates to Comparer.Default, which puts null before any value and compares strings
		/// culture-sensitively, so values 3 and 5 give a negative result. Any argument that is not
		/// a CellTagObject, including null, compares as equal and returns 0.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			CellTagObject obj2 = obj as CellTagObject;

			if (obj2 != null)
			{
				return Comparer.Default.Compare(this.Value, obj2.Value);
			}
			else
				return 0;
		}
	}

	public class TooltipEventArgs : EventArgs
	{
		private DBObject		obj			= null;
		private CellTag		celltag		= null;

		private bool			 handled	= false;
		/// <summary>
		/// Starts as an empty string rather than null, so code reading Tooltip gets a usable string
		/// even if no handler assigns one.
		/// </summary>
		private string			 tooltip	= "";

		public TooltipEventArgs()
		{
		}

		public DBObject Object
		{
			get{
				return obj;
			}
			set{
				this.obj = value;
			}
		}
		
		public CellTag CellTag
		{
			get{
				return celltag;
			}
			set{
				celltag = value;
			}
		}

		public bool Handled
		{
			get{
				return handled;
			}
			set{
				handled = value;
			}
		}

		public string Tooltip
		{
			get{
				return tooltip;
			}
			set{
				tooltip = value;
			}
		}
	}

	public class SortObjectsEventArgs : EventArgs
	{
		private object					value1			= null;
		private object					value2			= null;

		private Calculation.Database.ObjectBase		obj1			= null;
		private Calculation.Database.ObjectBase		obj2			= null;
		
		private string					columnName		= null;

		/// <summary>
		/// Result starts at 0 and Order at Unsorted; both change only when a handler or caller
		/// assigns them.
		/// </summary>
		private bool					handled			= false;
		private int						result			= 0;

		private Calculation.Service.ObjectSortOrder	order			= Calculation.Service.ObjectSortOrder.Unsorted;

		public SortObjectsEventArgs()
		{
		}

		public object Value1
		{
			get{
				return this.value1;
			}
			set{
				this.value1 = value;
			}
		}

		public object Value2
		{
			get{
				return this.value2;
			}
			set{
				this.value2 = value;
			}
		}
		
		public Calculation.Database.ObjectBase Object1
		{
			get{
				return this.obj1;
			}
			set{
				this.obj1 = value;
			}
		}
		
		public Calculation.Database.ObjectBase Object2
		{
			get{
				return this.obj2;
			}
			set{
				this.obj2 = value;
			}
		}

		public bool Handled
		{
			get{
				return this.handled;
			}
			set{
				this.handled = value;
			}
		}

		public int Result
		{
			get{
				return this.result;
			}
			set{
				this.result = value;
			}
		}

		public string ColumnName
		{
			get{
				return this.columnName;
			}
			set{
				this.columnName = value;
			}
		}

		public Calculation.Service.ObjectSortOrder Order
		{
			get{
				return this.order;
			}
			set{
				this.order = value;
			}
		}

	}

	public class CellTagEventArgs : EventArgs
	{
		private	DBObject	obj		= null;
		private RowTag		rowtag		= null;
		private CellTag		celltag		= null;

		/// <summary>
		/// Assigns through the public setters rather than the fields; because those setters only
		/// store values, the assignment order has no effect.
		/// </summary>
		public CellTagEventArgs(DBObject obj, RowTag rowtag, CellTag celltag)
		{
			this.RowTag		= rowtag;
			this.CellTag    = celltag;
			this.Object     = obj;
		}
		
		public DBObject Object{
			get{
				return obj;
			}
			set{
				obj = value;
			}
		}

		public RowTag RowTag{
			get{
				return rowtag;
			}
			set{
				this.rowtag = value;
			}
		}
		public CellTag CellTag{
			get{
				return celltag;
			}
			set{
				celltag = value;
			}
		}


	}

	public class BeforeExpandObjectEventArgs : EventArgs
	{
		private DBObject obj		= null;

		/// <summary>
		/// Wraps the single object; the setter lets a handler replace it after construction.
		/// </summary>
		public BeforeExpandObjectEventArgs(DBObject obj)
		{
			Object = obj;
		}

		public DBObject Object
		{
			get{
				return obj;
			}
			set{
				obj = value;
			}
		}
	}
}
