/*
 * Base type for a named value attached to a DBObject parent. It keeps the name, a flag set, the
 * parent's row id and the part and chapter ids, while its typed value accessors are inert defaults
 * that subclasses override. Assigning Parent also assigns Chapter, which in turn rewrites PartId
 * and ChapterId. Reading Chapter later resolves it lazily from those two ids. State is persisted
 * both as XML, with attributes before an optional DataValue child element, and as a binary stream,
 * where Read expects the part and chapter ids only when ReadVersion, set beforehand, is above 1.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Calculation.Database;
using Calculation.Interfaces;
using System.Globalization;

namespace Calculation.Database
{
	[Serializable()]
	public class BaseProperty : IRemoteObject, IRemotable, IXmlSerializable
	{
		/// <summary>
		/// Consulted by LinkProperty only while Parent is null; once a parent is assigned, the
		/// parent's type decides.
		/// </summary>
		bool linkProp = false;
		internal string name = null;
		DBObject parent = null;
		BaseChapter chapter = null;
		int parentRowId = 0;
		PropertyFlags propertyFlags = PropertyFlags.Normal;
		/// <summary>
		/// PartId and ChapterId are the keys from which Chapter is looked up lazily, and the
		/// Chapter setter keeps them in step.
		/// </summary>
		int partId = 0;
		Guid chapterId = Guid.Empty;

		//operator(s)
		public BaseProperty()
		{
		}

		#region public virtual properties
                                                                          
		/// <summary>
		/// The base implementation has no identity: the getter returns Guid.Empty and assignments
		/// are dropped.
		/// </summary>
		public virtual Guid ObjectId
		{
			get{return Guid.Empty;}
			set{}
		}

		protected bool CaptionMode
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The base value accessors return the unset markers (null, NaN, DateTime.MinValue,
		/// Guid.Empty, null array) and discard writes. CopyDataFields and ReadAttributes therefore
		/// store values only in a subclass that overrides them. WriteAttributes uses these same
		/// markers to decide which attributes to omit.
		/// </summary>
		public virtual string StringValue
		{
			get
			{
				return null;
			}
			set
			{	
			}
		}

		public virtual double DoubleValue
		{
			get
			{
                return double.NaN;
			}
			set
			{
			}
		}

		public virtual DateTime DateValue
		{
			get
			{
				return DateTime.MinValue;
			}
			set
			{
			}
		}

		public virtual Guid LinkValue
		{
			get{return Guid.Empty;}
			set{}
		}

		public virtual byte[] DataValue
		{
			get{return null;}
			set{}
		}
		#endregion

		/// <summary>
		/// With a parent, the result is true exactly when Parent is a BaseLink, whatever was
		/// assigned. The setter still records the value, which takes effect only while Parent is
		/// null.
		/// </summary>
		public bool LinkProperty
		{
			get
			{
				if(Parent != null)
				{
					if(Parent is BaseLink)
						return true;
					else
						return false;
				}
				return linkProp;
			}
			set{linkProp = value;}
		}

		/// <summary>
		/// True only when every bit of flag is set. A zero flag always gives true, because x &amp;
		/// 0 equals 0.
		/// </summary>
		public bool FlagExist(PropertyFlags flag)
		{
			return (PropertyFlags & flag) == flag;
		}

		public void SetFlag(PropertyFlags flag)
		{
			PropertyFlags |= flag;
		}

		/// <summary>
		/// The FlagExist guard is what lets XOR act as a clear; without it, bits not yet set would
		/// be turned on. A combined flag that is only partly set is left unchanged.
		/// </summary>
		public void ResetFlag(PropertyFlags flag)
		{
			if(FlagExist(flag))
				PropertyFlags ^= flag;
		}

		[System.ComponentModel.Browsable(false)]
		public PropertyFlags PropertyFlags
		{
			get{return propertyFlags;}
			// Negative values are ignored silently, and the previous flags stay in place.
			set{if(value >= 0) propertyFlags = value;}
		}

		[System.ComponentModel.Browsable(false)]
		public virtual bool Saveble
		{
			get{return true;}
		}
		
		/// <summary>
		/// Returns Name, so the result may be null.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// gets or sets name of the property
		/// </summary>
		public virtual string Name
		{
			get{return name;}
			set{name=value;}
		}

		///<summary>
		///gets or sets the owner of the property
		/// </summary>
		[XmlIgnore]
		public  virtual DBObject Parent
		{
			get
			{
				return parent;
			}
			// Chapter is taken from the new parent only when it is an ObjectBase with a chapter;
			// otherwise it is cleared. Either way the Chapter setter rewrites PartId and
			// ChapterId. Assigning null only zeroes the row id and leaves Chapter and its ids
			// unchanged.
			set
			{
				if(value != null)
				{	
					if (value is ObjectBase && (value as ObjectBase).Chapter != null)
					{
						Chapter = (value as ObjectBase).Chapter.IChapter;
					}
					else
					{
						Chapter = null;
					}
					// The row id is captured at assignment time, so a later change of value.Id
					// does not reach ParentId.
					parentRowId = value.Id;
				}
				else
				parentRowId = 0;
				parent = value;
			}
		}

		/// <summary>
		/// Copies through the virtual accessors, so values land only where a subclass stores them.
		/// ParentId is copied as a number; the Parent reference and the cached chapter object are
		/// not touched. DataValue is not copied at this level.
		/// </summary>
		public virtual void CopyDataFields(BaseProperty source)
		{
			BaseProperty obj = source;
			LinkProperty = obj.LinkProperty;
				
			PropertyFlags = obj.PropertyFlags;
			Name = obj.Name;

			ParentId = obj.ParentId;

			LinkValue = obj.LinkValue;
			DateValue = obj.DateValue;
			DoubleValue = obj.DoubleValue;
			StringValue = obj.StringValue;
			PartId = obj.PartId;
			ChapterId = obj.ChapterId;
		}

		public int PartId
		{
			get { return partId; }
			set { partId = value; }
		}
		public Guid ChapterId
		{
			get { return chapterId; }    
			set { chapterId = value; }
		}
		/// <summary>
		/// The getter resolves the chapter on first use through Part.FindPart(partId), then
		/// FindChapter(chapterId). When either lookup yields null, the field stays null and the
		/// lookup runs again on the next read.
		/// </summary>
		public BaseChapter Chapter
		{
			get
			{
				if (chapter == null)
				{
                    Part part = Part.FindPart(partId);
                    if (part != null)
                        chapter = part.FindChapter(chapterId);
				}

				return chapter;
			}
			// A chapter supplies ChapterId from its ProductId and PartId from its PartId; null
			// resets them to Guid.Empty and 0.
			set
			{ 
				{
					chapter = value;
                    if (chapter != null)
                    {
                        ChapterId = chapter.ProductId;
                        PartId = chapter.PartId;
                    }
                    else
                    {
                        ChapterId = Guid.Empty;
                        PartId = 0;
                    }
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public int ParentId
		{
			get
			{
				return parentRowId;
			}
			set
			{
				parentRowId = value;
			}
		}

		#region IXmlSerializable Members
        /// <summary>
        /// Version of the binary data being read, assigned through IRemotable.ReadVersion before
        /// Read is called; it stays 0 unless set.
        /// </summary>
        byte readVersion = 0;
        /// <summary>
        /// ParentId and LinkProperty must be present, because a missing one makes Int32.Parse or
        /// Boolean.Parse throw. The other attributes are optional, and an absent one keeps the
        /// current value. ParentId goes straight into the field, so Parent and Chapter are not
        /// changed.
        /// </summary>
        public virtual void ReadAttributes(XmlReader reader)
		{
			Name = reader.GetAttribute("Name");
			parentRowId = Int32.Parse(reader.GetAttribute("ParentId"));

			LinkProperty = Boolean.Parse(reader.GetAttribute("LinkProperty"));

			// Flags are stored under the attribute name ObjectFlags, which WriteAttributes writes
			// only when non-zero.
			string value = reader.GetAttribute("ObjectFlags");
			if(value != null)
				PropertyFlags = (PropertyFlags)Int32.Parse(value);

			StringValue = reader.GetAttribute("StringValue");

			value = reader.GetAttribute("DoubleValue");
			if(value != null)
			{
				// The current culture's NaN text is recognised first. Any other text is parsed
				// with invariant number formatting, which is how WriteAttributes writes it.
				if(value == double.NaN.ToString())
					DoubleValue = double.NaN;
				else
					DoubleValue = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				
			}

			value = reader.GetAttribute("LinkValue");
			if(value != null)
				LinkValue = new Guid(value);

			value = reader.GetAttribute("DateValue");
			// WriteAttributes writes the invariant general date pattern (month/day/year with
			// seconds), so fractions of a second are not stored. Text without an offset parses
			// with an unspecified kind under RoundtripKind.
			if(value != null)
				DateValue = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);

			value = reader.GetAttribute("PartId");
			if (value != null)
				PartId = Int32.Parse(value);

			value = reader.GetAttribute("ChapterId");
			if (value != null)
				ChapterId = new Guid(value);
		}

		/// <summary>
		/// Name, ParentId, LinkProperty, PartId and ChapterId are always written. Flags, string,
		/// date, number and link are written only when they differ from their unset markers, so an
		/// unset value round-trips by being absent.
		/// </summary>
		public virtual void WriteAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("Name", Name);
			writer.WriteAttributeString("ParentId", ParentId.ToString());
			writer.WriteAttributeString("LinkProperty", LinkProperty.ToString());

			if((int)PropertyFlags != 0)
				writer.WriteAttributeString("ObjectFlags", ((int)PropertyFlags).ToString());
			
			string strVal = StringValue;
			if(strVal != null && strVal != string.Empty)
				writer.WriteAttributeString("StringValue", strVal);

			DateTime dateVal = DateValue;
			if(dateVal != DateTime.MinValue)
				writer.WriteAttributeString("DateValue", dateVal.ToString(System.Globalization.CultureInfo.InvariantCulture));

			double doubleVal = DoubleValue;
			if(!double.IsNaN(doubleVal))
				writer.WriteAttributeString("DoubleValue", doubleVal.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));

			Guid linkVal = LinkValue;
			if(linkVal != Guid.Empty)
				writer.WriteAttributeString("LinkValue", linkVal.ToString());

			writer.WriteAttributeString("PartId", PartId.ToString());
			writer.WriteAttributeString("ChapterId", ChapterId.ToString());
		}

		/// <summary>
		/// Binary content travels as one base64 text element, which ReadElement decodes again.
		/// </summary>
		public virtual void WriteElements(XmlWriter writer)
		{
			if(DataValue != null)
				writer.WriteElementString("DataValue", Convert.ToBase64String(DataValue));
		}

		/// <summary>
		/// Attributes must be written before any child element, so these two calls cannot be
		/// swapped.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);

		}
	
		/// <summary>
		/// Handles only DataValue; for any other name the reader is left where it is. Subclasses
		/// override this to add element names and call the base for the rest.
		/// </summary>
		public virtual void ReadElement(XmlReader reader)
		{
			string temp;
			switch (temp = reader.LocalName)
			{
				case "DataValue":
					string str = reader.ReadElementString();
					DataValue = Convert.FromBase64String(str);
					break;
			}

		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Attributes are read while the reader still sits on the start tag, and ReadElements then
		/// moves into the content, so this order is required.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			ReadAttributes(reader);
			ReadElements(reader);
		}

		/// <summary>
		/// Works like FormOptions.ReadElements, except that an empty element is left unread here
		/// instead of being skipped.
		/// </summary>
		public void ReadElements(XmlReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				while (reader.NodeType == XmlNodeType.Element)
				{
					string name = reader.LocalName;
					ReadElement(reader);
					if (reader.IsEmptyElement && reader.LocalName == name)
						reader.ReadStartElement();
				}
				if (reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();
			}
		}

		#endregion

		#region IRemotable Members

		/// <summary>
		/// Only the common fields are written, and subclasses append their values after calling the
		/// base. The order must match Read exactly.
		/// </summary>
		public virtual void Write(Calculation.Database.SerializationWriter writer)
		{
			writer.Write(Name);
			writer.Write(ParentId);
			writer.Write(LinkProperty);
			writer.Write((int)PropertyFlags);

			writer.Write(PartId);
			writer.Write(ChapterId);
		}

		/// <summary>
		/// PartId and ChapterId are read only when readVersion is above 1; for older data they keep
		/// their current values.
		/// </summary>
		public virtual void Read(SerializationReader reader)
		{
			Name = reader.ReadString();
			ParentId = reader.ReadInt32();
			LinkProperty = reader.ReadBoolean();
			PropertyFlags = (PropertyFlags)reader.ReadInt32();
			if (readVersion > 1)
			{
				PartId = reader.ReadInt32();
				ChapterId = reader.ReadGuid();
			}
		}
		#endregion

		#region IRemoteObject Members

		/// <summary>
		/// A new wrapper pointing at this instance is created on every access.
		/// </summary>
		RemoteObject IRemoteObject.RemoteObject
		{
			get { return new RemoteObject() { Object = this }; }
		}

		#endregion
		#region IRemotable Members

		/// <summary>
		/// Version 2 is the layout Write produces, including PartId and ChapterId.
		/// </summary>
		int IRemotable.Version
		{
			get { return 2; }
		}

		int IRemotable.ReadVersion
		{
			get { return readVersion; }
			// Stored as a byte, so a value above 255 wraps; for example, 258 becomes 2.
			set { readVersion = (byte)value; }
		}

		#endregion
	}
}
