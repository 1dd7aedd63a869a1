/*
 * Event data for a pending property change on a database object, carrying the proposed value. The
 * constructor takes the new value before the property name, every member stays settable, and
 * Cancel starts false.
 */
using System;
using Calculation.Database;

namespace Calculation.Controls
{
	public class ValueChangingEventArgs : EventArgs
	{
        public ValueChangingEventArgs(DBObject obj, object newValue, string propertyName)
		{
			PropertyName = propertyName;
            Object = obj;
			NewValue = newValue;
		}
		
		private object newValue;
		public object NewValue
		{
			get {return newValue;}
			set {newValue = value;}
		}
		
		private DBObject obj;
		public DBObject Object
		{
			get {return obj;}
			set {obj = value;}
		}

		private string propertyName;
		public string PropertyName
		{
			get {return propertyName;}
			set {propertyName = value;}
        }

        private bool cancel = false;
        public bool Cancel { get => cancel; set => cancel = value; }
    }
}
