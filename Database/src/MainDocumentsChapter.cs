/*
 * Top-level chapter for Document rows that cannot be deleted and may create DocumentsChapter and
 * DocumentsSubChapter children. LoadDefaultProperties makes sure that "Doc_Caption", "File_Name"
 * and "Doc_Name", the row fields Document reads through its indexer, exist as hidden string
 * templates.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class MainDocumentsChapter : ChapterElement, IChapter, Calculation.Interfaces.IType
	{
		protected MainDocumentsChapter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public MainDocumentsChapter()
		{
		}

		public MainDocumentsChapter(BaseChapter parent, string type, string caption)
			: base(parent, type, caption)
		{
		}

		public override void SetObject(byte[] obj)
		{
			base.SetObject(obj);
		}

		public override Type GetDataType()
		{
			return typeof(Document);
		}

		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return 4008;
			}
		}

		/// <summary>
		/// Shown as read-only in property grids, while code can still assign the value through to
		/// the base.
		/// </summary>
		[ReadOnly(true)]
		public override string Type
		{
			get
			{
				return base.Type;
			}
			set
			{
				base.Type = value;
			}
		}

		public override void InitNew()
		{
			base.InitNew();
		}

		/// <summary>
		/// Adds only the templates that are missing and returns true when at least one was added,
		/// so a repeated call returns false; existing templates are left unchanged.
		/// </summary>
		public override bool LoadDefaultProperties()
		{
			bool result = false;
			PropertyTemplate template = null;
			if (Properties["Doc_Caption"] == null)
			{
				template = new PropertyTemplate("Doc_Caption", "Заголовок документа");
				template.Browsable = false;
				template.Type = PropertyType.String;
				Properties.Add(template);
				result = true;
			}
			if (Properties["File_Name"] == null)
			{
				template = new PropertyTemplate("File_Name", "Имя файла документа");
				template.Browsable = false;
				template.Type = PropertyType.String;
				Properties.Add(template);
				result = true;
			}
			if (Properties["Doc_Name"] == null)
			{
				template = new PropertyTemplate("Doc_Name", "Наименование документа");
				template.Browsable = false;
				template.Type = PropertyType.String;
				Properties.Add(template);
				result = true;
			}
			return result;
		}

		public override BaseChapter CreateChapter()
		{
			return new DocumentsChapter();
		}

		public override bool Deletable => false;

		public override BaseChapter CreateSubChapter()
		{
			return new DocumentsSubChapter();
		}

		public override bool CanCreateChapter()
		{
			return true;
		}

		public override bool CanCreateSubChapter()
		{
			return true;
		}
	}
}
