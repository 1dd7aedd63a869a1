/*
 * Sub-chapter whose rows are Document objects and which may contain only sub-chapters:
 * CreateChapter returns null and CanCreateChapter returns false, while CreateSubChapter yields a
 * DocumentsSubChapter.
 */
using System;
using System.Xml.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class DocumentsChapter : SubChapter, Calculation.Interfaces.IType
	{
		public DocumentsChapter()
		{
		}

		protected DocumentsChapter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Passes parent, type and caption straight to SubChapter.
		/// </summary>
		public DocumentsChapter(BaseChapter parent, string type, string caption)
			: base(parent, type, caption)
		{
		}

		public override Type GetDataType()
		{
			return typeof(Document);
		}

		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return 4006;
			}
		}

		public override BaseChapter CreateChapter()
		{
			return null;
		}

		public override BaseChapter CreateSubChapter()
		{
			return new DocumentsSubChapter();
		}

		public override bool CanCreateChapter()
		{
			return false;
		}

		public override bool CanCreateSubChapter()
		{
			return true;
		}
	}
}
