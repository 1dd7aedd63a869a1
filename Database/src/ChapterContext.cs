/*
 * Holds a named, captioned area of a MainConfigChapter with its permission list, and picks the
 * permission entry that applies to a user. Permission and the lazy Permissions getter both use
 * Chapter, so Chapter should be assigned before either is read. Name, Caption and Permissions
 * travel in two formats. One is a binary stream through IRemotable, where Read must take them in
 * the order Write puts them. The other is XML, with Name and Caption as attributes and the list as
 * a nested Permissions element.
 */
using System;
using System.ComponentModel;

using Calculation.Interfaces;
using Calculation.Database.Service;
using System.Xml;

namespace Calculation.Database
{
	/// <summary>
	/// Summary description for ChapterContext.
	/// </summary>
	public class ChapterContext : IRemotable,System.Xml.Serialization.IXmlSerializable
	{
		private string name;

		[DisplayName("Наименование области")]
		[Description("Наименование области")]
		[Category("Разное")]
		[Browsable(true)]
		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}

		private string caption;

		[DisplayName("Заголовок области")]
		[Description("Заголовок области")]
		[Category("Разное")]
		[Browsable(true)]
		public string Caption
		{
			get{ return caption; }
			set{ caption = value; }
		}

		public override string ToString()
		{
			return Name+" - "+Caption;
		}

		private MainConfigChapter chapter;

		[Browsable(false)]
		public MainConfigChapter Chapter
		{
			get	{	return chapter;	}
			set	{	chapter = value;	}
		}

		[Browsable(false)]
		public virtual Permissions Permission
		{
			get
			{
				// Resolves for the connector's current user with own set to false, so a missing
				// entry is replaced by a new ObjectPermissions and the result is not null.
				return GetPermission(this.Chapter.Connector.CurrentUser,false);
			}
		}

		[Browsable(false)]
		public Permissions GetPermission(User user,bool own)
		{
			// Lookup order is the user's own id, then the user's GroupId, then id 0. For example,
			// a user with Id 5 and GroupId 2, where only an entry for 0 exists, gets that entry.
			// With no entry at all, own=false returns a new ObjectPermissions and own=true returns
			// null.
			Permissions p = null;

			if (user==null) throw new Exception("user");

			// User 1, or an admin while ApplicationOptions.DebugMode is on, gets a new
			// ObjectPermissions built with the true flag, and the Permissions list is never
			// consulted.
			if (user.Id == 1 || (global::Service.ApplicationOptions.DebugMode && user.IsAdmin))
			{
				return new ObjectPermissions(this.Chapter,user,true);
			}
			else
			{
				if (this.Permissions == null) throw new Exception("Permissions");

				p = this.Permissions.FindPermissionsByUserId(user.Id);
				if (p==null)
					p = this.Permissions.FindPermissionsByUserId(user.GroupId);
				if (p == null && !(user.Id == 1))
				{
					//Проверяем на права для "Все пользователи"
					p = this.Permissions.FindPermissionsByUserId(0); // Все пользователи. что типа по умолчанию у всех это и больше у никого.
				}
				if (p == null && !own)
				{
					return new ObjectPermissions(this.Chapter,user,true);
				}
				return p;
			}
		}

		private ObjectPermissionsList permissions;

		[DisplayName("Разрешения")]
		[Description("Разрешения для раздела")]
		[Category("Разрешения")]
		[Browsable(true)]
		[Editor("Calculation.Controls.Converters.CollectionEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null","System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter(typeof(Service.CollectionConverter))]
		public virtual ObjectPermissionsList Permissions
		{
			get
			{
                // Created on first read and bound to whatever Chapter is set at that moment, so
                // the getter does not return null even after Permissions was set to null.
                if (permissions==null) permissions=new ObjectPermissionsList(this.Chapter);
				return this.permissions;
			}
			set
			{
				this.permissions=value;
			}
		}

		#region IRemotable Members

		void IRemotable.Write(SerializationWriter writer)
		{
			writer.Write(Name);
			writer.Write(Caption);
			writer.WriteRemotableObject(this.Permissions);
		}

		void IRemotable.Read(SerializationReader reader)
		{
			Name	 = reader.ReadString();
			Caption	 = reader.ReadString();
			// Any existing list is replaced by a fresh one. Parent is assigned both before and
			// after ReadObject, so the list ends bound to this context's Chapter.
			this.Permissions = new ObjectPermissionsList();
            this.Permissions.Parent=this.Chapter;
            reader.ReadObject(this.Permissions);
			this.Permissions.Parent=this.Chapter;
		}

		int IRemotable.Version
		{
			get
			{
				return 1;
			}
		}

		byte readVersion = 0;
		int IRemotable.ReadVersion
		{
			get{return readVersion;}
			set{readVersion=(byte)value;}
		}

		#endregion

		#region IXmlSerializable Members

		System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Attributes must be read first, while the reader still sits on the start element,
			// because ReadElements moves into the children.
			ReadAttributes(reader);
			ReadElements(reader);
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);
		}

		public void WriteAttributes(System.Xml.XmlWriter writer)
		{
			// GetAttribute looks attributes up by name, so the order written here does not matter
			// to ReadAttributes.
			writer.WriteAttributeString("Caption",Caption);
			writer.WriteAttributeString("Name",Name);
		}

		public void WriteElements(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("Permissions");
			this.Permissions.WriteXml(writer);
			writer.WriteEndElement();
		}

		public void ReadAttributes(System.Xml.XmlReader reader)
		{
			Caption=reader.GetAttribute("Caption");
			Name=reader.GetAttribute("Name");
		}


		public void ReadElements(XmlReader reader)
		{
			reader.ReadStartElement();
			while(reader.NodeType==XmlNodeType.Element)
			{
				string lname=reader.LocalName;
				this.ReadElement(reader);
				// Advances past an empty child that ReadElement left in place. This prevents an
				// endless loop.
				if (reader.IsEmptyElement && reader.LocalName==lname)reader.ReadStartElement();
			}
			// Consumes the closing tag only when the loop stopped on one.
			if (reader.NodeType==XmlNodeType.EndElement) reader.ReadEndElement();
		}
		
		public void ReadElement(System.Xml.XmlReader reader)
		{
			switch(reader.LocalName)
			{
				// A Permissions child replaces the current list with a freshly read one tied to
				// Chapter.
				case "Permissions":
				ObjectPermissionsList opl=new ObjectPermissionsList(this.Chapter);
				opl.ReadXml(reader);
                opl.Parent=this.Chapter;
				this.Permissions=opl;
				break;
				default:
				// Skip moves past the whole subtree, so unrecognized children do not stop the
				// read.
				reader.Skip();
				break;
			}
		}
		#endregion
	}
}
