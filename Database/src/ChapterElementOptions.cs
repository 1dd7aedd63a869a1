/*
 * Holds per-chapter editor settings that are shown in a property grid through the ComponentModel
 * attributes and carried in binary form through IRemotable. ChapterElementOptions writes its
 * scalar fields in a fixed order, then writes a nested ChapterElementDocumentOptions object. Both
 * classes read fields back only when the stream's version allows them. Read depends on readVersion
 * being assigned through IRemotable.ReadVersion before it runs. If readVersion is left at 0, every
 * gated field is skipped and keeps its default.
 */
using System;
using Calculation.Database.Service;

namespace Calculation.Database
{
	public class ChapterElementOptions : IRemotable
	{
		private HistoryMode historyMode = HistoryMode.Inherited;

		[System.ComponentModel.DisplayName("Вести историю")]
		[System.ComponentModel.Description("Вести историю")]
		[System.ComponentModel.Category("Редактор")]
		[System.ComponentModel.TypeConverter(typeof(global::Service.EnumCustomConverter))]
		public HistoryMode HistoryMode
		{
			get{ return historyMode; }
			set{ historyMode = value; }
		}

		private bool useEditor=false;

		[System.ComponentModel.DisplayName("Использовать редактор")]
		[System.ComponentModel.Description("Разрешено ли использовать редактор")]
		[System.ComponentModel.Category("Редактор")]
		public bool UseEditor
		{
			get{ return useEditor; }
			set{ useEditor = value; }
		}

		/// <summary>
		/// Has no public setter: the getter creates it on first use, and Read replaces the field
		/// directly.
		/// </summary>
		private ChapterElementDocumentOptions docOptions;

		[System.ComponentModel.DisplayName("Настройки раздела локументов")]
		[System.ComponentModel.Description("Настройки раздела локументов")]
		[System.ComponentModel.Category("Редактор")]
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public ChapterElementDocumentOptions DocOptions
		{
			get	{	
						// Callers and Write always see a non-null object, so the nested options
						// are always written.
						if (docOptions==null) docOptions=new ChapterElementDocumentOptions();
						return docOptions;
					}
		}


		private bool childRowsMode =false;

		[System.ComponentModel.DisplayName("Принадлежащие объекты")]
		[System.ComponentModel.Description("Вместо списка связей отображается список принадлежащих объектов")]
		[System.ComponentModel.Category("Редактор")]
		public bool ChildRowsMode
		{
			get{ return childRowsMode; }
			set{ childRowsMode = value; }
		}

		/// <summary>
		/// Defaults to true and is read unconditionally, so it is present in every stream version.
		/// </summary>
		private bool selectDate=true;

		[System.ComponentModel.DisplayName("Выбирать дату")]
		[System.ComponentModel.Description("Выбирать дату или использовать дату создания версии")]
		[System.ComponentModel.Category("Редактор")]
		public bool SelectDate
		{
			get{ return selectDate; }
			set{ selectDate = value; }
		}

		/// <summary>
		/// Starts empty, but Read assigns whatever ReadString returns.
		/// </summary>
		private string editorFormName = string.Empty;

