using System;
using System.ComponentModel;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// A form or script of the configuration. Its name, code and compile options are kept as
	/// custom properties of the row (the name as the string property "FormName", by which forms are
	/// looked up); each is loaded on first read and written by DBSave.
	/// </summary>
	[Serializable]
	public class FormBase : ObjectBaseImp, IUserSaveLoad
	{
		private string name;
		private string formCaption;
		private string chapterType;
		private string isBaseScript;
		private byte[] scriptBody;
		private byte[] scriptText;
		private byte[] designScriptBody;
		private byte[] body;
		private byte[] resources;
		private FormOptions formOptions;

		public FormBase()
		{
		}

		private string LoadString(string propName)
		{
			if (IsNew || Connector == null)
				return null;
			StringProperty p = Connector.LoadProperty(this, propName, ObjectType) as StringProperty;
			return p != null ? p.StringValue : null;
		}

		private byte[] LoadBytes(string propName)
		{
			if (IsNew || Connector == null)
				return null;
			BinaryProperty p = Connector.LoadProperty(this, propName, ObjectType) as BinaryProperty;
			return p != null ? p.DataValue : null;
		}

		[DisplayName("Имя")]
		[Category("Форма")]
		public string Name
		{
			get
			{
				if (name == null)
					name = LoadString("FormName") ?? "";
				return name;
			}
			set
			{
				name = value;
				SetChanged();
			}
		}

		[DisplayName("Заголовок")]
		[Category("Форма")]
		public string FormCaption
		{
			get
			{
				if (formCaption == null)
					formCaption = LoadString("FormCaption") ?? "";
				return formCaption;
			}
			set
			{
				formCaption = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Type of the chapter the script belongs to.
		/// </summary>
		[Browsable(false)]
		public string ChapterType
		{
			get
			{
				if (chapterType == null)
					chapterType = LoadString("ChapterType") ?? "";
				return chapterType;
			}
			set
			{
				chapterType = value;
				SetChanged();
			}
		}

		[Browsable(false)]
		public bool IsBaseScript
		{
			get
			{
				if (isBaseScript == null)
					isBaseScript = LoadString("IsBaseScript") ?? false.ToString();
				return bool.Parse(isBaseScript);
			}
			set
			{
				isBaseScript = value.ToString();
				SetChanged();
			}
		}

		/// <summary>
		/// Code of the form (UTF-16 bytes).
		/// </summary>
		[Browsable(false)]
		public byte[] ScriptBody
		{
			get
			{
				if (scriptBody == null)
					scriptBody = LoadBytes("ScriptBody");
				return scriptBody;
			}
			set
			{
				scriptBody = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Script text of the form (UTF-16 bytes).
		/// </summary>
		[Browsable(false)]
		public byte[] ScriptText
		{
			get
			{
				if (scriptText == null)
					scriptText = LoadBytes("ScriptText");
				return scriptText;
			}
			set
			{
				scriptText = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Designer code of the form (UTF-16 bytes).
		/// </summary>
		[Browsable(false)]
		public byte[] DesignScriptBody
		{
			get
			{
				if (designScriptBody == null)
					designScriptBody = LoadBytes("DesignScriptBody");
				return designScriptBody;
			}
			set
			{
				designScriptBody = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Saved layout of the form.
		/// </summary>
		[Browsable(false)]
		public byte[] Body
		{
			get
			{
				if (body == null)
					body = LoadBytes("Body");
				return body;
			}
			set
			{
				body = value;
				SetChanged();
			}
		}

		[Browsable(false)]
		public byte[] Resources
		{
			get
			{
				if (resources == null)
					resources = LoadBytes("Resources");
				return resources;
			}
			set
			{
				resources = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Compile options (references), stored as the XML form of FormOptions.
		/// </summary>
		[Browsable(false)]
		public FormOptions FormOptions
		{
			get
			{
				if (formOptions == null)
				{
					byte[] data = LoadBytes("FormOptions");
					if (data != null)
						formOptions = SerializeHelper.Load(new IxsafenStream(data), typeof(FormOptions)) as FormOptions;
					if (formOptions == null)
						formOptions = new FormOptions();
				}
				return formOptions;
			}
			set
			{
				formOptions = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Writes the values that were read or set; the others are left as they are stored.
		/// </summary>
		public virtual void DBSave(IDatabaseConnector connector)
		{
			SaveString(connector, "FormName", name);
			SaveString(connector, "FormCaption", formCaption);
			SaveString(connector, "ChapterType", chapterType);
			SaveString(connector, "IsBaseScript", isBaseScript);
			SaveBytes(connector, "ScriptBody", scriptBody);
			SaveBytes(connector, "ScriptText", scriptText);
			SaveBytes(connector, "DesignScriptBody", designScriptBody);
			SaveBytes(connector, "Body", body);
			SaveBytes(connector, "Resources", resources);
			if (formOptions != null)
			{
				IxsafenStream stream = new IxsafenStream();
				SerializeHelper.Save(stream, formOptions);
				SaveBytes(connector, "FormOptions", stream.ToArray());
			}
		}

		public virtual void DBLoad(IDatabaseConnector connector)
		{
			name = null;
			formCaption = null;
			chapterType = null;
			isBaseScript = null;
			scriptBody = null;
			scriptText = null;
			designScriptBody = null;
			body = null;
			resources = null;
			formOptions = null;
		}

		private void SaveString(IDatabaseConnector connector, string propName, string value)
		{
			if (value == null)
				return;
			StringProperty p = new StringProperty();
			p.Name = propName;
			p.StringValue = value;
			p.Parent = this;
			connector.SaveProperty(p);
		}

		private void SaveBytes(IDatabaseConnector connector, string propName, byte[] value)
		{
			if (value == null)
				return;
			BinaryProperty p = new BinaryProperty();
			p.Name = propName;
			p.DataValue = value;
			p.Parent = this;
			connector.SaveProperty(p);
		}

		public override string Caption
		{
			get { return Name; }
		}

		/// <summary>
		/// The values read or set travel with the object; Read takes them in the same order.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			base.Write(writer);
			writer.Write(name);
			writer.Write(formCaption);
			writer.Write(chapterType);
			writer.Write(isBaseScript);
			writer.Write(scriptBody);
			writer.Write(scriptText);
			writer.Write(designScriptBody);
			writer.Write(body);
			writer.Write(resources);
		}

		public override void Read(SerializationReader reader)
		{
			base.Read(reader);
			name = reader.ReadString();
			formCaption = reader.ReadString();
			chapterType = reader.ReadString();
			isBaseScript = reader.ReadString();
			scriptBody = reader.ReadByteArray();
			scriptText = reader.ReadByteArray();
			designScriptBody = reader.ReadByteArray();
			body = reader.ReadByteArray();
			resources = reader.ReadByteArray();
		}
	}
}
