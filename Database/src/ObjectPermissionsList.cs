/*
 * Holds the ObjectPermissions entries attached to one DBObject and keeps each entry's ParentObject
 * pointing at that owner. Entries that arrive through Add, Read, SetObjectData or ReadXml get the
 * owner, as do entries already present when Parent is assigned or OnChanged runs. The list
 * round-trips through three formats: a compact binary form (GetObject and SetObject driving Write
 * and Read), XML with one Permission element per entry, and runtime serialization keyed by
 * "ListCount" and indexed "Permission" names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using Calculation.Interfaces;
using System.Xml.Schema;
using System.Runtime.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class ObjectPermissionsList : List<ObjectPermissions>,IXmlSerializable,IChangeableList, ISerializable, IRemotable
	{
		public ObjectPermissionsList(DBObject parent)
		{
			Parent = parent;
		}
		public ObjectPermissionsList()
		{
			Parent = parent;
		}
		/// <summary>
		/// Linear scan that returns the first entry whose UserId matches, or null when none does;
		/// if two entries share an id, the later one is never found.
		/// </summary>
		public ObjectPermissions FindPermissionsByUserId(int id)
		{
			foreach(ObjectPermissions p in this)
				if(p.UserId == id)
					return p;
			return null;
		}
		public bool Remove(ObjectPermissions permission)
		{
			return base.Remove(permission);
		}
		/// <summary>
		/// Hides List.Add so that entries pick up the list's owner; when Parent is null, the
		/// entry's existing ParentObject is left as it is. Calls made through a
		/// List&lt;ObjectPermissions&gt; reference bypass this method.
		/// </summary>
		public void Add(ObjectPermissions permission)
		{
			if(Parent != null)
			{
				permission.ParentObject = Parent;
			}
			base.Add(permission);
		}
		/// <summary>
		/// Returns null rather than an empty buffer for an empty list; SetObject treats null and
		/// zero length alike, so an empty list still round-trips to an empty list.
		/// </summary>
		public virtual byte[] GetObject()
		{
			if(Count == 0)
				return null;
			SerializationWriter writer = SerializationWriter.GetWriter(100);
			writer.WriteRemotableObject(this);
			return writer.GetStream();
		}
		[XmlIgnore]
		public virtual DBObject Parent
		{
			get
			{
				return parent;
			}
			// Assigning the owner pushes it to every current entry, so reparenting the list
			// reparents all of its permissions.
			set
			{
				parent = value;
				for(int i=0;i<Count;i++)
				{
					this[i].ParentObject = value;
				}
			}
		}
		/// <summary>
		/// Creates a fresh list and hands it to SerializationReader.ReadObject to fill; the new
		/// list has no Parent, so loaded entries keep a null ParentObject until Parent is assigned.
		/// </summary>
		public static ObjectPermissionsList SetObject(byte[] obj)
		{
			ObjectPermissionsList list = new ObjectPermissionsList();
			if(obj != null && obj.Length > 0)
			{
				SerializationReader reader = SerializationReader.GetReader(obj);
				reader.ReadObject(list);
			}
			return list;
		}
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Consumes the wrapper element and then each consecutive Permission child; a self-closing
		/// wrapper, or one with no children, is passed over. For a self-closing Permission element,
		/// the extra ReadStartElement moves past it, because ObjectPermissions.ReadXml only reads
		/// attributes.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if(!reader.IsEmptyElement)
			{
				string name = reader.LocalName;
				reader.ReadStartElement();
				if(reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
					return;
				}
				while(reader.Name == "Permission")
				{
					bool empty = reader.IsEmptyElement;
					ObjectPermissions per = new ObjectPermissions(Parent);
					per.ReadXml(reader);
					Add(per);
					if(empty)
						reader.ReadStartElement();
				}
				if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)
					 reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Writes only the child elements; the caller opens the wrapper that ReadXml later
		/// consumes. Each child's namespace is the entry's full type name.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			foreach(ObjectPermissions perm in this)
			{
				writer.WriteStartElement("Permission",perm.GetType().FullName);
				perm.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		#endregion

		#region ISerializable Members

		protected ObjectPermissionsList(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			SetObjectData(info, context);
		}
		/// <summary>
		/// Stores the count first so that SetObjectData knows how many indexed values to fetch; for
		/// example, two entries give ListCount=2, Permission0 and Permission1.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("ListCount",Count);
			for(int i=0;i<this.Count;i++)
			{
				ObjectPermissions per = this[i];
				info.AddValue("Permission" + i.ToString(),per);
			}
		}

		public virtual void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			int count = info.GetInt32("ListCount");
			for(int i=0;i<count;i++)
			{
				ObjectPermissions per = info.GetValue("Permission" + i.ToString(),typeof(ObjectPermissions)) 
					as ObjectPermissions;
				per.ParentObject = Parent;
				Add(per);
			}
		}
		/// <summary>
		/// Binary layout is an Int32 count followed by each entry as a remotable object; Read
		/// consumes them in the same order.
		/// </summary>
		public void Write(SerializationWriter writer)
		{
			writer.Write(Count);
			for(int i=0;i<this.Count;i++)
			{
				ObjectPermissions per = this[i];
				writer.WriteRemotableObject(per);
			}
		}

		/// <summary>
		/// Each entry gets the owner before its fields are read, so its setters already see a
		/// ParentObject while loading.
		/// </summary>
		public void Read(SerializationReader reader)
		{
			int count = reader.ReadInt32();
			for(int i=0;i<count;i++)
			{
				ObjectPermissions per = new ObjectPermissions();
				per.ParentObject = Parent;
				reader.ReadObject(per);
				Add(per);
			}
		}
		#region IChangeableList Members

		private byte readVersion = 0;
		private DBObject parent;
		void IChangeableList.OnChanged()
		{
			for(int i=0;i<Count;i++)
			{
				this[i].ParentObject = parent;
			}
		}

		#endregion

		int IRemotable.Version
		{
			get
			{
				return 1;
			}
		}
		int IRemotable.ReadVersion
		{
			get
			{
				return readVersion;
			}
			set
			{
				readVersion = (byte)value;
			}
		}

		#endregion
	}
}
