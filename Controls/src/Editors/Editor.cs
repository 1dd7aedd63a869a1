/*
 * Routes requests to edit or view database objects to per-type editors: EditorHelper maps an
 * object type and its base types to registered EditorBase singletons and returns the first whose
 * CanView accepts the object. FormEditor opens data forms in docked designer windows and rewrites
 * their script text with event handlers, either in an open designer or in the stored script body
 * with check-out, save and check-in. DocEditor writes document content to files, opens them in a
 * registered viewer or the shell's associated program, and keeps a guid-keyed table of open files.
 * A file watcher copies changed files back into their documents and drops deleted ones from that
 * table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Calculation.Database;
using DevExpress.XtraEditors;
using System.Diagnostics;
using System.Drawing;
using DevExpress.XtraTreeList;
using Service;

namespace Calculation.Editors
{
    public class FormEditor : EditorBase
    {
        private static FormEditor instance;
		/// <summary>
		/// Created lazily on first access and then shared, including by EditorHelper's
		/// registration.
		/// </summary>
		public static FormEditor Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FormEditor();
				}
				return instance;
			}
		}

        /// <summary>
        /// A data form is editable only when it allows manual editing; anything else falls back to
        /// EditorBase, which refuses.
        /// </summary>
        public override bool CanEdit(DBObject obj)
        {
			if (obj is DataForm && obj.CanManualEdit())
			{
				return true;
			}
			return base.CanEdit(obj);
        }

        /// <summary>
        /// Reuses an already open designer for the form's name; otherwise docks a new designer as a
        /// document and loads the form in edit mode.
        /// </summary>
        public override void Edit(DBObject obj)
        {
			SampleDesignerApplication.DesignerMainForm form = FindEditor((obj as FormBase).Name);
			if (form == null)
			{
                SampleDesignerApplication.DesignerMainForm newform = new SampleDesignerApplication.DesignerMainForm(Controls.ServiceManager.Instance.MainForm);
                Controls.ServiceManager.Instance.MainForm.AddDockControl(newform, Controls.DockState.Document);
                newform.LoadFormDesigner(obj as DataForm, true, false);

			}
			else
			{
				form.Activate();
			}
        }

		/// <summary>
		/// Viewing a data form requires the same manual-edit permission as editing, so EditorHelper
		/// only picks this editor for forms that can be opened in the designer.
		/// </summary>
		public override bool CanView(DBObject obj)
		{
			if (obj is DataForm)
			{
				return CanEdit(obj);
			}
			return base.CanView(obj);
		}

		/// <summary>
		/// Viewing opens the same designer as editing.
		/// </summary>
		public override void View(DBObject obj)
		{
			Edit(obj);
		}

		/// <summary>
		/// Opens or activates the designer for the named form and, when methodName is given,
		/// navigates the script page to that method.
		/// </summary>
		public static void OpenEditor(string name, string methodName = null)
		{
			SampleDesignerApplication.DesignerMainForm form = FindEditor(name);
			if (form == null)
			{
				DataForm f = Controls.FormManager.Instance.GetDataFormByName(name, true);
				if (f != null)
				{
					SampleDesignerApplication.DesignerMainForm newform = new SampleDesignerApplication.DesignerMainForm(Controls.ServiceManager.Instance.MainForm);
					newform.LoadFormDesigner(f, f.CanEdit(), false);
					Controls.ServiceManager.Instance.MainForm.AddDockControl(newform, Controls.DockState.Document);
					if (methodName != null) newform.ShowScript(methodName);
					// Cleared after loading and navigating so the newly opened designer starts out
					// unmodified.
					newform.Changed = false;
				}
			}
			else
			{
				form.ActiateScriptPage();
				if (methodName != null) form.ShowScript(methodName);
			}
		}

		/// <summary>
		/// Returns the first open document window that is a designer whose form name equals
		/// formName exactly. In server mode it always returns null, so callers always take their
		/// closed-editor branch there.
		/// </summary>
		public static SampleDesignerApplication.DesignerMainForm FindEditor(string formName)
		{
			if (DataSchema.Instance.Server) return null;
			foreach (Controls.IxsafenToolWindow win in Controls.ServiceManager.Instance.AllDocumentWindows)
			{
				if (win is SampleDesignerApplication.DesignerMainForm)
				{
					if ((win as SampleDesignerApplication.DesignerMainForm).DataForm!=null && (win as SampleDesignerApplication.DesignerMainForm).DataForm.Name == formName)
					{
						return win as SampleDesignerApplication.DesignerMainForm;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rewrites the event handlers in a form's script according to ch. Text comes from the open
		/// designer if there is one, otherwise from the stored script body, or from a template when
		/// that body is blank. The updated text goes back to the same place it came from.
		/// </summary>
		public static void UpdateEvents(string formName, ChapterElement ch, bool showEditor)
		{
			SampleDesignerApplication.DesignerMainForm form = FindEditor(formName);
			DataForm f = Controls.FormManager.Instance.GetDataFormByName(formName, true);
			string body = "";
			if (form == null)
			{
				if (f.ScriptBody != null && f.ScriptBody.Length != 0)
				{
					// The stored script body is UTF-16 text (Encoding.Unicode), and it is written
					// back with the same encoding below.
					body = Encoding.Unicode.GetString(f.ScriptBody);
				}
				bool isCalcForm = false;
				bool isDialog = false;
				// Calculation forms are those in the script, calc-formula or formula chapters, or
				// below the script or formula chapters; for the calc-formula chapter only the
				// exact id counts.
				if (f.ChapterId == GuidHelper.ScriptForms || f.ChapterId == GuidHelper.CalcFormulaForms || f.ChapterId == GuidHelper.FormulaForms || f.Chapter.IsChildOf(GuidHelper.ScriptForms) || f.Chapter.IsChildOf(GuidHelper.FormulaForms))
				{
					isCalcForm = true;
				}
				if (f.ChapterId == GuidHelper.DialogsForms || f.Chapter.IsChildOf(GuidHelper.DialogsForms))
				{
					isDialog = true;
				}

				// A blank script is replaced by a template file from the program folder.
				// FormTemplate.txt is the default. Calculation forms use
				// CalculateFormulaTemplate.txt for FormulaForm, otherwise BaseScriptTemplate.txt
				// or ScriptTemplate.txt. A dialog always gets DialogTemplate.txt because that
				// check runs last; for example, a FormulaForm below the dialogs chapter gets the
				// dialog template.
				if (body.Trim() == string.Empty)
				{
					string templatePath = ApplicationOptions.ProgramPath + @"FormTemplate.txt";
					if (isCalcForm)
					{
						if (f is FormulaForm)
						{
							templatePath = ApplicationOptions.ProgramPath + @"CalculateFormulaTemplate.txt";
						}
						else
						{
							if (f.IsBaseScript)
								templatePath = ApplicationOptions.ProgramPath + @"BaseScriptTemplate.txt";
							else
								templatePath = ApplicationOptions.ProgramPath + @"ScriptTemplate.txt";
						}
					}
					if (isDialog)
						templatePath = ApplicationOptions.ProgramPath + @"DialogTemplate.txt";
					string tm;
					using (StreamReader sr = File.OpenText(templatePath))
					{
						tm = sr.ReadToEnd();
					}
					body = tm;
				}
			}
			else
			{
				form.ActiateScriptPage();
				body = form.ScriptText;
			}

			// Splitting on Environment.NewLine and rejoining with it below round-trips the text:
			// "a\r\nb\r\n" becomes ["a", "b", ""] and joins back to the same string. Line breaks
			// of another kind stay inside a single entry.
			string[] parts = body.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			List<string> lines = new List<string>(parts);

			// The list is rejoined after this call, so whatever the updater changes in it in place
			// is what gets stored.
			Calculation.Controls.CommonControls.Updater.EventsUpdater.UpdateEvents(ch, lines);

			body = "";
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < lines.Count; j++)
			{
				if (j != 0)
				{
					sb.Append(Environment.NewLine);
				}
				sb.Append(lines[j]);
			}
			body = sb.ToString();

			// With no open designer the form is saved to the database. It is checked back in only
			// when CheckOut returned true, so a form that was already checked out stays that way.
			// With a designer open, only its text changes and saving is left to the designer.
			if (form == null)
			{
				bool ochin = f.CheckOut();
				f.ScriptBody = Encoding.Unicode.GetBytes(body);
				f.Save(false);
				if (ochin) f.CheckIn(true);
				if (showEditor) OpenEditor(formName);
			}
			else
			{
				form.ScriptText = body;
			}
		}

		/// <summary>
		/// Same flow as UpdateEvents for a single event of the given type. Afterwards the designer
		/// is always shown, positioned on eventName: a closed form is reopened through OpenEditor,
		/// and an open one jumps to the method when the name is non-null.
		/// </summary>
		public static void UpdateEvent(string formName, Calculation.Database.Service.EventType eventType, String eventName)
		{
			SampleDesignerApplication.DesignerMainForm form = FindEditor(formName);
			DataForm f = Controls.FormManager.Instance.GetDataFormByName(formName, true);
			string body = "";
			if (form == null)
			{
				if (f.ScriptBody != null && f.ScriptBody.Length != 0)
				{
					body = Encoding.Unicode.GetString(f.ScriptBody);
				}
				bool isCalcForm = false;
				bool isDialog = false;
				if (f.ChapterId == GuidHelper.ScriptForms || f.ChapterId == GuidHelper.CalcFormulaForms || f.ChapterId == GuidHelper.FormulaForms || f.Chapter.IsChildOf(GuidHelper.ScriptForms) || f.Chapter.IsChildOf(GuidHelper.FormulaForms))
				{
					isCalcForm = true;
				}
				if (f.ChapterId == GuidHelper.DialogsForms || f.Chapter.IsChildOf(GuidHelper.DialogsForms))
				{
					isDialog = true;
				}

				if (body.Trim() == string.Empty)
				{
					string templatePath = ApplicationOptions.ProgramPath + @"FormTemplate.txt";
					if (isCalcForm)
					{
						if (f is FormulaForm)
						{
							templatePath = ApplicationOptions.ProgramPath + @"CalculateFormulaTemplate.txt";
						}
						else
						{
							if (f.IsBaseScript)
								templatePath = ApplicationOptions.ProgramPath + @"BaseScriptTemplate.txt";
							else
								templatePath = ApplicationOptions.ProgramPath + @"ScriptTemplate.txt";
						}
					}
					if (isDialog)
						templatePath = ApplicationOptions.ProgramPath + @"DialogTemplate.txt";
					string tm;
					using (StreamReader sr = File.OpenText(templatePath))
					{
						tm = sr.ReadToEnd();
					}
					body = tm;
				}
			}
			else
			{
				form.ActiateScriptPage();
				body = form.ScriptText;
			}

			string[] parts = body.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			List<string> lines = new List<string>(parts);

			Calculation.Controls.CommonControls.Updater.EventsUpdater.UpdateEvent(eventType, eventName, lines);

			body = "";
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < lines.Count; j++)
			{
				if (j != 0)
				{
					sb.Append(Environment.NewLine);
				}
				sb.Append(lines[j]);
			}
			body = sb.ToString();

			if (form == null)
			{
				bool ochin = f.CheckOut();
				f.ScriptBody = Encoding.Unicode.GetBytes(body);
				f.Save(false);
				if (ochin) f.CheckIn(true);
				OpenEditor(formName, eventName);
			}
			else
			{
				form.ScriptText = body;
				if (eventName != null) form.ShowScript(eventName);
			}

		}
    }

    public class DocEditor : EditorBase
    {
		private static DocEditor instance;
		/// <summary>
		/// Created lazily; the constructor starts the file watcher, so the watcher runs from the
		/// first access on.
		/// </summary>
		public static DocEditor Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DocEditor();
				}
				return instance;
			}
		}

		/// <summary>
		/// Guids in lockedFW make the watcher handlers ignore events for that file. This set shares
		/// the Docs lock with the table so both are read consistently on watcher threads.
		/// </summary>
		public void LockFW(Guid guid)
		{
			lock (Docs) lockedFW.Add(guid);
		}

		public void UnLockFW(Guid guid)
		{
			lock (Docs) lockedFW.Remove(guid);
		}

		/// <summary>
		/// Watcher events arrive on a worker thread. Only file names whose first
		/// underscore-separated part parses as a guid are considered, and a matching unlocked entry
		/// is dropped from Docs.
		/// </summary>
		private void fw_Deleted(object sender, FileSystemEventArgs e)
		{
			string param = GetParam(e.Name, 0);
			if (!GuidHelper.IsGuid(param)) return;
			try
			{
				Guid g = new Guid(param);

				lock (Docs)
				{
					if (lockedFW.Contains(g)) return;
					if (Docs.ContainsKey(g))
					{
						Docs.Remove(g);
					}
				}
			}
			finally
			{

			}
		}

		/// <summary>
		/// On a change to a tracked, unlocked file, its content is copied back through SaveDoc
		/// while still holding the Docs lock. SaveDoc takes the same lock again, which the monitor
		/// allows on the same thread.
		/// </summary>
		private void fw_Changed(object sender, FileSystemEventArgs e)
		{
			string param = GetParam(e.Name, 0);
			if (!GuidHelper.IsGuid(param)) return;

			try
			{
				Guid g = new Guid(param);

				lock (Docs)
				{
					if (lockedFW.Contains(g)) return;
					if (Docs.ContainsKey(g))
					{
						try
						{
							// An IOException here is ignored; the entry stays registered, so a
							// later change event can save the file again.
							SaveDoc(g);
						}
						catch (IOException)
						{
						}
						finally
						{
						}
					}
				}
			}
			finally
			{
			}

		}

		/// <summary>
		/// Watches only the top level of ApplicationOptions.FilePath, the folder EditDoc writes
		/// files to when no registered editor handles the extension.
		/// </summary>
		private FileSystemWatcher fw;
		/// <summary>
		/// Guids whose watcher events are ignored while they are in this list.
		/// </summary>
		private List<Guid> lockedFW = new List<Guid>();

        /// <summary>
        /// Open document files keyed by a guid: doc.ObjectId for EditDoc, a fresh guid for
        /// ExtractDoc.
        /// </summary>
        private Dictionary<Guid, DocEditorInfo> Docs = new Dictionary<Guid,DocEditorInfo>();

        public DocEditor()
        {
            fw = new FileSystemWatcher();
            fw.Path = ApplicationOptions.FilePath;
            fw.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.Size
                | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

            fw.Changed += new FileSystemEventHandler(fw_Changed);
            fw.Deleted += new FileSystemEventHandler(fw_Deleted);
            fw.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Editing depends only on the object's CanModify, while viewing is always allowed, so
        /// EditorHelper picks this editor for every Document.
        /// </summary>
        public override bool CanEdit(DBObject obj)
        {
			if (obj.CanModify()) return true;
			return false;
        }

		public override bool CanView(DBObject obj)
		{
			return true;
		}

        /// <summary>
        /// Loads the full document, checks it out when possible and opens it with database saving
        /// enabled. It is opened for editing only when it is held by no user (UserId 0) or by the
        /// current user.
        /// </summary>
        public override void Edit(DBObject obj)
        {
            Document doc = DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Document), true, obj.ObjectType, (obj as ObjectBase).Chapter) as Document;
			if (doc != null)
            {
                if (doc.CanCheckOut()) doc.CheckOut();
                EditDoc(doc, true, doc.UserId == 0 || doc.UserId == User.CurrentUser.Id);
            }
        }

        private void EditOle(Document doc, bool saveToDB, bool edit) 
        { 
            
        }

        /// <summary>
        /// Opens the file with the shell's "open" verb, so the associated program handles it. The
        /// returned process handle is released at once, and any failure, such as a missing
        /// association, is ignored.
        /// </summary>
        public static void EditFile(DocEditorInfo info)
        {
            ProcessStartInfo pe = new ProcessStartInfo();
            pe.UseShellExecute = true;
            pe.FileName = info.File;
            pe.Verb = "open";
            try
            {
                Process p = System.Diagnostics.Process.Start(pe);
                if (p!=null) p.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// After removal, changes to the file are no longer copied back into the document.
        /// </summary>
        public void CloseDoc(Guid guid)
        {
            lock (Docs)
            {
                if (Docs.ContainsKey(guid)) Docs.Remove(guid);
            }
        }

        /// <summary>
        /// Writes the document's content to TempPath as "&lt;new
        /// guid&gt;_&lt;doc.Id&gt;_&lt;DocName&gt;" and registers it under that new guid. The guid
        /// comes first so that GetParam(name, 0) in the watcher handlers yields the Docs key.
        /// Nothing is opened; the caller gets the path through info.File.
        /// </summary>
        public DocEditorInfo ExtractDoc(Document doc, bool saveToDB, bool edit)
        {
            DocEditorInfo info = new DocEditorInfo(doc, saveToDB, edit);
            

            string dir = ApplicationOptions.TempPath;
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            if (!dirInfo.Exists) dirInfo.Create();

            Guid g = Guid.NewGuid();
            string fileName = dir + g.ToString()+"_"+doc.Id.ToString() + "_"+ doc.DocName;
            info.File = fileName;
            info.DocGuid = g;
            FileStream fs = new FileStream(fileName, FileMode.Create);
            try
            {
                doc.CopyToStream(fs);
            }
            finally
            {
                fs.Close();
            }
            lock (Docs) Docs[g] = info;
            return info;
        }

        private List<IDocumentEditor> editors = new List<IDocumentEditor>();

        /// <summary>
        /// Editors are checked in the order they are added, so the first one claiming an extension
        /// wins.
        /// </summary>
        public void AddEditor(IDocumentEditor editor)
        {
            editors.Add(editor);
        }

        /// <summary>
        /// Matching is on the lowercased extension as FileInfo returns it, including the dot:
        /// "Report.DOCX" is looked up as ".docx". A name with no extension is looked up as an empty
        /// string.
        /// </summary>
        public IDocumentEditor GetEditor(string extension)
        {
            extension = extension.ToLowerInvariant();
            foreach (IDocumentEditor ed in editors)
            {
                if (ed.Extensions.Contains(extension)) return ed;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no registered editor handles the document's extension.
        /// </summary>
        public void PrintDoc(Document doc, bool showPrintDialog, short copies = 1)
        {
            FileInfo fi = new FileInfo(doc.DocName);
            string extension = fi.Extension;

            IDocumentEditor editor = GetEditor(extension);
            if (editor != null)
            {
                editor.Print(doc, showPrintDialog, copies);
            }
        }

        /// <summary>
        /// Registers the document under doc.ObjectId, replacing any earlier entry, then opens it.
        /// Without a registered editor, the content goes to doc.FileName and is opened through the
        /// shell. An ExternalDocument is opened as is. Other documents are rewritten when the file
        /// is missing or the document is stored (Id &gt; 0), so an existing file of an unsaved
        /// document is kept. Returns the Docs key.
        /// </summary>
        public Guid EditDoc(Document doc, bool saveToDB, bool edit)
        {
            FileInfo fi = new FileInfo(doc.DocName);
            string extension = fi.Extension;

            IDocumentEditor editor = GetEditor(extension);

            DocEditorInfo info = new DocEditorInfo(doc, saveToDB, edit);

            Guid guid = doc.ObjectId;

                lock (Docs) Docs[guid] = info;

                    if (editor == null)
                    {
                        string dir2 = ApplicationOptions.FilePath;
                        DirectoryInfo dirInfo2 = new DirectoryInfo(dir2);
                        if (!dirInfo2.Exists) dirInfo2.Create();

                        string fileName = doc.FileName; 
                        if (!(doc is ExternalDocument))
                        {
                            if (!File.Exists(fileName) || doc.Id > 0)
                            {
                                FileStream fs = new FileStream(fileName, FileMode.Create);
                                try
                                {
                                    doc.CopyToStream(fs);
                                }
                                finally
                                {
                                    fs.Close();
                                }
                            }
                        }
                        info.File = fileName;
                        EditFile(info);
                    }
                    else
                    {
                        IViewer newform = editor.OpenDocument(doc, edit);
                            Calculation.Database.API.AddDocument(newform as System.Windows.Forms.Control);
                    }
                return guid;
        }

        /// <summary>
        /// Copies the file back into its document, and to the database when SaveToDB is set. This
        /// happens only for entries opened with Edit, so View never writes anything back.
        /// </summary>
        public void SaveDoc(Guid guid)
        {
            DocEditorInfo info = null;
            lock (Docs)
            {
                if (Docs.ContainsKey(guid))
                {
                    info = Docs[guid];
                }
            }

            if (info != null)
            {
                if (File.Exists(info.File))
                {
                    // FileShare.ReadWrite lets the file be read while the program editing it still
                    // holds it open for writing.
                    FileStream fs = new FileStream(info.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    Document doc = info.Doc;
					try
					{
						if (doc != null && info.Edit)
						{
							doc.CopyFromStream(fs);
							if (info.SaveToDB) DatabaseHelper.Connector.SaveRow(doc);
						}
					}
					finally
					{
						fs.Close();
					}
                }
            }
        }

		/// <summary>
		/// Returns the index-th underscore-separated part, or an empty string if there are fewer
		/// parts: "&lt;guid&gt;_12_report.docx" gives the guid for index 0 and "12" for index 1.
		/// </summary>
		private static string GetParam(string str, int index)
		{
			string[] split = str.Split(new char[] { '_' });
			if (index < split.Length) return split[index];
			return string.Empty;
		}

		/// <summary>
		/// Opens the document read-only, without check-out and without any path back to the
		/// database.
		/// </summary>
		public override void View(DBObject obj)
		{
			Document doc = DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Document), true, obj.ObjectType, (obj as ObjectBase).Chapter) as Document;
			if (doc != null)
			{
				EditDoc(doc, false, false);
			}
		}
	}

	/// <summary>
	/// Per-file state in DocEditor's table: the document, where its content was written and whether
	/// changes may be copied back (Edit) and stored (SaveToDB).
	/// </summary>
	public class DocEditorInfo
	{
		private Document doc;
		private Guid docGuid;
		public bool SaveToDB;
		public bool Edit;
		private string fi;

		public DocEditorInfo(Document doc, bool saveToDB, bool edit)
		{
			this.doc = doc;
			this.Edit = edit;
			this.SaveToDB = saveToDB;
		}

		public Document Doc
		{
			get
			{
				return doc;
			}
			set
			{
				doc = value;
			}
		}

		/// <summary>
		/// Set only by ExtractDoc, where it equals the Docs key.
		/// </summary>
		public Guid DocGuid
		{
			get
			{
				return docGuid;
			}
			set
			{
				docGuid = value;
			}
		}

		/// <summary>
		/// Path of the file holding the document's content; left null when EditDoc hands the
		/// document to a registered editor.
		/// </summary>
		public string File
		{
			get
			{
				return fi;
			}
			set
			{
				fi = value;
			}
		}
	}

	/// <summary>
	/// Default editor that can neither edit nor view. Subclasses that return true from CanEdit or
	/// CanView must also override Edit or View, which otherwise throw.
	/// </summary>
	public class EditorBase:Interfaces.IEditable
	{
		public virtual bool CanEdit(DBObject obj)
		{
			return false;
		}

		public virtual void Edit(Database.DBObject obj)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual bool CanView(DBObject obj)
		{
			return false;
		}

		public virtual void View(DBObject obj)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}

	public class EditorHelper
	{
		private static EditorHelper instance;
		public static EditorHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new EditorHelper();
					// Documents, rows and data forms get their editors registered once, on first access to
					// Instance.
					instance.AddEditor(typeof(Document), typeof(DocEditor), DocEditor.Instance);
					instance.AddEditor(typeof(Row), typeof(Controls.WorkCalendarEditor), Controls.WorkCalendarEditor.Instance);
					instance.AddEditor(typeof(DataForm), typeof(FormEditor), FormEditor.Instance);
				}
				return instance;
			}
		}



		/// <summary>
		/// Two-level map from object type to editor type to editor instance; adding the same pair
		/// again replaces the editor.
		/// </summary>
		public void AddEditor(Type objType, Type editorType, EditorBase editor)
		{
			if (editors.ContainsKey(objType))
			{
				editors[objType][editorType] = editor;
			}
			else
			{
				editors[objType] = new Dictionary<Type, EditorBase>();
				editors[objType][editorType] = editor;
			}
		}

		public void RemoveEditor(Type objType, Type editorType)
		{
			editors.Remove(objType);
		}

		private Dictionary<Type, Dictionary<Type,EditorBase>> editors = new Dictionary<Type, Dictionary<Type,EditorBase>>();

		/// <summary>
		/// Checks objType first and then each base type up to object, most derived first. Within a
		/// type, editors are tried in the inner dictionary's enumeration order, and the first whose
		/// CanView accepts obj is returned. If none matches, the row editor is tried last, and null
		/// means nothing can show obj.
		/// </summary>
		public EditorBase GetEditor(Type objType, DBObject obj)
		{
			List<Type> types = new List<Type>();
			for (Type t = objType; t != null; t = t.BaseType)
			{
				types.Add(t);
			}

			foreach (Type t in types)
			{
				if (editors.ContainsKey(t))
				{
					foreach (KeyValuePair<Type,EditorBase> pair in editors[t])
					{
						if (pair.Value.CanView(obj)) return pair.Value;
					}
				}
			}

			if (Controls.RowEditor.EditorRow.Instance.CanView(obj))
			{
				return Controls.RowEditor.EditorRow.Instance;
			}

			return null;
		}

	}
}
