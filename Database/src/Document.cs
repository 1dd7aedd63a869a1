/*
 * Document is a Row whose DocName, Name, DocCaption, DocComment and DocType are read and written
 * through the row's indexer under field keys such as "File_Name" and "Doc_Name", while the binary
 * body is kept in a separate byte array. DBSave stores the body either as a BinaryProperty named
 * "DocBody" or, when SaveInDatabase is false as it is here, as a file property named
 * "Document.DocBody". CopyToStream loads the body from the same place when the array is null.
 * Check-in reads a working file at FileName back into the body and saves the row, while undo
 * check-out only deletes that file.
 */
using Service;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Calculation.Database
{
	[Serializable]
	public class Document : Row, Calculation.Interfaces.IType, IUserSaveLoad, Calculation.Interfaces.IBackgroundSave
	{
		/// <summary>
		/// Property descriptors shared by all instances, filled once in the static constructor and
		/// returned through Descriptors.
		/// </summary>
		private static PropertyDescriptorCollection _descrs = null;

		private string docName;

		private string name = string.Empty;

		private string docCaption = string.Empty;

		/// <summary>
		/// Raw document content; null means it is not loaded yet, and CopyToStream then fetches it
		/// from the connector.
		/// </summary>
		protected byte[] docBody;

		protected override PropertyDescriptorCollection Descriptors
		{
			get
			{
				return _descrs;
			}
		}

		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return TypeId;
			}
		}

		public static int TypeId
		{
			get
			{
				return 1006;
			}
		}

		/// <summary>
		/// Chooses where the body is stored: true means a BinaryProperty named "DocBody", false
		/// means a FilePathProperty named "Document.DocBody". Derived types can override this to
		/// switch.
		/// </summary>
		protected virtual bool SaveInDatabase
		{
			get
			{
				return false;
			}
		}

		static Document()
		{
			if (_descrs == null) _descrs = TypeDescriptor.GetProperties(typeof(Document));
		}

		/// <summary>
		/// The three static helpers pass their arguments to DocumentFileHelper unchanged.
		/// </summary>
		public static ObjectBaseList GetDocuments(Row row)
		{
			return DocumentFileHelper.GetDocuments(row);
		}

		public static BaseLink AddDocument(Row row, Document document)
		{
			return DocumentFileHelper.AddDocument(row, document);
		}

		public static void RemoveDocument(Row row, Document document, bool deleteObject)
		{
			DocumentFileHelper.RemoveDocument(row, document, deleteObject);
		}

		/// <summary>
		/// Copies the base row fields first and then the four document fields, including the body
		/// array; source must be a Document.
		/// </summary>
		public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
		{
			base.CopyDataFields(source, mode);
			DocName = (source as Document).DocName;
			Name = (source as Document).Name;
			DocCaption = (source as Document).DocCaption;
			DocBody = (source as Document).DocBody;
		}

		[DisplayName("Документ")]
		[Description("Имя файла документа")]
		[Category("Общие")]
		[TypeConverter(typeof(Calculation.Database.Service.DocumentConverter))]
		[Editor("Calculation.Controls.Converters.DocumentEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public virtual string DocName
		{
			// Reads the row field "File_Name", not the private docName field.
			get
			{
				return (string)this["File_Name"];
			}
			// Replaces every invalid path or file-name character with '_' before storing under
			// "File_Name", so "a/b.txt" is stored as "a_b.txt"; null is stored as an empty string.
			// Name and DocCaption are then filled from the value as passed, but only while they
			// are still empty, and the row is marked changed.
			set
			{
				docName = value;
				if (docName != null)
				{
					char[] invalidPathChars = Path.GetInvalidPathChars();
					foreach (char c in invalidPathChars)
					{
						docName = docName.Replace(c, '_');
					}
					char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
					foreach (char c2 in invalidFileNameChars)
					{
						docName = docName.Replace(c2, '_');
					}
				}
				if (docName == null) docName = "";
				this["File_Name"] = docName;
				docName = value;
				if (Name == string.Empty)
				{
					Name = docName;
				}
				if (DocCaption == string.Empty)
				{
					DocCaption = docName;
				}
				base.IsChanged = true;
			}
		}

		[DisplayName("Наименование")]
		[Description("Наименование документа")]
		[Category("Общие")]
		public virtual string Name
		{
			get
			{
				return (string)this["Doc_Name"];
			}
			// Writes the row field "Doc_Name" and keeps the private field in step, but the getter
			// reads only the row field; DocCaption below works the same way with "Doc_Caption".
			set
			{
				this["Doc_Name"] = value;
				name = value;
				base.IsChanged = true;
			}
		}

		[DisplayName("Заголовок документа")]
		[Description("Заголовок документа")]
		[Category("Общие")]
		public virtual string DocCaption
		{
			get
			{
				return (string)this["Doc_Caption"];
			}
			set
			{
				this["Doc_Caption"] = value;
				docCaption = value;
				base.IsChanged = true;
			}
		}

		[DisplayName("Комментарий документа")]
		[Description("Комментарий документа")]
		[Category("Общие")]
		public virtual string DocComment
		{
			get
			{
				return (string)this["Doc_Comment"];
			}
			set
			{
				this["Doc_Comment"] = value;
				base.IsChanged = true;
			}
		}

		[DisplayName("Тип документа")]
		[Description("Тип документа")]
		[Category("Общие")]
		public virtual string DocType
		{
			get
			{
				return (string)this["Doc_Type"];
			}
			set
			{
				this["Doc_Type"] = value;
				base.IsChanged = true;
			}
		}

		[Browsable(false)]
		protected virtual byte[] DocBody
		{
			get
			{
				return docBody;
			}
			set
			{
				docBody = value;
				base.IsChanged = true;
			}
		}

		/// <summary>
		/// Joins caption and name with three spaces, so "Spec" and "v2" give "Spec   v2".
		/// </summary>
		public override string Caption
		{
			get
			{
				return DocCaption + "   " + Name;
			}
		}

		/// <summary>
		/// Rewinds the stream first, so the stream must support seeking and Length; the buffer is
		/// filled with a single Read call and then becomes the body.
		/// </summary>
		public virtual void CopyFromStream(Stream stream)
		{
			byte[] buffer = new byte[stream.Length];
			stream.Position = 0L;
			stream.Read(buffer, 0, (int)stream.Length);
			DocBody = buffer;
		}

		/// <summary>
		/// Working-copy path formed as FilePath followed by ObjectId, "_", Id, "_" and DocName;
		/// assigning to it has no effect.
		/// </summary>
		public virtual string FileName
		{
			get
			{
				return ApplicationOptions.FilePath + ObjectId + "_" + Id + "_" + DocName;
			}
			set
			{
			}
		}

		/// <summary>
		/// Removes the working copy before the base undo runs.
		/// </summary>
		public override bool UndoCheckOut()
		{
			if (File.Exists(FileName))
			{
				File.Delete(FileName);
			}
			return base.UndoCheckOut();
		}

		public override bool CheckIn(bool createHistory)
		{
			// The working copy is read back and saved; it is deleted only when saving did not throw.
			if (File.Exists(FileName))
			{
				// FileShare.ReadWrite lets the file open even while another handle still has it
				// open for writing.
				FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					CopyFromStream(fileStream);
					DatabaseHelper.Connector.SaveRow(this);
				}
				finally
				{
					fileStream.Close();
				}
				File.Delete(FileName);
			}
			// The base check-in runs whether or not a working copy existed.
			return base.CheckIn(createHistory);
		}

		/// <summary>
		/// Tells callers that this type may be saved in the background.
		/// </summary>
		bool Calculation.Interfaces.IBackgroundSave.SaveBackGround => true;

		/// <summary>
		/// When the body is not in memory, it is fetched using the same property name and storage
		/// kind that DBSave writes. A null or empty body leaves the stream untouched.
		/// </summary>
		public virtual void CopyToStream(Stream stream)
		{
			if (DocBody == null)
			{
				if (SaveInDatabase)
				{
					BinaryProperty binaryProperty = Connector.LoadProperty(this, "DocBody", this.ObjectType) as BinaryProperty;
					if (binaryProperty != null)
					{
						DocBody = binaryProperty.DataValue;
					}
				}
				else
				{
					var prop = Connector.LoadProperty(this, "Document.DocBody", ObjectType);
					if (prop is FilePathProperty fp)
					{
						var pfs = fp.LoadFile();
						// The loaded file is turned into a byte array, so the whole content is
						// held in memory.
						DocBody = pfs.ToArray();
					}
				}
			}
			if (DocBody != null && DocBody.Length != 0)
				stream.Write(DocBody, 0, DocBody.Length);
		}

		/// <summary>
		/// Does nothing for a null or empty body, so an empty document never creates a storage
		/// property.
		/// </summary>
		public virtual void DBSave(IDatabaseConnector connector)
		{
			if (DocBody != null && DocBody.Length != 0)
			{
				if (SaveInDatabase)
				{
					BinaryProperty binaryProperty = new BinaryProperty();
					binaryProperty.Name = "DocBody";
					binaryProperty.DataValue = DocBody;
					binaryProperty.Parent = this;
					connector.SaveProperty(binaryProperty);
				}
				else
				{
					IxsafenStream ms = new IxsafenStream(DocBody);
					// An existing file property is reused, so the save replaces its content
					// instead of adding a second property. Its file name is taken from DocName.
					var prop = Connector.LoadProperty(this, "Document.DocBody", ObjectType) as FilePathProperty;
					if (prop == null)
					{
						prop = new FilePathProperty() { Name = "Document.DocBody" };
					}
					prop.Parent = this;
					prop.Info.DataType = Calculation.Service.DataType.url;
					prop.Info.FileName = this.DocName;
					prop.SaveFile(ms);
				}
			}
		}

		/// <summary>
		/// Expects e.Argument to be an array holding the connector at index 0 and the
		/// BinaryProperty at index 1.
		/// </summary>
		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			IDatabaseConnector connector = ((Array)e.Argument).GetValue(0) as IDatabaseConnector;
			BinaryProperty property = ((Array)e.Argument).GetValue(1) as BinaryProperty;
			connector.SaveProperty(property);
		}

		/// <summary>
		/// Loads names from stored string properties only when DocName is empty or null. Setting
		/// DocName first may fill Name and DocCaption while they are empty; the later loads
		/// overwrite them when those properties exist.
		/// </summary>
		public virtual void DBLoad(IDatabaseConnector connector)
		{
			if (DocName == string.Empty || DocName == null)
			{
				StringProperty stringProperty = (StringProperty)connector.LoadProperty(this, "DocName", this.ObjectType);
				if (stringProperty != null) DocName = stringProperty.StringValue;
				stringProperty = (StringProperty)connector.LoadProperty(this, "Name", this.ObjectType);
				if (stringProperty != null) Name = stringProperty.StringValue;
				stringProperty = (StringProperty)connector.LoadProperty(this, "DocCaption", this.ObjectType);
				if (stringProperty != null) DocCaption = stringProperty.StringValue;
			}
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
		}

		/// <summary>
		/// A "DocBody" element carries base64 text that is decoded into the body; every other
		/// element goes to the base reader.
		/// </summary>
		public override void ReadElement(XmlReader reader)
		{
			switch (reader.LocalName)
			{
				case "DocBody":
					{
						string s = reader.ReadElementString();
						DocBody = Convert.FromBase64String(s);
						break;
					}
				default:
					base.ReadElement(reader);
					break;
			}
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
		}

		/// <summary>
		/// Writes the body as base64 ahead of the base elements, and writes no element for a null
		/// body.
		/// </summary>
		public override void WriteElements(XmlWriter writer)
		{
			if (this.DocBody != null)
			{
				if (docBody != null) writer.WriteElementString("DocBody", Convert.ToBase64String(docBody));
			}
			base.WriteElements(writer);
		}

		public Document()
		{
		}

		protected Document(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Adds the document fields before the base data; SetObjectData reads them back under the
		/// same keys.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("DocBody", DocBody);
			info.AddValue("DocName", DocName);
			info.AddValue("Name", Name);
			info.AddValue("DocCaption", DocCaption);
			base.GetObjectData(info, context);
		}

		public override void SetObjectData(SerializationInfo info, StreamingContext context)
		{
			DocBody = (byte[])info.GetValue("DocBody", typeof(byte[]));
			DocName = info.GetString("DocName");
			Name = info.GetString("Name");
			DocCaption = info.GetString("DocCaption");
			base.SetObjectData(info, context);
		}

		/// <summary>
		/// The field order here must match Read exactly: base fields, then body, DocName, Name and
		/// DocCaption.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			base.Write(writer);
			writer.Write(docBody);
			writer.Write(DocName);
			writer.Write(Name);
			writer.Write(DocCaption);
		}

		public override void Read(SerializationReader reader)
		{
			base.Read(reader);
			// Assigns the body field directly, which skips the DocBody setter that marks the row
			// changed; the name setters below still mark it.
			docBody = reader.ReadByteArray();
			DocName = reader.ReadString();
			Name = reader.ReadString();
			DocCaption = reader.ReadString();
		}
	}
}
