/*
 * Event arguments carrying one or more DBObjects, plus Cancel, Handled and a property name that
 * handlers read or set. Objects holds the list, and Object is a view over it: the getter returns
 * the list's first element or null, and the setter replaces the whole list with a new one-item
 * ObjectBaseList.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace Calculation.Database
{
	public class DBObjectEventArgs:EventArgs
	{
		DBObjectList objects;
		bool cancel=false;
		public DBObjectEventArgs()
		{
		}
		public DBObjectEventArgs(DBObject obj)
		{
			Object = obj;
		}
		public DBObjectEventArgs(DBObjectList objects)
		{
			this.objects=objects;
		}
		string propertyName;
		public DBObjectList Objects
		{
			get { return objects; }
			set { objects = value; }
		}
		public DBObject Object
		{
			get { if (objects != null) return objects.First; else return null; }
			set
			{
				objects = new ObjectBaseList();
				objects.Add(value);
			}
		}

		public bool Cancel
		{
			get { return cancel;}
			set{cancel=value;}
		}
		bool handled=false;
		public bool Handled
		{
			get{return handled;}
			set{handled=value;}
		}

		public string PropertyName
		{
			get{return propertyName;}
			set{propertyName=value;}
		}
	}

}
