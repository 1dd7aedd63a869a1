using System;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// Rows made by documents, and the commit (application) of a document.
	/// </summary>
	public class DocumentHelper
	{
		/// <summary>
		/// Rows of chapter that the document created (their DocumentID is the document's ObjectId).
		/// </summary>
		public ObjectBaseList GetDocumentRows(Row document, BaseChapter chapter)
		{
			if (document == null || chapter == null)
				return new ObjectBaseList();
			FieldCondition[] conditions = new FieldCondition[] { new FieldCondition(Fields.DocumentID, LogicalOperators.NONE, RelationalOperators.Equal, document.ObjectId) };
			Query query = new Query(conditions, null, null, document.ObjectType);
			query.Connector = document.Connector;
			return chapter.LoadRows(query);
		}

		/// <summary>
		/// Rows of chapter whose DocumentRow property refers to documentRow.
		/// </summary>
		public ObjectBaseList GetRowsByDocumentRow(Row documentRow, BaseChapter chapter)
		{
			if (documentRow == null || chapter == null)
				return new ObjectBaseList();
			PropertyCondition[] conditions = new PropertyCondition[] { new PropertyCondition("DocumentRow", documentRow.ObjectId, LogicalOperators.NONE, RelationalOperators.Equal) };
			Query query = new Query(null, conditions, null, documentRow.ObjectType);
			query.Connector = documentRow.Connector;
			return chapter.LoadRows(query);
		}

		/// <summary>
		/// The document that created row, null when there is none.
		/// </summary>
		public Row GetDocument(Row row)
		{
			return row.Document as Row;
		}

		/// <summary>
		/// The object is a row of a chapter with a commit script and an ItemApplied property.
		/// </summary>
		public bool IsDocument(DBObject obj)
		{
			Row row = obj as Row;
			if (row == null || row.ChapterElement == null)
				return false;
			return !string.IsNullOrEmpty(row.ChapterElement.CommitScript) && row.ChapterElement.Properties["ItemApplied"] != null;
		}

		/// <summary>
		/// The current user may apply the document: it is a document, the user has the commit
		/// permission and owns it (or nobody does); with checkApplied it must not be applied yet.
		/// </summary>
		public bool CanCommit(Row document, bool checkApplied)
		{
			if (!IsDocument(document))
				return false;
			if (!document.Permission.Commit)
				return false;
			if (document.UserId != 0 && document.UserId != document.Connector.CurrentUser.Id)
				return false;
			return !checkApplied || !Convert.ToBoolean(document["ItemApplied"]);
		}

		/// <summary>
		/// Marks the document applied (ItemApplied and who and when) and saves it; with saveAll its
		/// links and child rows are saved too. False for no row (a card of an object that is not a row), when the chapter
		/// has no ItemApplied property or the user may not commit.
		/// </summary>
		public bool Commit(Row document, bool saveAll)
		{
			if (document == null || document.PropertiesTemplates == null || document.PropertiesTemplates["ItemApplied"] == null)
				return false;
			if (!document.Permission.Commit)
				return false;
			document.SetFlag(ObjectFlagsTemp.Commiting);
			document["ItemApplied"] = true;
			if (document.PropertiesTemplates["ItemAppliedBy"] != null)
				document["ItemAppliedBy"] = document.Connector.CurrentUser.UserObject;
			if (document.PropertiesTemplates["ItemAppliedDate"] != null)
				document["ItemAppliedDate"] = IxsafenDateTime.CurrentTime;
			if (document.PropertiesTemplates["ItemAppliedTime"] != null)
				document["ItemAppliedTime"] = IxsafenDateTime.CurrentTime;
			if (saveAll)
				document.SaveAll();
			else
				document.Connector.SaveRow(document);
			return true;
		}

		/// <summary>
		/// Marks the document not applied, clears who and when, and saves it. False when the
		/// chapter has no ItemApplied property or the user may not commit.
		/// </summary>
		public bool Rollback(Row document)
		{
			if (document.PropertiesTemplates == null || document.PropertiesTemplates["ItemApplied"] == null)
				return false;
			if (!document.Permission.Commit)
				return false;
			document["ItemApplied"] = false;
			if (document.PropertiesTemplates["ItemAppliedBy"] != null)
				document["ItemAppliedBy"] = null;
			if (document.PropertiesTemplates["ItemAppliedDate"] != null)
				document["ItemAppliedDate"] = null;
			if (document.PropertiesTemplates["ItemAppliedTime"] != null)
				document["ItemAppliedTime"] = null;
			document.Connector.SaveRow(document);
			return true;
		}
	}
}
