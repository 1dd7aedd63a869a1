/*
 * Sub-chapter whose rows are Document objects and which can report the chapter enclosing it.
 */
using System;
using System.Xml.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class DocumentsSubChapter : SubChapter, ISubChapter, Calculation.Interfaces.IType
	{
		public DocumentsSubChapter()
		{
		}

		protected DocumentsSubChapter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override Type GetDataType()
		{
			return typeof(Document);
		}

		/// <summary>
		/// Walks ParentChapter upward from this instance until it reaches an IChapter and returns
		/// it; such an ancestor must exist.
		/// </summary>
		IChapter ISubChapter.IChapter
		{
			get
			{
				BaseChapter p = this;
				while (!(p is IChapter))
				{
					p = p.ParentChapter;
				}
				return p as IChapter;
			}
		}

		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return 4007;
			}
		}
	}
}