		[System.ComponentModel.DisplayName("Форма редактора")]
		[System.ComponentModel.Description("Форма назначенная данному типу в редакторе")]
		[System.ComponentModel.Category("Редактор")]
		[System.ComponentModel.Editor("Calculation.Controls.Converters.ChapterFormNameEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null","System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string EditorFormName
		{
			get	{	return editorFormName;	}
			set	{	editorFormName = value;	 }
		}
	
		private string creeationObjectScript = string.Empty;

		[System.ComponentModel.DisplayName("Скрипт создания")]
		[System.ComponentModel.Description("Скрипт вызываемый при создании объекта перед показом диалога")]
		[System.ComponentModel.Category("Создание объектов")]
		[System.ComponentModel.Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null","System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string CreationObjectScript
		{
			get{return this.creeationObjectScript;}
			set{this.creeationObjectScript=value;}
		}

        private string creeationObjectProperty = string.Empty;

		[System.ComponentModel.DisplayName("Свойство создания")]
		[System.ComponentModel.Description("Свойство ссылка значение которого будет выбиратся перед показом диалога")]
		[System.ComponentModel.Category("Создание объектов")]
		public string CreeationObjectProperty
		{ 
			get{return this.creeationObjectProperty;}
			set{this.creeationObjectProperty=value;}  
		}

		#region IRemotable Members

		/// <summary>
		/// Field order is the wire format. Read gates each field on the writer's version, so new
		/// fields must be appended and Version raised.
		/// </summary>
		public void Write(SerializationWriter writer)
		{
			writer.Write(UseEditor);
			// Written as an int and cast back in Read, so an integer that has no HistoryMode
			// member still passes through unchanged.
			writer.Write((int)this.HistoryMode);
			writer.Write(SelectDate);
			writer.Write(EditorFormName);
			writer.Write(ChildRowsMode);
			writer.Write(CreationObjectScript);
			writer.Write(CreeationObjectProperty);
			// Must stay last: Read consumes this nested object after all scalar fields, and only
			// for version 4 and above.
			writer.WriteRemotableObject(DocOptions);
		}

		public void Read(SerializationReader reader)
		{
			UseEditor=reader.ReadBoolean();
			// HistoryMode is written second but was only added in version 5, so older streams have
			// the date flag here. It keeps its Inherited default.
			if(readVersion>4)
			{
				this.HistoryMode=(HistoryMode)reader.ReadInt32();
			}
			SelectDate=reader.ReadBoolean();
			EditorFormName=reader.ReadString();
			// Example for a stream of version 3: the gates at 4 and 3 fail, while those at 1 and 2
			// pass. That stream yields UseEditor, SelectDate, EditorFormName, ChildRowsMode and
			// the two creation strings; HistoryMode and DocOptions keep their defaults.
			if (readVersion>1)
			{
				ChildRowsMode=reader.ReadBoolean();
			}
			if (readVersion>2)
			{
				// Both creation strings share one gate, so they must stay adjacent and in this
				// order.
				CreationObjectScript=reader.ReadString();
				CreeationObjectProperty=reader.ReadString();
			}
			if (readVersion>3)
			{
				// Streams before version 4 leave docOptions null; the DocOptions getter then
				// creates defaults.
				docOptions=new ChapterElementDocumentOptions();
				// Before reading, a fresh object replaces any earlier one, so values from a
				// previous DocOptions are not merged in.
				reader.ReadObject(docOptions);
			}
		}

		int IRemotable.Version
		{
			get
			{
				// Must exceed every readVersion threshold in Read; raise it whenever a field is
				// added.
				return 5;
			}
		}

		/// <summary>
		/// Stored as a byte, so read versions above 255 wrap.
		/// </summary>
		private byte readVersion=0;
		int IRemotable.ReadVersion
		{
			get{return readVersion;}
			set{readVersion=(byte)value;}
		}

		#endregion
	}

	/// <summary>
	/// Holds two document flags that both default to true, serialised as a nested object with its
	/// own version.
	/// </summary>
	public class ChapterElementDocumentOptions : IRemotable
	{
		#region Документы

		private bool canEditCommited=true;

		[System.ComponentModel.DisplayName("Редактировать примененный документ")]
		[System.ComponentModel.Description("Разрешено ли редактировать примененный документ")]
		[System.ComponentModel.Category("Редактор")]
		public bool CanEditCommited
		{
			get{ return canEditCommited;}
			set{ canEditCommited = value;}
		}

		private bool applyCommited=true;

		[System.ComponentModel.DisplayName("Устанавливать флаг применен")]
		[System.ComponentModel.Description("Устанавливать флаг применен для примененных документов")]
		[System.ComponentModel.Category("Редактор")]
		public bool ApplyCommited
		{
			get{ return applyCommited;}
			set{ applyCommited = value;}
		}
		#endregion

		#region IRemotable Members

		public void Write(SerializationWriter writer)
		{
			// Both flags are always written; only Read looks at the version.
			writer.Write(CanEditCommited);
			writer.Write(ApplyCommited);
		}

		public void Read(SerializationReader reader)
		{
			CanEditCommited=reader.ReadBoolean();
			// Version 1 streams lack this flag, so it stays true.
			if(readVersion>1)ApplyCommited=reader.ReadBoolean();
		}

		int IRemotable.Version
		{
			get
			{
				// Must stay above 1 for the gate in Read to pick up ApplyCommited.
				return 2;
			}
		}

		/// <summary>
		/// Left at 0, the gate in Read skips ApplyCommited, so it keeps true whatever the stream
		/// holds.
		/// </summary>
		private byte readVersion=0;
		int IRemotable.ReadVersion
		{
			get{return readVersion;}
			set{readVersion=(byte)value;}
		}

		#endregion

	}
}
