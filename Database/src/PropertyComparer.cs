/*
 * Provides comparers for sorting. PropertyComparer orders database objects by a list of named
 * property values, and when asked it ranks them first by link template index and by the chapter
 * path of their rows. PropertyTemplateComparer orders templates by caption. Values are compared
 * with a culture-invariant Comparer, and a value missing on a link is looked up on the row behind
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Calculation.Database
{
	/// <summary>
	/// Класс для сортировки объектов по свойствам
	/// </summary>
	public class PropertyComparer : IComparer<DBObject>
	{
		/// <summary>
		/// directions[i] applies to names[i], and names beyond the array fall back to
		/// directions[0].
		/// </summary>
		private ListSortDirection[] directions;
		private string[] names;
		private bool compareChapters;
		public PropertyComparer(ListSortDirection[] direction, string[] names, bool compareChapters)
		{
			directions = direction;
			this.names = names;
			this.compareChapters = compareChapters;
		}

		/// <summary>
		/// Walks up through ParentChapter collecting SortIndex, stopping at a ChapterElement or
		/// null. The caller reverses the list so the root comes first: a chapter 3 under chapter 1
		/// yields [3, 1], reversed to [1, 3].
		/// </summary>
		private List<int> GetSortIndexes(Chapter ch)
		{
			List<int> result = new List<int>();
			Chapter chapter = ch;
			while (!(chapter is ChapterElement) && chapter != null)
			{
				result.Add(chapter.SortIndex);
				chapter = chapter.ParentChapter as Chapter;
			}
			return result;
		}

		/// <summary>
		/// Returns at the first nonzero result. Chapter ranking is recomputed for each name, but it
		/// only decides before any value is compared.
		/// </summary>
		public int Compare(DBObject x, DBObject y)
		{
			Int32 result = 0;
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				IElementWithProperties p1 = x as IElementWithProperties;
				IElementWithProperties p2 = y as IElementWithProperties;

				BaseLink link1 = x as BaseLink;
				BaseLink link2 = y as BaseLink;

				if (compareChapters)
				{
					Row row1 = x as Row;
					Row row2 = y as Row;
					Link link1_ = x as Link;
					Link link2_ = y as Link;

					// For two links, their child rows are compared, and the lower
					// LinkTemplate.Index comes first regardless of sort direction.
					if (link1_ != null && link2_ != null)
					{
						row1 = link1_.ChildRow as Row;
						row2 = link2_.ChildRow as Row;
						result = link1_.LinkTemplate.Index.CompareTo(link2_.LinkTemplate.Index);
						if (result != 0) return result;
					}
					if (row1 != null && row2 != null)
					{
                        List<Int32> sortIndexes1 = GetSortIndexes(row1.Chapter as Chapter);
                        List<Int32> sortIndexes2 = GetSortIndexes(row2.Chapter as Chapter);
						sortIndexes1.Reverse();
						sortIndexes2.Reverse();
						// Chapter lists of different lengths compare only over their common
						// prefix. For example, [1, 3] and [1] compare equal.
						for (int j = 0; j < sortIndexes1.Count; j++)
						{
							if (sortIndexes2.Count <= j)
								break;
							result = sortIndexes1[j].CompareTo(sortIndexes2[j]);
							if (result != 0)
							{
								break;
							}
						}
					}
				}

				if (result == 0)
				{

					object val1 = p1[name];
					if (val1 == null && link1 != null && link1.ChildRow is Row)
					{
						val1 = (link1.ChildRow as Row)[name];
					}
					// A null value on either side ends the whole comparison as equal, even when
					// names remain.
					if (val1 == null)
						return 0;
					object obj1 = val1;

					object val2 = p2[name];
					if (val2 == null && link2 != null && link2.ChildRow is Row)
					{
						val2 = (link2.ChildRow as Row)[name];
					}
					if (val2 == null)
						return 0;
					object obj2 = val2;


					if (obj1 == null) return 1;
					if (obj2 == null) return -1;

					Comparer cmp = new Comparer(CultureInfo.InvariantCulture);


					// An empty directions array throws inside the try and is caught, giving 0. Any
					// failed Compare, such as values of incomparable types, also counts as equal.
					try
					{
						result = cmp.Compare(obj1, obj2);
						ListSortDirection direction = directions[0];
						if (directions.Length > i)
							direction = directions[i];
						if (direction == ListSortDirection.Descending)
							result = -result;
					}
					catch
					{
						result = 0;
					}
				}

				if (result != 0)
					return result;
			}
			return result;
		}
	}

	/// <summary>
	/// Класс для сортировки шаблонов свойств
	/// </summary>
	public class PropertyTemplateComparer : IComparer<PropertyTemplate>
	{
		public PropertyTemplateComparer()
		{
		}
		public int Compare(PropertyTemplate x, PropertyTemplate y)
		{
			// String.CompareTo uses the current culture, and a null Caption on x throws.
			return x.Caption.CompareTo(y.Caption);
		}
	}
}
