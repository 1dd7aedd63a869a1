/*
 * Represents a file in the configured external-documents folder as a Document whose name, comment
 * and type live in plain fields instead of row fields. Its path is the folder, then the DocType
 * subfolder, then DocName, unless an explicit FileName was set, and CopyToStream reads that file
 * from disk. GetExternalDocuments builds instances from a row's ExternalFileProperty values and
 * from the file list that the chapter script supplies, creating all of them through the shared
 * virtual chapter from GetChapter. Comments live in comments.txt in that folder, one line per
 * document in the form 'path'=comment; SetComment rewrites that file and GetExternalDocuments
 * reads it.
 */
using Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Calculation.Database
{
	public class ExternalDocument : Document
	{
		/// <summary>
		/// Explicit path; while it is null, FileName is built from the folder, DocType and DocName.
		/// </summary>
		private string fileName = null;

		private string docName;

		private string docComment;

		private string docType = "";

		private static ExternalDocumentsChapter chapterFields;

		/// <summary>
		/// With folder "C:\Docs", DocType "Specs" and DocName "a.pdf" this gives
		/// "C:\Docs\Specs\a.pdf". An empty DocType gives "C:\Docs\a.pdf".
		/// </summary>
		public override string FileName
		{
			get
			{
				if (fileName != null) return fileName;
				string fPath = ApplicationOptions.ExternalDocumentsFilesPath;
				string docPath = fPath + @"\" + DocName;
				if (!string.IsNullOrEmpty(DocType))
				{
					docPath = fPath + @"\" + DocType + @"\" + DocName;
				}
				return docPath;
			}
			set
			{
				fileName = value;
			}
		}

		/// <summary>
		/// DocName, DocComment and DocType replace the row-field members of Document with plain
		/// fields, so these values are not kept in the row.
		/// </summary>
		public override string DocName
		{
			get
			{
				return docName;
			}
			set
			{
				docName = value;
			}
		}

		public override string DocComment
		{
			get
			{
				return docComment;
			}
			set
			{
				docComment = value;
			}
		}

		public override string DocType
		{
			get
			{
				return docType;
			}
			set
			{
				docType = value;
			}
		}

		/// <summary>
		/// Reads the file straight from disk and ignores any body held in memory; a missing file
		/// leaves the stream unchanged.
		/// </summary>
		public override void CopyToStream(Stream stream)
		{
			if (File.Exists(FileName))
			{
				byte[] array = File.ReadAllBytes(FileName);
				stream.Write(array, 0, array.Length);
			}
		}

		/// <summary>
		/// Creates the shared chapter once and reuses it afterwards. It is flagged Virtual, gets a
		/// fresh ObjectId, has no parent and is sorted and shown by DocName only.
		/// </summary>
		public static ChapterElement GetChapter()
		{
			if (chapterFields == null)
			{
				chapterFields = new ExternalDocumentsChapter();
				chapterFields.ViewIndex = 0;
				chapterFields.ObjectId = Guid.NewGuid();
				chapterFields.SetFlag(ObjectFlags.Virtual);
				chapterFields.ParentChapter = null;
				chapterFields.Part = null;
				chapterFields.SortName = "DocName";
				chapterFields.Filter.VisibleFields.Add(new Database.Filters.Prop("DocName", false));
				chapterFields.Filter.ColumnsWidths.Add("DocName.O", 500);
			}
			return chapterFields;
		}

		/// <summary>
		/// Returns null for an empty value. The placeholder is expanded to get the full path, and
		/// DocType is the value with the placeholder and the file name removed and backslashes
		/// trimmed. For example, "%ExternalDocumentsFilesPath\Specs\a.pdf" gives DocName "a.pdf"
		/// and DocType "Specs".
		/// </summary>
		public static ExternalDocument GetDocument(ExternalFileProperty pr)
		{
			if (string.IsNullOrEmpty(pr.StringValue)) return null;
			ChapterElement chapter = GetChapter();
			string fileName = pr.StringValue.Replace("%ExternalDocumentsFilesPath", ApplicationOptions.ExternalDocumentsFilesPath);
			string name = new FileInfo(fileName).Name;
			string docType = pr.StringValue.Replace("%ExternalDocumentsFilesPath", "").Replace(name, "").Trim(new char[] { '\\' });
			ExternalDocument document = chapter.CreateObject() as ExternalDocument;
			document.DocName = name;
			document.DocType = docType;
			document.FileName = fileName;
			// The source property is added to the new document's custom properties.
			document.RowPropertyHelper.AddCustomProperty(pr);
			return document;
		}

		/// <summary>
		/// Name of the comments file kept in the external-documents folder.
		/// </summary>
		private static string commentsFile = "comments.txt";

		/// <summary>
		/// Documents built from the row's ExternalFileProperty values come first, followed by any
		/// documents built from paths the script supplies.
		/// </summary>
		public static ObjectBaseList GetExternalDocuments(Row row)
		{
			ObjectBaseList list = new ObjectBaseList();
			BasePropertyList list2 = DatabaseHelper.Connector.LoadProperties(row, ExternalFileProperty.TypeId, ObjectType.Normal);
			if (list2.Count > 0)
			{
				foreach (ExternalFileProperty prop in list2)
				{
					ExternalDocument item = GetDocument(prop);
					if (item != null) list.Add(item);
				}
			}
			// With no configured folder only the documents built from properties above are
			// returned.
			if (ApplicationOptions.ExternalDocumentsFilesPath == "") return list;
			List<string> comments = new List<string>();
			// A missing comments file leaves the list empty, so no document gets a comment.
			if (File.Exists(ApplicationOptions.ExternalDocumentsFilesPath + "//" + commentsFile)) comments = new List<string>(File.ReadAllLines(ApplicationOptions.ExternalDocumentsFilesPath + "//" + commentsFile));
			// Script paths are used only when the chapter's script implements
			// IGetExternalDocuments.
			if (row.ChapterElement.ChapterScript is Calculation.Database.Interfaces.IGetExternalDocuments extDocsGetter)
			{
				List<string> documents = extDocsGetter.GetExternalDocuments(row);
				ChapterElement chapter = GetChapter();
				foreach (string db in documents)
				{
					string docType = Directory.GetParent(db).Name;
					// DocType is the file's directory with the folder text removed and trailing
					// backslashes trimmed. For example, "C:\Docs\Specs\a.pdf" with folder
					// "C:\Docs\" gives "\Specs".
					string docType3 = Path.GetDirectoryName(db);
					string name = new FileInfo(db).Name;
					string docType4 = ApplicationOptions.ExternalDocumentsFilesPath.Trim(new char[] { '\\' });
					docType3 = docType3.Replace(docType4, "");
					docType3 = docType3.TrimEnd(new char[] { '\\' });

					ExternalDocument document = chapter.CreateObject() as ExternalDocument;
					document.DocName = name;
					document.DocType = docType3;
					// The script path is kept as FileName only when DocType names an existing
					// directory; otherwise FileName is rebuilt from folder, DocType and DocName.
					if (Directory.Exists(docType3)) document.FileName = db;

					// Matches the full script path wrapped in single quotes and followed by "=",
					// and everything after "'=" becomes DocComment.
					string comment = comments.Find(x => x.StartsWith("'" + db + "'="));
					if (!string.IsNullOrEmpty(comment))
					{
						int fnIndex = comment.IndexOf("'=");
						if (fnIndex != -1)
						{
							fnIndex += 2;
							string cmt = comment.Substring(fnIndex, comment.Length - fnIndex);
							document.DocComment = cmt;
						}
					}
					list.Add(document);
				}
				return list;
			}
			return list;
		}

		/// <summary>
		/// Keys the comment by FileName and turns line breaks into spaces, so each entry stays on
		/// one line of the file. The first matching line is replaced, otherwise a new line is
		/// appended, and the whole file is then rewritten; a null comment gives an entry with
		/// nothing after "=".
		/// </summary>
		public void SetComment(string comment)
		{
			string docPath = FileName;
			if (comment != null) comment = comment.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			List<string> comments = new List<string>();
			if (File.Exists(ApplicationOptions.ExternalDocumentsFilesPath + "//" + commentsFile)) comments = new List<string>(File.ReadAllLines(ApplicationOptions.ExternalDocumentsFilesPath + "//" + commentsFile));
			bool exists = false;
			for (int i = 0; i < comments.Count; i++)
			{
				string v = comments[i];
				if (v.StartsWith("'" + docPath + "'="))
				{
					exists = true;
					comments[i] = "'" + docPath + "'=" + comment;
					break;
				}
			}
			if (!exists)
			{
				string txt = "'" + docPath + "'=" + comment;
				comments.Add(txt);
			}
			File.WriteAllLines(ApplicationOptions.ExternalDocumentsFilesPath + "//" + commentsFile, comments.ToArray());
		}
	}
}
