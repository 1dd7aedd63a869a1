/*
 * Finds rows and links related to a given row by the chapter type of the target. It first searches
 * the chapter metadata for a chain of link templates from the row's chapter to a chapter of that
 * type. The child direction is tried first, and the parent direction is used only when no child
 * chain is found. It then walks the actual links along that chain, optionally filtering the last
 * step by a property value, and FindRows falls back to child-row chapters when links yield
 * nothing.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Interfaces;
using Interfaces;

namespace Calculation.Database.Service.RowExtension
{
	/// <summary>
	/// Методы расширения для Row
	/// </summary>
	internal class RowExtensions
	{
		/// <summary>
		/// Depth-first search up through applicability templates that keeps only the first chain
		/// found. On success the matched templates are inserted at the front while the recursion
		/// unwinds, so the list runs from the starting chapter outward. Templates leading back to
		/// the starting chapter and self-referencing templates are skipped.
		/// </summary>
		private static bool GetParentLinkTemplates(ChapterElement initce, ChapterElement ce, string type, List<LinkTemplate> list)
		{
			if (ce.Type == type)
			{
				return true;
			}
			foreach (LinkTemplate lt in ce.ApplicabilityChapters)
			{
				if (lt.ParentChapter != initce && lt.ChildChapter != lt.ParentChapter)
				{
					bool res = GetParentLinkTemplates(initce, lt.ParentChapter as ChapterElement, type, list);
					if (res)
					{
						list.Insert(0, lt);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same search downwards through consisted templates. Example: A links to B, and B to C of
		/// the sought type; the recursion reaches C, then inserts B→C and A→B, leaving [A→B, B→C].
		/// If the starting chapter already has the type, it returns true with an empty list.
		/// </summary>
		private static bool GetChildLinkTemplates(ChapterElement initce, ChapterElement ce, string type, List<LinkTemplate> list)
		{
			if (ce.Type == type)
			{
				return true;
			}
			foreach (LinkTemplate lt in ce.ConsistedChapters)
			{
				if (lt.ChildChapter != initce && lt.ChildChapter != lt.ParentChapter)
				{
					bool res = GetChildLinkTemplates(initce, lt.ChildChapter, type, list);
					if (res)
					{
						list.Insert(0, lt);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same search over child-row chapters, collecting chapters instead of templates.
		/// </summary>
		private static bool GetChildRowsChapters(ChapterElement initce, ChapterElement ce, string type, List<ChapterElement> list)
		{
			if (ce.Type == type)
			{
				return true;
			}
			foreach (ChapterElement childce in ce.ChildRowsChapters)
			{
				if (childce != initce)
				{
					bool res = GetChildRowsChapters(initce, childce, type, list);
					if (res)
					{
						list.Insert(0, childce);
						return true;
					}
				}
			}
			return false;
		}

		public static Link FindLink(Row row, string type, string propertyName, object value)
		{
			return FindLinks(row, type, propertyName, value).First as Link;
		}

		public static LinkList FindLinks(Row row, string type, string propertyName, object value)
		{
			LinkList result = new LinkList();
			List<LinkTemplate> childchapters = new List<LinkTemplate>();
			GetChildLinkTemplates(row.ChapterElement, row.ChapterElement, type, childchapters);
			// The child chain is also empty when the row's own chapter has the type; the parent
			// search then gives an empty chain too, and the result stays empty.
			if (childchapters.Count > 0)
			{
				FindChildLinks(row, type, propertyName, value, childchapters, result);
			}
			else
			{
				List<LinkTemplate> parentchapters = new List<LinkTemplate>();
				GetParentLinkTemplates(row.ChapterElement, row.ChapterElement, type, parentchapters);
				FindParentLinks(row, type, propertyName, value, parentchapters, result);
			}
			return result;
		}

		/// <summary>
		/// Uses one template per level: it filters the row's own links to that template's child
		/// chapter and recurses into each link's child row with the rest. At the last level it adds
		/// the links, filtering by property only when propertyName is not null.
		/// </summary>
		private static void FindChildLinks(Row row, string type, string propertyName, object value, List<LinkTemplate> list, LinkList links)
		{
			if (list.Count > 0)
			{
				LinkTemplate lt = list[0];
				List<LinkTemplate> newlist = new List<LinkTemplate>(list.GetRange(1, list.Count - 1));
				LinkList findst = row.OwnLinks.FindChapterLinks(lt.ChildChapter);
				if (newlist.Count > 0)
				{
					foreach (Link l in findst)
					{
						FindChildLinks(l.ChildRow as Row, type, propertyName, value, newlist, links);
					}
				}
				else
				{
					if (propertyName != null)
					{
						LinkList loadedlist = findst.FindByProperty(propertyName, value);
						links.AddRange(loadedlist);
					}
					else links.AddRange(findst);
				}
			}
		}

		private static void FindParentLinks(Row row, string type, string propertyName, object value, List<LinkTemplate> list, LinkList links)
		{
			if (list.Count > 0)
			{
				LinkTemplate lt = list[0];
				List<LinkTemplate> newlist = new List<LinkTemplate>(list.GetRange(1, list.Count - 1));
				// Parent links come from the row's applicabilities as of the current time, not
				// from its own links.
				LinkList findst = row.GetApplicabilities(global::Service.IxsafenDateTime.CurrentTime).FindParentChapterLinks(lt.ParentChapter);
				if (newlist.Count > 0)
				{
					foreach (Link l in findst)
					{
						FindParentLinks(l.Row as Row, type, propertyName, value, newlist, links);
					}
				}
				else
				{
					if (propertyName != null)
					{
						LinkList loadedlist = findst.FindByProperty(propertyName, value);
						links.AddRange(loadedlist);
					}
					else links.AddRange(findst);
				}
			}
		}

		private static void FindChildRows(Row row, string type, string propertyName, object value, List<ChapterElement> list, ObjectBaseList rows)
		{
			if (list.Count > 0)
			{
				ChapterElement ce = list[0];
				List<ChapterElement> newlist = new List<ChapterElement>(list.GetRange(1, list.Count - 1));
				ObjectBaseList findst = row.ChildRows.FindByChapter(ce);
				if (newlist.Count > 0)
				{
					foreach (Row r in findst)
					{
						FindChildRows(r, type, propertyName, value, newlist, rows);
					}
				}
				else
				{
					if (propertyName != null)
					{
						ObjectBaseList loadedlist = findst.FindByProperty(propertyName, value);
						rows.AddRange(loadedlist);
					}
					else rows.AddRange(findst);
				}
			}
		}

		public static Row FindRow(Row row, string type, string propertyName, object value)
		{
			return FindRows(row, type, propertyName, value).First as Row;
		}

		public static ObjectBaseList FindRows(Row row, string type, string propertyName, object value)
		{
			ObjectBaseList result = new ObjectBaseList();
			LinkList links = new LinkList();
			List<LinkTemplate> childchapters = new List<LinkTemplate>();
			GetChildLinkTemplates(row.ChapterElement, row.ChapterElement, type, childchapters);
			if (childchapters.Count > 0)
			{
				// Child links are turned into the objects they point to, and parent links into
				// their parent rows.
				FindChildLinks(row, type, propertyName, value, childchapters, links);
				if (links.Count > 0)
					result = links.ToObjectsList();
			}
			else
			{
				List<LinkTemplate> parentchapters = new List<LinkTemplate>();
				GetParentLinkTemplates(row.ChapterElement, row.ChapterElement, type, parentchapters);
				FindParentLinks(row, type, propertyName, value, parentchapters, links);
				if (links.Count > 0)
					result = links.ToParentList();
			}
			// Runs when the links gave nothing, including when no template chain exists.
			if (result.Count == 0)
			{
				List<ChapterElement> chapters = new List<ChapterElement>();
				GetChildRowsChapters(row.ChapterElement, row.ChapterElement, type, chapters);
				FindChildRows(row, type, propertyName, value, chapters, result);
			}
			return result;
		}

		/// <summary>
		/// If the row's chapter defines a property with this name, returns that value cast to Row,
		/// or null when it is not a Row. Otherwise the name is treated as a chapter type and
		/// searched for with no property filter.
		/// </summary>
		public static Row FindRow(Row row, string propertyName)
		{
			Row result = null;
			if (row.ChapterElement.Properties[propertyName] != null)
			{
				result = row[propertyName] as Row;
			}
			else
			{
				//поиск по типу
				result = FindRow(row, propertyName, null, null);
			}
			return result;
		}
	}
}
