/*
 * Event data naming a database object, one of its properties and a value; the constructor takes
 * the value last, unlike ValueChangingEventArgs.
 */
using System;
using Calculation.Database;

namespace Calculation.Controls
{
	public class ValueChangedEventArgs : EventArgs
	{
        public ValueChangedEventArgs(DBObject obj, string propertyName, object value)
		{
			PropertyName = propertyName;
			Object = obj;
			Value = value;
            
        }
		
		private object value;
		public object Value
		{
			get {return value;}
			set {this.value = value;}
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
	}
}
