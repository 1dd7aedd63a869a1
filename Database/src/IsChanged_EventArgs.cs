/*
 * Describes a change to one property of a DBObject. The constructor records the object and the
 * property name; OldValue and NewValue start null and are set separately.
 */
using System;

namespace Calculation.Database
{
	public class IsChanged_EventArgs:EventArgs
	{
		DBObject obj;
		public DBObject Object
		{
			get { return obj; }
			set { obj = value; }
		}

		object newValue;
		public object NewValue
		{
			get{return newValue;}
			set{newValue=value;}
		}
		object oldValue;
		public object OldValue
		{
			get{return oldValue;}
			set{oldValue=value;}
		}
		public IsChanged_EventArgs(DBObject obj,string propertyName)
		{
			this.Object=obj;
			this.PropertyName=propertyName;
		}
		string propertyName;
		public string PropertyName
		{
			get{return propertyName;}
			set{propertyName=value;}
		}
	}

}
