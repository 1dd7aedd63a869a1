/*
 * Stores an element's Property values in an array indexed by each name's position in the parent's
 * PropertiesTemplates. A lookup by name is therefore a template index lookup followed by one array
 * read. Add resizes the array to the template count whenever the two sizes differ. Slots without a
 * value stay null, and enumeration and both write paths skip them. The XML and SerializationWriter
 * reads rebuild each Property and place it by its own name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using Calculation.Interfaces;

namespace Calculation.Database
{
	public class PropertyList : IEnumerable,IRemoteObject, IRemotable, IXmlSerializable, ISerializable
	{
		private IElementWithProperties parent;


		/// <summary>
		/// FindProperty and Add dereference the parent's PropertiesTemplates, so a list built with
		/// a null parent fails on its first lookup.
		/// </summary>
		public PropertyList(IElementWithProperties parent)
		{
			this.parent = parent;
			this.dict = new Property[0];
		}
		/// <summary>
		/// Slot i holds the value for template i, or null when that template has no value.
		/// </summary>
		Property[] dict = null;
		private byte readVersion = 0;
		#region Accessors
		public IElementWithProperties Parent
		{ get { return parent; } }
		public Property this[string name]
		{
			get
			{
				return FindProperty(name);
			}
		}

		#endregion
		#region Public methods
		public Property FindProperty(string name)
		{

			// Unknown names give -1 and then null. A valid index beyond the array also gives null,
			// which happens when templates are added after the last Add.
			int pt =Parent.PropertiesTemplates.IndexOfPropertyTemplate(name);
			if(pt != -1 &&dict!=null && pt < Count)return dict[pt];
			else return null;
		}
		public void Add(Property row, string name)
		{
			// Resizes before placing, so the template's index is within range. For example, a
			// 3-slot array with 5 templates grows to 5, and the two new slots are null.
			if(!(this.Parent.PropertiesTemplates.Count == this.Count))
			{
				this.Count = this.Parent.PropertiesTemplates.Count;
			}
			Property pt = row;
			if(Parent != null)pt.Parent = Parent as DBObject;

			int pt1 =Parent.PropertiesTemplates.IndexOfPropertyTemplate(name);
			// A name with no template is dropped without an error.
			if(pt1 != -1)
				dict[pt1] = pt;
		}
		public int Count
		{
			set
			{
				// Array.Resize keeps existing slots; shrinking drops the slots past the new
				// length.
				if (dict == null) dict = new Property[value];
				else Array.Resize<Property>(ref dict, value);
			}
			get
			{ if (dict == null) return 0;
				return dict.Length; }
		}
		#endregion
		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new PropsEnumerator()
			{
				Props = this.dict.GetEnumerator(),
			};
		}
		private class PropsEnumerator : IEnumerator
		{
			internal IEnumerator props;
			public IEnumerator Props
			{
				get { return props; }
				set { props = value; }
			}
			#region IEnumerator Members

			object IEnumerator.Current
			{
				get
				{
					return this.props.Current;
				}
			}

			bool IEnumerator.MoveNext()
			{

				// Skips null slots, so an array of [a, null, b] yields a and then b.
				while (this.props.MoveNext())
				{
					if (this.props.Current != null) return true;
				}
				return this.props.MoveNext();
			}

			void IEnumerator.Reset()
			{
				this.props.Reset();
			}
			#endregion
		}

		#endregion

		#region IRemoteObject Members
		RemoteObject IRemoteObject.RemoteObject
		{
			get
			{
				RemoteObject ro = new RemoteObject();
				ro.Object = this;
				return ro ;
			}
		}
		#endregion

		#region ISerializable Members

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			throw new NotImplementedException();
		}

		#endregion
		#region IXmlSerializable Members
		public XmlSchema GetSchema()
		{
		   throw new NotImplementedException();
		}

		public void ReadXml(XmlReader reader)
		{
			if(!reader.IsEmptyElement)
			{										
				string readPos = reader.LocalName;
				reader.ReadStartElement();
				this.GetType();			
				if(reader.NodeType == XmlNodeType.EndElement)return;
				// Uses the same Prop element format as BasePropertyList; each value is placed
				// through Add using its own name.
				while(reader.Name == "Prop")
				{
					bool isEmpty = reader.IsEmptyElement;
					int propetyTemplateType = Int32.Parse(reader.NamespaceURI);
					Type type = DataTypes.GetType(propetyTemplateType);
					if(type != null)
					{

						Property pt = (Property)Activator.CreateInstance(type);						
						pt.ReadXml(reader);											
						this.Add(pt, pt.name);

					}
					else
					{
						reader.ReadToNextSibling("Prop");						
						isEmpty = false;
					}
					if(isEmpty)reader.ReadStartElement();
				}
				if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == readPos)reader.ReadEndElement();
			}			
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach(Property o in dict)
			{
				if (o == null) continue;
				Property pt = o;

				writer.WriteStartElement("Prop", (pt as IType).TypeId.ToString());
				pt.WriteXml(writer);
				writer.WriteEndElement();
			}
		}
		#endregion

		#region IRemotable Members

		public virtual void Write(SerializationWriter writer)
		{
			// The first pass counts with the same filter as the second (non-null, Saveble, has a
			// template), so the count written matches the objects that follow. No type id is
			// written, and Read creates plain Property instances.
			int count = 0;
			foreach (Property o in this)
			{
				if (o == null) continue;
				Property pt = o;
				if(!pt.Saveble)continue;
				if (pt.PropertyTemplate == null) continue;
				count++;
			}
			writer.Write(count);
			foreach (Property o in this)
			{
				if (o == null) continue;
				Property pt = o;
				if(!pt.Saveble)continue;
				if (pt.PropertyTemplate == null) continue;
				IRemotable obj = pt;
				writer.WriteRemotableObject(pt); 
			}
		}

		public virtual void Read(SerializationReader reader)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Property pt = new Property();
				// The parent is assigned before the property reads itself.
				pt.Parent = this.Parent as DBObject;
				reader.ReadObject(pt);
				this.Add(pt, pt.name);
			}
		}
		public int Version
		{
			get { return 1; }
		}

		int IRemotable.ReadVersion
		{
			set
			{
				readVersion = (byte)value;
			}
			get { return readVersion; }
		}

		#endregion
	}
}
