/*
 * Base class for report scripts. A derived report overrides Execute and the virtual hooks, and
 * fills the named tables, objects and tags that the designer refers to. For templates whose file
 * is not .drep, IReport.Execute and ExecuteInTask run Execute directly and hand Document to
 * DocEditor. For .drep templates they run Execute inside a Task; its completion handler opens the
 * DocumentItem that CreateReport stored in Task.Result. Because the class is a DynamicObject,
 * unknown members set or read on a report become ReportTag entries in Tags. Script method calls
 * share one lazily created FastReflector, and the database-related properties all read through
 * Connector.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Reports.Plugin.Server;
using Calculation.Database;
using QuadeDor.Items;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Editors;
using Service;
using System.Windows.Forms;
using System.ComponentModel;
using Calculation.Forms;
using Calculation.Interfaces;
using System.IO;
using ActiproSoftware.Text;
using Calculation.Service.FasterReflect;

namespace Reports.Plugin
{
    internal class BaseComplect
      {

    }
    public class BaseReport : System.Dynamic.DynamicObject, IReport, Interfaces.IScript2, Calculation.Database.Interfaces.IDatabaseScript, Calculation.Controls.Interfaces.IFormScript
    {
        private Task task;
        private ObjectBase mainObject;
        private ReportTemplate template;
        private Document doc;
        /// <summary>
        /// Созданный отчет
        /// </summary>
        private DocumentItem documentItem;
        private Table mainTable = null;
        /// <summary>
        /// Keyed by the name the designer uses to refer to the object list.
        /// </summary>
        private Dictionary<string, DBObjectList> objects = new Dictionary<string, DBObjectList>();
        /// <summary>
        /// Keyed by table name. GetTable also caches meta tables here on first lookup.
        /// </summary>
        private Dictionary<string, Table> tables = new Dictionary<string, Table>();
        private List<string> visiblePages = new List<string>();
        private List<int> insertedSheets = new List<int>();
        /// <summary>
        /// Holds the ReportTag entries created by TrySetMember. Entries of other types may be
        /// present, and FindTag skips them.
        /// </summary>
        private object[] tags;
        /// <summary>
        /// When false, CreateReport returns at once. IReport.Print sets it to false before calling
        /// Execute.
        /// </summary>
        private bool autoCreate = true;
        private bool show = true;
        private string docName = String.Empty;

        /// <summary>
        /// Created on the first script call and reused afterwards. It takes Template.Name at the
        /// moment it is created.
        /// </summary>
        private FastReflector fastReflector = null;

        public BaseReport()
            : base()
        {
            // Every new report starts with sheet 1 in InsertedSheets.
            InsertedSheets.Add(1);
        }

        public Task Task
        {
            get { return task; }
            set { task = value; }
        }

        /// <summary>
        /// Если запущено в дебаге, ставит точку останова
        /// </summary>
        protected void Break()
        {
            if (ApplicationOptions.DebugMode)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    // Requires DebugMode and an attached debugger. It then breaks only when the
                    // template has no name or FindEditor returns an editor for that name.
                    if (String.IsNullOrEmpty(Template.Name) || global::Reports.Plugin.ReportEditor.ReportEditor.FindEditor(Template.Name) != null)
                        System.Diagnostics.Debugger.Break();
                }
            }
        }

        #region Основные поля
        /// <summary>
        /// Главный объект для отчета (выделенный объект)
        /// </summary>
        public ObjectBase MainObject
        {
            get { return mainObject; }
            set { mainObject = value; }
        }

        /// <summary>
        /// Главная таблица
        /// </summary>
        public Table MainTable
        {
            // The main table is the one stored under the empty name. If none was added, GetTable
            // looks for a meta table with an empty name and may return null.
            get { return GetTable(""); }
        }

        /// <summary>
        /// Первая строка главной таблицы. Если таблица пустая, добавляем в нее еще строчку
        /// </summary>
        public TableRow MainRow
        {
            get
            {
                // Reading MainRow can change the table: an empty main table gets one row added, so
                // index 0 is valid below.
                if (MainTable.Rows.Count == 0)
                    MainTable.AddRow("");
                return MainTable.Rows[0];
            }
        }

        /// <summary>
        /// Ключ - имя объекта, по которому возможно обращение к объекту из дизайнера
        /// </summary>
        public Dictionary<string, DBObjectList> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        /// <summary>
        /// Ключ - имя таблицы, по которому возможно обращение к таблице из дизайнера
        /// </summary>
        public Dictionary<string, Table> Tables
        {
            get { return tables; }
            set { tables = value; }
        }
        #endregion

        public void AddTable(Table table)
        {
            // Replaces any table already stored under the same name.
            Tables[table.Name] = table;
        }

        public Table GetTable(string name)
        {
            // On a miss the lookup falls back to GetMetaTables, and only a found table is cached.
            // A null result is not stored, so the next lookup for that name queries the meta
            // tables again.
            if (!Tables.ContainsKey(name))
            {
                Table t = GetMetaTable(name);
                if (t != null) Tables[name] = t;
                return t;
            }
            else
                return Tables[name];
        }

        public virtual List<Table> GetTables()
        {
            List<Table> res = new List<Table>();
            foreach (KeyValuePair<string, Table> pair in Tables)
            {
                res.Add(pair.Value);
                // Each table's Name is overwritten with its dictionary key, so a table registered
                // under a different key is renamed here.
                pair.Value.Name = pair.Key;
            }
            return res;
        }

        public virtual void BeforeGenerateDocument(DocumentItem item)
        {
        }

        public virtual void BeforeDistributeDocument(DocumentItem item)
        {
        }

        public virtual void AfterGenerateDocument(DocumentItem item)
        {
        }

        public virtual void AfterGenerateComplect(DocumentItem item, ComplectSettings complectSettings)
        {
        }

        public virtual string GetFileName(DocumentItem item)
        {
            return item.Name;
        }


        public virtual List<Table> GetMetaTables()
        {
            return new List<Table>();
        }

        public Table GetMetaTable(string name)
        {
            // In the base class GetMetaTables returns a new empty list, so this yields null unless
            // a derived report supplies tables. The first table whose name matches exactly wins.
            List<Table> lst = GetMetaTables();
            if (lst != null)
            {
                foreach (Table t in lst)
                {
                    if (t.Name == name)
                        return t;
                }
            }
            return null;
        }

        public ReportTemplate Template
        {
            get { return template; }
            set { template = value; }
        }

        public Document Document
        {
            get { return doc; }
            set { doc = value; }
        }

        public List<int> InsertedSheets
        {
            get { return insertedSheets; }
            set { insertedSheets = value; }
        }

        public bool AutoCreate
        {
            get { return autoCreate; }
            set { autoCreate = value; }
        }

        public void CreateReport(bool show = true)
        {
            // AutoCreate false turns this call into a no-op, and Show is left unchanged in that
            // case.
            if (!AutoCreate) return;
            ReportCreator rc = new ReportCreator();
            Show = show;
            // The document is shown directly only when no task is running. Inside a task the
            // DocumentItem goes to Task.Result instead, and task_TaskCompleted opens it once the
            // work ends if Show is still true.
            DocumentItem item = rc.CreateReport(this, task == null && show);
            if (task != null)
                task.Result = item;
        }

        /// <summary>
        /// Функция запускается первой, здесь можно вернуть false, если нет необходимости запускать создание отчета
        /// </summary>
        /// <returns></returns>
        public virtual bool BeforeExecute()
        {
            return true;
        }
        /// <summary>
        /// Создание отчета. Переопределяется в классе отчета
        /// </summary>
        public virtual void Execute()
        {
        }

        /// <summary>
        /// Имя документа, который надо создавать
        /// </summary>
        public string DocumentName
        {
            get { return docName; }
            set { docName = value; }
        }

        /// <summary>
        /// Теги
        /// </summary>
        public object[] Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        ReportTag FindTag(string name)
        {
            // Linear search of Tags that counts only ReportTag entries. The first entry whose name
            // matches exactly (case-sensitive) is returned, and a null Tags gives null.
            if (Tags!=null)
            {
                foreach (object obj in Tags)
                {
                    if (obj is ReportTag && (obj as ReportTag).Name == name)
                        return obj as ReportTag;
                }
            }
            return null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // DynamicObject.TrySetMember returns false by default, so any member that a derived
            // class does not handle is stored as a tag. For example, setting report.Customer = x
            // adds a ReportTag named Customer, and a second assignment updates its Value.
            bool res = base.TrySetMember(binder, value);
            if (!res)
            {
                res = true;
                ReportTag tag = FindTag(binder.Name);
                if (tag == null)
                {
                    tag = new ReportTag(binder.Name, value);
                    if (Tags == null)
                        Tags = new object[] { tag };
                    else
                        {
                            // Array.Resize swaps the backing field tags for a copy one element
                            // longer, and the new tag goes into the last slot.
                            Array.Resize(ref tags, Tags.Length + 1);
                            Tags[Tags.Length - 1] = tag;
                        }
                }
                else
                {
                    tag.Value = value;
                }
            }
            return res;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Tags are checked before the base lookup. The method returns true even for unknown
            // names, so reading a missing member yields null instead of throwing a binder
            // exception.
            ReportTag tag = FindTag(binder.Name);
            if (tag != null)
            {
                result = tag.Value;
                return true;
            }
            else
            {
                bool res = base.TryGetMember(binder, out result);
                if (!res)
                    result = null;
                return true;
            }
        }

        public object ExecuteMethod(string name, object[] parameters)
        {
            // Shared with HasMethod and ExecuteMethodServer. Template must be set before the first
            // call.
            if (fastReflector == null)
                fastReflector = new Calculation.Service.FasterReflect.FastReflector() { ScriptObject = this, ScriptName = Template.Name };
            return fastReflector.ExecuteMethod(name, parameters);
        }


        void IReport.Execute()
        {
            // If BeforeExecute returns false, the whole run is skipped, including opening the
            // document editor.
            if (!BeforeExecute())
                return;
            if (!IsQuadeDor)
            {
                // Templates whose file is not .drep run synchronously, and the Document filled by
                // Execute is opened in DocEditor.
                Execute();
                DocEditor.Instance.EditDoc(Document, false, false);
            }
            else
            {
                // For .drep templates Execute runs in task_DoWork under a progress form. Task is
                // assigned before the work starts so that CreateReport writes its result into it.
                Task tsk = new Task(false);
                Task = tsk;
                Task.Name = "Генерация отчета";
                tsk.DoWork += new DoWorkEventHandler(task_DoWork);
                tsk.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                ProgressForm.Execute(tsk);
            }
        }


        public void ExecuteTask(Task tsk)
        {
            // Task is set only while Execute runs, so CreateReport in this call stores its result
            // in tsk instead of showing it. Task is cleared afterwards.
            Task = tsk;
            Execute();
            Task = null;
        }

        private bool IsQuadeDor
        {
            get
            {
                // The extension comparison is exact and case-sensitive. For example, "r.drep"
                // gives true, while "r.DREP" or a null DocName gives false.
                string ext = "";
                if (Template.DocName != null)
                {
                    FileInfo fi = new FileInfo(Template.DocName);
                    ext = fi.Extension;
                }

                if (ext != ".drep")
                {
                    return false;
                }
                return true;

            }
        }


        public DocumentItem DocumentItem
        {
            get { return documentItem; }
            set { documentItem = value; }
        }


        void IReport.Print(bool showPrintDialog, short copies = 1)
        {
            // With AutoCreate false, any CreateReport call made inside Execute returns early. The
            // document is then built once below without being shown, and then printed.
            AutoCreate = false;
            Execute();
            ReportCreator rc = new ReportCreator();
            DocumentItem rt = rc.CreateReport(this, false);
            rt.Print(showPrintDialog, copies);

            // The printed document is also opened for viewing when a debugger is attached or
            // TestMode is on.
            if (System.Diagnostics.Debugger.IsAttached || ApplicationOptions.TestMode)
                global::Reports.Plugins.ReportsPlugin.Instance.OpenReport(rt, Document, false);
        }

        void IReport.ExecuteInTask()
        {
            if (!BeforeExecute())
                return;
            if (!IsQuadeDor)
            {
                Execute();
                DocEditor.Instance.EditDoc(Document, false, false);
            }
            else
            {
                // Works like IReport.Execute, except that the task is registered with TaskForm and
                // started there instead of through a modal progress form.
                Task tsk = TaskForm.AddTask("Генерация отчета", false);
                Task = tsk;
                tsk.DoWork += new DoWorkEventHandler(task_DoWork);
                tsk.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                tsk.StartTask(null);
            }
        }

        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The handlers are detached so the finished Task no longer calls into this report.
            // Removing a freshly created delegate works because delegates compare by target and
            // method.
            Task.DoWork -= new DoWorkEventHandler(task_DoWork);
            Task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
            DocumentItem rt = Task.Result as DocumentItem;
            // The report is opened when either the generated DocumentItem or Document exists and
            // Show is true. When rt is null, OpenReport loads the item from Document.
            if ((rt!=null || Document!=null) && Show)
            {
                global::Reports.Plugins.ReportsPlugin.Instance.OpenReport(rt, Document, false);
            }
            Task = null;
        }


        private void task_DoWork(object sender, DoWorkEventArgs e)
        {
            // Task.GetTask(sender) returns the task for the worker that raised DoWork. It replaces
            // Task before Execute runs, so CreateReport stores its result there.
            Task = Task.GetTask(sender);
            Execute();
        }

        #region IScript2 Members

        public bool HasMethod(string name)
        {
            if (fastReflector == null)
                fastReflector = new Calculation.Service.FasterReflect.FastReflector() { ScriptObject = this, ScriptName = Template.Name };
            return fastReflector.HasMethod(name);
        }

        public object ExecuteMethodServer(string name, params object[] parameters)
        {
            // Same lazy FastReflector as ExecuteMethod, reached through the IScript2 entry point.
            if (fastReflector == null)
                fastReflector = new Calculation.Service.FasterReflect.FastReflector() { ScriptObject = this, ScriptName = Template.Name };
            return fastReflector.ExecuteMethod(name, parameters);
        }

        #endregion

        /// <summary>
        /// These three properties and the IDatabaseScript members below dereference Connector, so
        /// it must be assigned before any of them is read.
        /// </summary>
        public Calculation.Controls.FormManager Forms { get { return this.Connector.ConnectorData.FormManager as Calculation.Controls.FormManager; } }
        public Calculation.Controls.DialogManager Dialogs { get { return this.Connector.ConnectorData.DialogManager as Calculation.Controls.DialogManager; } }
        public Calculation.Database.IReportManager Reports { get { return this.Connector.ConnectorData.ReportManager; } }

        #region IDatabaseScript Members
        private IDatabaseConnector connector = null;
        public Calculation.Database.IDatabaseConnector Connector { get { return this.connector; } set { this.connector = value; } }
        public Calculation.Database.Service.ScriptManager Scripts { get { return this.Connector.ConnectorData.ScriptManager; } }
        public Calculation.Database.User CurrentUser { get { return this.Connector.ConnectorData.CurrentUser; } }
        public Calculation.Database.Part CurrentPart { get { return this.Connector.ConnectorData.CurrentPart; } }
        public Calculation.Database.QueryBuilder Query { get { return connector.ConnectorData.QueryBuilder; } }
        public Calculation.Service.LogManager Log { get { return connector.ConnectorData.Log; } }
        #endregion

        public List<string> VisiblePages
        {
            get
            {
                return visiblePages;
            }
            set
            {
                visiblePages = value;
            }
        }

        /// <summary>
        /// Set by CreateReport and read by task_TaskCompleted to decide whether to open the result.
        /// </summary>
        public bool Show { get => show; set => show = value; }
    }
}
