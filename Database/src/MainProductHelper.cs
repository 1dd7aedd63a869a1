/*
 * Static helpers that tie a row to its main-product row and copy property values between the two.
 * The lookups split a chapter's KeyFields on ';' and try each key field whose value in the row is
 * non-empty, asking a chapter for the row that has that field value. GetMainProduct searches the
 * chapter of Part.CommonPart that matches the row's KeyChapter, while GetForMainProduct searches a
 * chapter the caller supplies. SetFromMainProduct pulls every templated property from
 * row.MainProduct into the row, and SetToMainProduct pushes the row's templated properties onto
 * the given main product.
 */
using System;

namespace Calculation.Database
{
	public class MainProductHelper
	{
		public static Chapter GetChapterForMainProduct( BaseChapter commonChapter, BaseChapter chap )
		{
			if( !(chap is Chapter) )
				return null;
			// Returns the first chapter under chap whose KeyChapter equals commonChapter.Type, or
			// null when chap is not a Chapter or nothing matches.
			BaseChapterList chaps = (chap as Chapter).ChapterElement.GetAllChapters();
			foreach(BaseChapter child in chaps)
			{
				if( child.KeyChapter == commonChapter.Type )
					return child as Chapter;
			}
			return null;
		}

		public static Row GetForMainProduct( Row row, Chapter chap )
		{
			if(chap != null)
			{
				string[] keys = chap.KeyFields.Split(';');
				if(keys != null && keys.Length > 0)
				{
					foreach(string key in keys)
					{
						// Convert.ToString turns a null field into an empty string, so missing
						// keys are skipped; with KeyFields "Code;Name", an empty Code and Name
						// "X", the lookup uses Name.
						string str = Convert.ToString( row[key] );
						if( str != String.Empty )
						{
							ObjectBase result = chap.GetBaseRow(key, str);
							if(result != null)
							{
								return result as Row;
							}
						}
					}
				}
			}
			return null;
		}

		public static ObjectBase GetMainProduct(Row row)
		{
			if(row.Chapter != null && Part.CommonPart != null)
			{
				Chapter commonChap = Part.CommonPart.FindChapter(row.Chapter.KeyChapter) as Chapter;
				if(commonChap != null)
				{
					string[] keys = row.Chapter.KeyFields.Split(';');
					if(keys != null && keys.Length > 0)
					{
						foreach(string key in keys)
						{
							string str = Convert.ToString( row[key] );
							if( str != String.Empty )
							{
								ObjectBase result = commonChap.GetBaseRow(key, str);
								if(result != null)
								{
									return result ;
								}
								// Unlike GetForMainProduct, only the first non-empty key is tried;
								// a miss on it ends the search with null.
								break;
							}
						}
					}
				}
			}
			return null;
		}

		public static void SetFromMainProduct(Row row)
		{
			if(row == null || row.MainProduct as Row == null)
				return;
			if(row.MainProduct != null)
			{
				foreach(PropertyTemplate t in (row.MainProduct as Row).PropertiesTemplates)
				{
					row[t.name] = (row.MainProduct as Row)[t.name];
				}
			}
		}

		public static void SetToMainProduct(Row row, Row mainProduct)
		{
			if(row == null || mainProduct == null)
				return;

			foreach(PropertyTemplate t in row.PropertiesTemplates)
			{
				mainProduct[t.name] = row[t.name];
			}
		}
	}
}
