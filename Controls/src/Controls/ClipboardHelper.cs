/*
 * Copies database objects to the Windows clipboard as serialized streams and rebuilds them on
 * paste. Each writer rewinds its stream to position 0 before storing it, and each reader rewinds
 * it again before reading. A single row is copied with its links and child rows in visit order,
 * and its chapter type goes into a second format. GetRow relies on that order: it takes the first
 * object as the root and reattaches the rest to parents found by id.
 */
using Calculation.Database;
using Calculation.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Calculation.Controls
{
	//---------------------------------------------------------------------------
	// GetViews_EventArgs
	//---------------------------------------------------------------------------
	public class GetViews_EventArgs : EventArgs
	{
		private DBObjectList objects;
		/// <summary>
		/// Starts empty and is handed out by reference, so receivers of the event can add view
		/// types to it.
		/// </summary>
		private List<Type> viewsTypes = new List<Type>();
		public List<Type> ViewsTypes { get { return viewsTypes; } }
		public DBObjectList Objects { get { return objects; } }
		public GetViews_EventArgs(DBObjectList objs)
		{
			objects = objs;
		}
	}
	//---------------------------------------------------------------------------
	// ClipboardHelper
	//---------------------------------------------------------------------------
	public class ClipboardHelper
	{
		//---------------------------------------------------------------------------
		static public void SetToClipboard(DBObjectList list, string dataType = "DBObjectList")
		{
			// Generic list format; GetDBObjectList called with the same dataType reads it back.
			var writer = SerializationWriter.GetWriter(101);
			writer.WriteRemotableObject(list);
			// Without rewinding, the stream would sit at its end after writing and a reader would
			// find nothing.
			writer.BaseStream.Position = 0;
			Clipboard.SetData(dataType, writer.BaseStream);
		}
		//---------------------------------------------------------------------------
		static public void SetRowToClipboard(Row r)
		{
			var data = new DBObjectList();
			// The row goes in first, then each of its own links followed by that link's child
			// subtree, then its child rows; GetRow depends on the row coming first.
			GetRowData(data, r);
			DataObject dataObj = new DataObject();

			var writer = SerializationWriter.GetWriter(101);
			writer.WriteRemotableObject(data);
			writer.BaseStream.Position = 0;
			// One data object carries two formats: the serialized subtree under "Row" and the
			// chapter type under "RowChapter", so the chapter can be read without deserializing
			// the rows.
			dataObj.SetData("Row", false, writer.BaseStream);
			dataObj.SetData("RowChapter", false, r.ChapterElement.Type);
			// Passing true keeps the data on the clipboard after the application exits.
			Clipboard.SetDataObject(dataObj, true);
		}
		//---------------------------------------------------------------------------
		static private void GetRowData(DBObjectList data, Row r)
		{
			// A row reached twice, through a link and as a child, is stored once, and its links are
			// added only on the first visit.
			if (r == null || data.Contains(r))
				return;
			data.Add(r);
			foreach (Link l in r.OwnLinks)
			{
				// A link is stored before its child row, so on paste the link is already in the
				// list when the child looks for it.
				data.Add(l);
				GetRowData(data, l.ChildRow as Row);
			}
			foreach (DBObject rc in r.ChildRows)
			{
				GetRowData(data, rc as Row);
			}
		}
		//---------------------------------------------------------------------------
		static public ChapterElement GetRowChapter()
		{
			string type = GetRowChapterType();
			return Part.GetChapter(type) as ChapterElement;
		}
		//---------------------------------------------------------------------------
		static public string GetRowChapterType()
		{
			IDataObject data = null;
			// Opening the clipboard can throw, for example while another process holds it; any
			// exception is treated as no data.
			try
			{
				data = Clipboard.GetDataObject();
			}
			catch
			{
				data = null;
			}
			if (data != null)
			{
				string[] fmts = data.GetFormats();
				for (int i = 0; i < fmts.Length; i++)
				{
					if (fmts[i] == "RowChapter")
					{
						return (string)data.GetData(fmts[i]);
					}
				}
			}
			// Returned when the clipboard is unreadable or holds no RowChapter format.
			return "";
		}
		//---------------------------------------------------------------------------
		static public Row GetRow()
		{
			Row r = null;
			DBObjectList objs = null;
			IDataObject data = null;
			try
			{
				data = Clipboard.GetDataObject();
			}
			catch
			{
				data = null;
			}
			if (data != null)
			{
				string[] fmts = data.GetFormats();

				for (int i = 0; i < fmts.Length; i++)
				{
					if (fmts[i] == "Row")
					{
						System.IO.Stream s = data.GetData(fmts[i]) as System.IO.Stream;
						// A Row format whose data is not a stream leaves objs null, so the method
						// returns null.
						if (s != null)
						{
							s.Position = 0;
							SerializationReader reader = SerializationReader.GetReader(s);
							objs = new DBObjectList();
							reader.ReadObject(objs);
						}
						break;
					}
				}
			}

			if (objs != null)
			{
				// AutoLoad is off for every deserialized object while links and children are wired
				// up, and it is switched back on at the end.
				foreach (var o in objs)
				{
					o.AutoLoad = false;
				}
				LinkList links = new LinkList(from x in objs where x is Link select x);
				ObjectBaseList rs = new ObjectBaseList(from x in objs where x is Row select x);

				if (objs.Count > 0)
				{
					// GetRowData stores the root first. If the first object is not a Row, r is
					// null, but the remaining objects are still wired.
					r = objs.First as Row;
					for (int i = 1; i < objs.Count; i++)
					{
						Link lnk = objs[i] as Link;
						if (lnk != null)
						{
							// General links are not attached to a row here, but they stay in links
							// and can still receive a child row below.
							if (lnk.LinkTemplate.LinkTemplateType != Database.LinkTemplateType.General)
							{
								var row = rs.Find(x => x.Id == lnk.RowId) as Row;
								if (row != null)
								{
									row.AddLink(lnk);
								}
							}
						}

						var chRow = objs[i] as Row;
						if (chRow != null)
						{
							// for parent - by id
							var parent = rs.Find(x => x.Id == chRow.ParentObjId) as Row;
							// A row becomes a child only if its parent's chapter lists the row's
							// chapter among its child chapters. Otherwise it is tried as a link
							// target, matching ObjectId or ProductId and the template's child
							// chapter. As a last step it is added as a link to the row whose Id
							// equals ParentLinkId.
							if (parent != null && parent.ChapterElement.ChildRowsChapters.Contains(chRow.ChapterElement))
							{
								parent.AddChildRow(chRow);
							}
							else
							{
								var l = links.Find(x => (x as Link).ChildRowId == chRow.ObjectId || (x as Link).ChildRowId == chRow.ProductId) as Link;
								if (l != null && l.LinkTemplate.ChildChapter == chRow.ChapterElement)
								{
									l.ChildRow = chRow;
								}
								else
								{
									parent = rs.Find(x => x.Id == chRow.ParentLinkId) as Row;
									if (parent != null)
										parent.AddLink(chRow);
								}
							}
						}
					}
				}
				foreach (var o in objs)
				{
					o.AutoLoad = true;
				}
			}
			return r;
		}

		//--------------------------------------------------------------------------------------
		static public void SetToClipboard(IRemotable obj)
		{
			var writer = SerializationWriter.GetWriter(101);
			writer.WriteRemotableObject(obj);
			writer.BaseStream.Position = 0;
			// The format name is the runtime type's short name, so GetObject must be given that
			// exact type to find it.
			Clipboard.SetData(obj.GetType().Name, writer.BaseStream);
		}
		//---------------------------------------------------------------------------
		static public System.Object GetObject(Type t)
		{
			System.IO.Stream s = Clipboard.GetData(t.Name) as System.IO.Stream;
			if (s != null)
			{
				// The type needs a public parameterless constructor; the reader then fills the new
				// instance.
				var obj = Activator.CreateInstance(t);
				s.Position = 0;
				SerializationReader reader = SerializationReader.GetReader(s);
				reader.ReadObject(obj);
				return obj;
			}
			// Null when the clipboard has nothing under that type's name or the data is not a
			// stream.
			return null;
		}
		//---------------------------------------------------------------------------
		static public Database.DBObjectList GetDBObjectList(string dataType = "DBObjectList")
		{
			System.IO.Stream s = Clipboard.GetData(dataType) as System.IO.Stream;
			if (s != null)
			{
				s.Position = 0;
				SerializationReader reader = SerializationReader.GetReader(s);
				var list = new DBObjectList();
				reader.ReadObject(list);
				return list;
			}
			// Null when nothing is stored under dataType or the data is not a stream.
			return null;
		}
	}
}
