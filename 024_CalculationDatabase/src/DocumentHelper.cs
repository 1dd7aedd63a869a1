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
		/// Marks the document applied (ItemApplied and who and when) and saves it; with saveAll its
		/// links and child rows are saved too. False when the chapter has no ItemApplied property
		/// or the user may not commit.
		/// </summary>
		public bool Commit(Row document, bool saveAll)
		{
			if (document.PropertiesTemplates == null || document.PropertiesTemplates["ItemApplied"] == null)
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
	}
}
