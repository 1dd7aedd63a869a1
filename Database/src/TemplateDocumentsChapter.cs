/*
 * Chapter that cannot be deleted, declares no row data type and allows no child chapters or
 * sub-chapters, so each creation override returns null or false. It still registers the hidden
 * string templates "Doc_Caption", "File_Name" and "Doc_Name" in the same way as
 * MainDocumentsChapter.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class TemplateDocumentsChapter : ChapterElement, IChapter, Calculation.Interfaces.IType
	{
		protected TemplateDocumentsChapter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public TemplateDocumentsChapter()
		{
		}

		public TemplateDocumentsChapter(BaseChapter parent, string type, string caption)
			: base(parent, type, caption)
		{
		}

		/// <summary>
		/// Adds each missing template and returns true if any was added; after a successful run, a
		/// second call returns false.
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

		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return 4009;
			}
		}

		/// <summary>
		/// Shown as read-only in property grids but still assignable from code.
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

		public override bool Deletable => false;

		public override BaseChapter CreateChapter()
		{
			return null;
		}

		public override Type GetDataType()
		{
			return null;
		}

		public override BaseChapter CreateSubChapter()
		{
			return null;
		}

		public override bool CanCreateChapter()
		{
			return false;
		}

		public override bool CanCreateSubChapter()
		{
			return false;
		}
	}
}
