/*
 * Keeps an ordered collection of BaseProperty objects in two stores at once: a list that gives
 * index order and enumeration, and a name-keyed dictionary that gives lookup. It also hands the
 * owning DBObject down to each property. Add and Remove update both stores. The XML and
 * SerializationWriter paths write each property together with its IType.TypeId. On reading, they
 * resolve that id through DataTypes.GetType, create an instance, let it read itself and then Add
 * it. An id that resolves to no type creates no property.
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
	/// <summary>
	/// Summary description for BasePropertyList.
	/// </summary>
	public class BasePropertyList :IEnumerable,IRemoteObject, IRemotable, IXmlSerializable, ISerializable
	{
		#region Constructors
		public BasePropertyList()
		{
		}
		#endregion
		#region Private fields
		/// <summary>
		/// Insertion-ordered store behind the int indexer, Count, enumeration and both write paths.
		/// Two properties with the same name both stay here, while dict keeps only the later one.
		/// </summary>
		private List<BaseProperty> dict1 = new List<BaseProperty>();
		/// <summary>
		/// Name index for FindProperty; a later Add with an existing name replaces the entry here
		/// but leaves the earlier one in dict1.
		/// </summary>
		private Dictionary<string, BaseProperty> dict = new Dictionary<string,BaseProperty>();
		private byte readVersion = 0;
		private DBObject parent;
		#endregion
		#region Accessors
		/// <summary>
		/// The setter walks dict rather than dict1, so it reaches one property per distinct name.
		/// </summary>
		public DBObject Parent
		{
			get
			{
				return parent;			
			}
			set
			{
				parent = value; 
				foreach(KeyValuePair<string,BaseProperty> krv in dict)
				{
					krv.Value.Parent = parent;
				}
			}
		}
		/// <summary>
		/// Returns null for an unknown name instead of throwing.
		/// </summary>
		public BaseProperty this[string name]
		{
			get
			{
				return FindProperty(name);
			}
		}
		/// <summary>
		/// Follows insertion order; List&lt;T&gt; throws ArgumentOutOfRangeException for an index
		/// outside 0..Count-1.
		/// </summary>
		public BaseProperty this[int index]
		{
			get
			{
				return dict1[index];
			}
		}

		#endregion
		
		#region Methods
		#region Public
		public BaseProperty FindProperty(string name)
		{
			BaseProperty p = null;
			// On a miss TryGetValue leaves p null; a null name makes Dictionary throw
			// ArgumentNullException.
			dict.TryGetValue(name, out p);
			return p;
		}
		public void Add(BaseProperty row)
		{
			BaseProperty pt = row;
			// The parent is copied only when this list already has one; properties added earlier
			// receive it later when the Parent setter runs.
			if(Parent != null)pt.Parent = Parent;
			dict1.Add(row);
			dict[pt.Name] = pt;
		}
		public int Count
		{
			get
			{
				return dict1.Count;
			}
		}
		public void Remove(BaseProperty row) 
		{
			BaseProperty pt = row;
			// Removes the name entry from dict and the instance, by reference, from dict1.
			if(dict.ContainsKey(pt.Name)) 
			{
				dict.Remove(pt.Name);
			}
			dict1.Remove(pt);
		}

		#endregion
		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Enumerates dict1; like any List<T> enumerator it throws if the list is modified
			// during enumeration.
			return (new BasePropertyEnumerator()
			{
				Props=this.dict1.GetEnumerator(),					
			}
				);
		}
		private class BasePropertyEnumerator : IEnumerator
		{
			internal List<BaseProperty>.Enumerator props;
			public List<BaseProperty>.Enumerator Props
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
				return this.props.MoveNext();
			}

			/// <summary>
			/// List&lt;T&gt;.Enumerator is a struct whose Reset is reachable only through
			/// IEnumerator, so it is boxed, reset and unboxed back into the field; without the
			/// copy-back the stored enumerator would keep its old position.
			/// </summary>
			void IEnumerator.Reset()
			{
				IEnumerator boxed = this.props;
				boxed.Reset();
				this.props = (List<BaseProperty>.Enumerator)boxed;
			}

			#endregion
		}

		#endregion

		#region IRemoteObject Members
		RemoteObject IRemoteObject.RemoteObject
		{
			get
			{
				// Each access returns a new RemoteObject wrapping this same list.
				RemoteObject ro = new RemoteObject();
				ro.Object = this;
				return ro;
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
			// Expects a wrapper element whose Prop children carry their decimal type id as
			// namespace URI. For example, <Prop xmlns="5"> goes through DataTypes.GetType(5). A
			// non-numeric namespace makes Int32.Parse throw FormatException, and the loop stops at
			// the first node not named Prop.
			if(!reader.IsEmptyElement)
			{										
				string readPos = reader.LocalName;
				reader.ReadStartElement();
				this.GetType();			
				// A wrapper with no children returns here with the reader still on its end tag.
				if(reader.NodeType == XmlNodeType.EndElement)return;
				while(reader.Name == "Prop")
				{
					// Captured before pt.ReadXml moves the reader, so that an empty <Prop/> gets
					// one further advance at the end of the loop.
					bool isEmpty = reader.IsEmptyElement;
					int propetyTemplateType = Int32.Parse(reader.NamespaceURI);
					Type type = DataTypes.GetType(propetyTemplateType);
					if(type != null)
					{
						BaseProperty pt = (BaseProperty)Activator.CreateInstance(type);						
						pt.ReadXml(reader);											
						this.Add(pt);
					}
					else
					{
						reader.ReadToNextSibling("Prop");						
						// Cleared so that the extra advance does not also run after the skip to
						// the next Prop sibling.
						isEmpty = false;
					}
					if(isEmpty)reader.ReadStartElement();
				}
				if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == readPos)reader.ReadEndElement();
			}		
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach(BaseProperty o in this.dict1)
			{
				BaseProperty pt = o;

				// Every property must implement IType, because the cast result is dereferenced;
				// the id written as namespace is the one ReadXml parses back.
				writer.WriteStartElement("Prop", (pt as IType).TypeId.ToString());
				pt.WriteXml(writer);
				writer.WriteEndElement();
			}
		}
		#endregion

		#region IRemotable Members

		public virtual void Write(SerializationWriter writer)
		{
			// The stream layout is the count, then for each property its type id followed by the
			// object itself, which is the order Read consumes.
			writer.Write(this.Count);
			foreach (BaseProperty o in this.dict1)
			{
				BaseProperty pt = o;
				writer.Write((pt as IType).TypeId);
				IRemotable obj = pt;
				writer.WriteRemotableObject(obj);
			}
		}

		public virtual void Read(SerializationReader reader)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int type = reader.ReadInt32();
				Type t = DataTypes.GetType(type);
				if (t != null)
				{
					IRemotable pt = Activator.CreateInstance(t) as IRemotable;
					
					try
					{
						reader.ReadObject(pt);
						this.Add(pt as BaseProperty);
					}
					finally
					{
					}
				}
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
