/*
 * Event-argument carriers for child-row notifications. Two read-only wrappers report a single row
 * that was added or removed. The third lets a handler supply the child rows of a parent on
 * request: it starts with an empty list and Handled false, and a handler fills or replaces Objects
 * and sets Handled.
 */
using System;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace Calculation.Database
{
	public class ChildRowAddedEventArgs : EventArgs
	{
		private ObjectBase obj;

		public ChildRowAddedEventArgs( ObjectBase obj )
		{
			this.obj = obj;
		}

		public ObjectBase Object 
		{ 
			get
			{
				return this.obj;
			}
		}
	}

	public class ChildRowRemovedEventArgs : EventArgs
	{
		private ObjectBase obj;

		public ChildRowRemovedEventArgs( ObjectBase obj )
		{
			this.obj = obj;
		}

		public ObjectBase Object 
		{ 
			get
			{
				return this.obj;
			}
		}
	}

	public class NeedChildRowsEventArgs : EventArgs
	{
		private ObjectBaseList objects;
		private ObjectBase obj;
		/// <summary>
		/// Starts false so the raiser can tell whether any handler answered.
		/// </summary>
		private bool handled = false;

		public NeedChildRowsEventArgs( ObjectBase obj )
		{
			this.obj = obj;
			objects = new ObjectBaseList();
		}

		public bool Handled
		{
			get
			{
				return this.handled;
			}
			set
			{
				this.handled = value;
			}
		}

		public ObjectBaseList Objects
		{
			get
			{
				return this.objects;
			}
			set
			{
				this.objects = value;
			}
		}

		public ObjectBase Object 
		{ 
			get
			{
				return this.obj;
			}
		}
	}
}
