/*
 * Finds, attaches and detaches the documents of a row. Documents come both from the configured
 * documents chapter and from DocumentLink records. The row's optional HasDocs flag follows the
 * number of links.
 */
using System;

namespace Calculation.Database
{
	public class DocumentFileHelper
	{
		public static ObjectBaseList GetDocuments(Row row)
		{
			ObjectBaseList list = API.Documents.GetDocumentRows(row, Config.ActiveConfig.DocumentsChapter);

			ObjectBaseList list2 = new ObjectBaseList();
			// Only Document rows from the documents chapter are kept, and linked child rows are
			// appended after them.
			foreach (ObjectBase ob in list)
			{
				if (ob is Document) list2.Add(ob);
			}

			LinkList links = DatabaseHelper.Connector.LoadLinks(row.Id, Guid.Empty, row.ChapterElement, DocumentLink.TypeId, ObjectType.Normal);
			foreach (DocumentLink link in links)
			{
				if (link.ChildRow != null) list2.Add(link.ChildRow);
			}


			return list2;
		}

		public static DocumentLink AddDocument(Row row, Document document)
		{
			DocumentLink link = new DocumentLink();
			link.Row = row;
			link.ChildRow = document;
			link.IsNew = true;
			link.Save(false);

			// HasDocs is set only when the row's chapter defines that property.
			if (row.ChapterElement.Properties["HasDocs"] != null)
			{
				row["HasDocs"] = true;
				row.Save(false);
			}
			
			return link;
		}

		public static void RemoveDocument(Row row, Document document, bool deleteObject)
		{
			LinkList links = DatabaseHelper.Connector.LoadLinks(row.Id, Guid.Empty, row.ChapterElement, DocumentLink.TypeId, ObjectType.Normal);

			// The count starts at all links and drops once for each deleted link to this document.
			// HasDocs is cleared only when it reaches zero, for example when the only one of 1
			// link is removed.
			double count = links.Count;

			foreach (DocumentLink link in links)
			{
				if (link.ChildRow == document)
				{
					count--;
					link.Delete();
				}
			}

			if (row.ChapterElement.Properties["HasDocs"] != null && count == 0)
			{
				row["HasDocs"] = false;
				row.Save(false);
			}

			// When the document points back to this row, that reference is cleared. The document
			// is checked back in only if this call checked it out.
			if (document.Document == row)
			{
				bool checkedOut = document.CheckOut();

				document.Document = null;
				document.Save(true);

				if (checkedOut) document.CheckIn(false);
			}

			if (deleteObject) document.Delete();
		}
	}
}
