using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;

namespace Calculation.Database
{
	/// <summary>
	/// Object that keeps every id of ObjectBase in its own fields (like BaseLinkImp for links) and
	/// writes all of them in its binary form.
	/// </summary>
	[Serializable]
	public class ObjectBaseImp : ObjectBase
	{
		Guid versionId = Guid.Empty;
		Guid parentId = Guid.Empty;
		Guid replacedId = Guid.Empty;
		Guid docId = Guid.Empty;
		Guid docType = Guid.Empty;
		int parentLinkId = 0;
		int locked = 0;
		ObjectBase _document;

		public ObjectBaseImp()
		{
		}

		protected ObjectBaseImp(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[Browsable(false)]
		public override Guid VersionId
		{
			get { return versionId; }
			set { versionId = value; }
		}

		[Browsable(false)]
		public override Guid ParentId
		{
			get { return parentId; }
			set { parentId = value; }
		}

		[Browsable(false)]
		public override Guid ReplacedId
		{
			get { return replacedId; }
			set { replacedId = value; }
		}

		[Browsable(false)]
		public override int ParentLinkId
		{
			get { return parentLinkId; }
			set { parentLinkId = value; }
		}

		[Browsable(false)]
		public override int Locked
		{
			get { return locked; }
			set { locked = value; }
		}

		[Browsable(false)]
		public override Guid DocumentID
		{
			get { return docId; }
			set { docId = value; }
		}

		[Browsable(false)]
		public override Guid DocumentType
		{
			get { return docType; }
			set { docType = value; }
		}

		protected override ObjectBase document
		{
			get { return _document; }
			set { _document = value; }
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			if (ParentId != Guid.Empty)
				writer.WriteAttributeString("ParentId", ParentId.ToString());
			if (ParentObjId != 0)
				writer.WriteAttributeString("ParentObjId", ParentObjId.ToString());
			writer.WriteAttributeString("Version", ((int)Version).ToString());
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
			string val = reader.GetAttribute("ParentId");
			if (val != null)
				ParentId = new Guid(val);
			val = reader.GetAttribute("ParentObjId");
			if (val != null)
				ParentObjId = int.Parse(val);
			val = reader.GetAttribute("Version");
			if (val != null)
				Version = (VersionType)int.Parse(val);
		}

		/// <summary>
		/// Field order: version byte, Version, VersionId, ParentId, ParentObjId, CreationTime,
		/// ChangedTime, ChapterId, Locked, ReplacedId, MainProductId, ParentLinkId, DocumentID,
		/// DocumentType, ObjectFlags, permissions, then the base data.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			byte ver = 1;
			writer.Write(ver);
			writer.Write((int)Version);
			writer.Write(VersionId);
			writer.Write(ParentId);
			writer.Write(ParentObjId);
			writer.Write(CreationTime);
			writer.Write(ChangedTime);
			writer.Write(ChapterId);
			writer.Write(Locked);
			writer.Write(ReplacedId);
			writer.Write(MainProductId);
			writer.Write(ParentLinkId);
			writer.Write(DocumentID);
			writer.Write(DocumentType);
			writer.Write((int)ObjectFlags);
			writer.WriteRemotableObject(Permissions);
			base.Write(writer);
		}

		public override void Read(SerializationReader reader)
		{
			byte ver = 0;
			if (readVersion > 9)
			{
				ver = reader.ReadByte();
			}
			Version = (VersionType)reader.ReadInt32();
			VersionId = reader.ReadGuid();
			ParentId = reader.ReadGuid();
			ParentObjId = reader.ReadInt32();
			CreationTime = reader.ReadDateTime();
			ChangedTime = reader.ReadDateTime();
			ChapterId = reader.ReadGuid();
			Locked = reader.ReadInt32();
			ReplacedId = reader.ReadGuid();
			MainProductId = reader.ReadGuid();
			ParentLinkId = reader.ReadInt32();
			DocumentID = reader.ReadGuid();
			DocumentType = reader.ReadGuid();
			ObjectFlags = (ObjectFlags)reader.ReadInt32();
			ObjectPermissionsList permissions = new ObjectPermissionsList();
			reader.ReadObject(permissions);
			if (permissions.Count > 0)
			{
				permissions.Parent = this;
				Permissions = permissions;
			}
			base.Read(reader);
		}
	}
}
