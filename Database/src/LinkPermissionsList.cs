using System;
using System.Collections.Generic;
using System.Xml;

namespace Calculation.Database
{
	/// <summary>
	/// Per-user permissions of one link template; every item added gets the list's Parent as its
	/// template.
	/// </summary>
	[Serializable]
	public class LinkPermissionsList : List<LinkPermissions>, IRemotable
	{
		private LinkTemplate parent;
		private byte readVersion = 0;

		public LinkPermissionsList()
		{
		}

		public LinkPermissionsList(LinkTemplate parent)
		{
			Parent = parent;
		}

		public LinkTemplate Parent
		{
			get { return parent; }
			set
			{
				parent = value;
				foreach (LinkPermissions p in this)
					p.LinkTemplate = value;
			}
		}

		public LinkPermissions FindPermissionsByUserId(int id)
		{
			return Find(p => p.UserId == id);
		}

		public new void Add(LinkPermissions permission)
		{
			permission.LinkTemplate = Parent;
			base.Add(permission);
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader.IsEmptyElement)
				return;
			string name = reader.LocalName;
			reader.ReadStartElement();
			while (reader.NodeType == XmlNodeType.Element && reader.Name == "Permission")
			{
				bool empty = reader.IsEmptyElement;
				LinkPermissions per = new LinkPermissions();
				per.ReadXml(reader);
				Add(per);
				if (empty)
					reader.ReadStartElement();
			}
			if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)
				reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (LinkPermissions perm in this)
			{
				writer.WriteStartElement("Permission", perm.GetType().FullName);
				perm.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		public void Write(SerializationWriter writer)
		{
			writer.Write(Count);
			foreach (LinkPermissions per in this)
				writer.WriteRemotableObject(per);
		}

		public void Read(SerializationReader reader)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				LinkPermissions per = new LinkPermissions();
				reader.ReadObject(per);
				Add(per);
			}
		}

		int IRemotable.Version
		{
			get { return 1; }
		}

		int IRemotable.ReadVersion
		{
			get { return readVersion; }
			set { readVersion = (byte)value; }
		}
	}
}
