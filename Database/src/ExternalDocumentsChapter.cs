/*
 * Chapter whose rows are ExternalDocument objects; ExternalDocument.GetChapter builds its shared
 * virtual chapter from this type.
 */
using System;

namespace Calculation.Database
{
	public class ExternalDocumentsChapter : ChapterElement, IChapter, Calculation.Interfaces.IType
	{
		public override Type GetDataType()
		{
			return typeof(ExternalDocument);
		}
	}
}
