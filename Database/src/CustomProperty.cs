/*
 * Concrete property that stores the values BaseProperty only declares, one field per kind. Each
 * field starts at the unset marker that BaseProperty.WriteAttributes and IsEmpty test for. XML
 * reading and writing pass straight through to BaseProperty. The binary Write and Read append the
 * five values, in a fixed order, after the common fields.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Data.Common;
using Service;
using Calculation.Interfaces;
using System.Xml;
namespace Calculation.Database
{
	[Serializable]
	public class CustomProperty: Property, IType
	{
		private Guid objId = Guid.Empty;
		protected string stringValue = null;
		protected double doubleValue = double.NaN;
		protected DateTime dateValue = DateTime.MinValue;
		protected Guid linkValue = Guid.Empty;
		private byte[] dataValue = null;
			
		//operator(s)
		public CustomProperty()
		{
		}

		public CustomProperty(PropertyTemplate template, DBObject parent)
		{	
			PropertyTemplate = template;
			Parent = parent;
		}

		public int TypeId
		{
			get
			{
				return 1013;
			}
		}

		public override Guid ObjectId
		{
			get{return objId;}
			set{objId = value;}
		}

		public override string StringValue
		{
			get
			{
				return stringValue;
			}
			set
			{
				stringValue = value;
			}
		} 

		public override double DoubleValue
		{
			get
			{
				return doubleValue;
			}
			set
			{	
				doubleValue = value;
			}
		} 

		/// <summary>
		/// Always reports DBNull.Value, whatever was assigned; assignments are still passed to the
		/// inherited setter.
		/// </summary>
		internal override object DBValue1
		{
			get
			{
				return DBNull.Value;
			}
			set
			{
				base.DBValue1 = value;
			}
		}

		public override DateTime DateValue
		{
			get
			{
				return dateValue;
			}
			set
			{
				dateValue = value;
			}
		} 

		/// <summary>
		/// Falls back to the inherited Name only while the name field is null.
		/// </summary>
		public override string Name
		{
			get
			{ 
				if(name != null)
					return name;
				else
					return base.Name;
			}
			set{base.Name = value;}
		}

		public override Guid LinkValue
		{
			get
			{
				return linkValue;
			}
			set
			{
				linkValue = value;
			}
		}

		public override byte[] DataValue
		{
			get
			{				
				return dataValue;
			}
			set
			{
				dataValue = value;
			}
		} 

		/// <summary>
		/// DataValue is left out of this comparison. Two unset numbers (NaN) count as the same.
		/// </summary>
		public virtual bool Same(CustomProperty prop)
		{
			return (DoubleValue.Equals(prop.DoubleValue) && StringValue == prop.StringValue &&
				prop.LinkValue == LinkValue && prop.DateValue == DateValue);
		}

		/// <summary>
		/// Empty only when all five values are unset. For the date, both DateTime.MinValue and
		/// IxsafenDateTime.MinDataBaseValue count as unset.
		/// </summary>
		public bool IsEmpty()
		{
			return double.IsNaN(DoubleValue) && (StringValue == null || StringValue == string.Empty) && LinkValue == Guid.Empty && 
				(DataValue == null || DataValue.Length == 0) &&
				(DateValue == DateTime.MinValue || DateValue == IxsafenDateTime.MinDataBaseValue);
		}

		/// <summary>
		/// source must be a CustomProperty; otherwise the as-cast gives null and the first read
		/// throws. Because this is declared virtual rather than override, a call through a
		/// BaseProperty reference runs only the base copy. The DataValue array reference is shared,
		/// not cloned.
		/// </summary>
		public virtual void CopyDataFields(BaseProperty source)
		{
			base.CopyDataFields(source);
			CustomProperty prop = source as CustomProperty;
			DoubleValue = prop.DoubleValue;
			DateValue = prop.DateValue;
			DataValue = prop.DataValue;
			StringValue = prop.StringValue;
			LinkValue = prop.LinkValue;
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
		}

		public override void WriteElements(XmlWriter writer)
		{
			base.WriteElements(writer);
		}

		public override void ReadElement(XmlReader reader)
		{
			base.ReadElement(reader);
		}

		/// <summary>
		/// Values follow the common fields in the order string, double, date, link, data, and Read
		/// must consume them in the same order.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			base.Write(writer);
			writer.Write(StringValue);
			writer.Write(DoubleValue);
			writer.Write(DateValue);
			writer.Write(LinkValue);
			writer.Write(DataValue);
		}

		/// <summary>
		/// These values are read whatever the ReadVersion, unlike the part and chapter ids in the
		/// base.
		/// </summary>
		public override void Read(SerializationReader reader)
		{
			base.Read(reader);
			StringValue = reader.ReadString();
			DoubleValue = reader.ReadDouble();
			DateValue = reader.ReadDateTime();
			LinkValue = reader.ReadGuid();
			DataValue = reader.ReadByteArray();
		}
	}
}
