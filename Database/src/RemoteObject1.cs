/*
 * Serializable wrapper that carries either a DBObjectList or any other object through
 * ISerializable. GetObjectData stores the payload under Object and its assembly-qualified type
 * name under Type, with the list taking precedence over the plain object. The private
 * deserialization constructor resolves that type name and hands the value to SetObject, which
 * routes a list back to Values.
 */
using System.Xml.Serialization;

namespace Calculation.Database
{
	using System;
	using System.Runtime.Serialization;

	[Serializable()]
	public class RemoteObject1 : ISerializable
	{
		// value type(s)
		private DBObjectList values;
		private object _obj;
		// operator(s)  
		public RemoteObject1()
		{
		}
		public RemoteObject1(object obj)
		{
			Object = obj;
		}
		#region ISerializable Members

		/// <summary>
		/// An empty type name means nothing was stored. If Type.GetType cannot resolve the name, it
		/// returns null instead of throwing, and the wrapper stays empty.
		/// </summary>
		private RemoteObject1(SerializationInfo info, StreamingContext context)
		{
			// Reset the property value using the GetValue method.

			string typeValue = info.GetString("Type");
			try
			{
				if (typeValue != string.Empty)
				{
					Type objType = Type.GetType(typeValue, false);
					if (objType != null)
					{
						object obj = info.GetValue("Object", objType);
						SetObject(obj);
					}
				}
			}
			finally
			{
			}
		}


		public object Object
		{
			get
			{
				return _obj;
			}
			set
			{
				_obj = value;
			}
		}

		public DBObjectList Values
		{
			get { return values; }
			set { values = value; }
		}
		/// <summary>
		/// View of Values: reading gives the first element, or null for a null or empty list.
		/// Setting replaces Values with a new one-element list, or with null.
		/// </summary>
		public DBObject Value
		{
			get
			{
				if (values != null && values.Count > 0)
					return values[0];
				return null;
			}
			set
			{
				if (value != null)
				{
					values = new DBObjectList();
					values.Add(value);
				}
				else
					values = null;
			}
		}

		/// <summary>
		/// Values wins over Object when both are set; null is returned when neither is.
		/// </summary>
		public virtual object GetObject()
		{
			if (values != null)
				return values;
			else
				if (_obj != null)
				return _obj;
			else
				return null;			
		}

		public virtual void SetObject(object obj)
		{
			if(obj is DBObjectList)
				values = (DBObjectList)obj;
			else
				Object = obj;
		}

		/// <summary>
		/// Type is always written, as an empty string when there is no payload, because the
		/// constructor reads it unconditionally.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Add the property value to info using the AddValue method.
			object obj = GetObject();
			string typeValue = string.Empty;
			if (obj != null)
			{
				info.AddValue("Object", obj);
				if (values != null)
					typeValue = values.GetType().AssemblyQualifiedName;
				else
					typeValue = Object.GetType().AssemblyQualifiedName;
			}
			info.AddValue("Type", typeValue);
		}

		#endregion
	}
}
