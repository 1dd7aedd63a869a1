/*
 * Hosts one editing form for a card's first object and drives the OK, Cancel and Apply bar docked
 * beneath it. CanShowView decides whether a view index has something to show: a built-in editor
 * chosen by object type at index 0, or the entry at that index in the chapter element's
 * semicolon-separated form list, optionally filtered by the form type's CanShow method. ShowView
 * reloads the objects unless the card uses cached ones, works out which form to host, swaps it in,
 * hands it the objects through SetObjects and resets the bar. Edits reported by the hosted form
 * set changed, which enables the buttons. Save runs the form's before-save check, saves,
 * optionally commits the row as a document and reloads the card form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Database;
using System.Drawing.Printing;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.FormsDesigner.SystemControls;
using Calculation.Service;
using Service;
namespace Calculation.Controls.CardViews
{
    public class FormCardView : BaseCardView, ICustomCreateReports
    {
        /// <summary>
        /// Hosted forms keyed by the form key that ShowView resolves; a different form stored under
        /// an existing key disposes the older one, and Dispose disposes every entry.
        /// </summary>
        Dictionary<string, FormUserControl> controls = new Dictionary<string, FormUserControl>();

        /// <summary>
        /// Name taken from the form list by CanShowView for the current ViewIndex; it stays empty
        /// when the index maps to a built-in editor or to nothing.
        /// </summary>
        string formName;

        /// <summary>
        /// Returned by ToString; CanShowView fills it with the braced part of the chosen form's
        /// caption.
        /// </summary>
        protected string caption = "";

        /// <summary>
        /// Static, so it is shared by every instance: one caption per form name, cached even when
        /// it came out empty, so the database is queried at most once per name.
        /// </summary>
        internal static Dictionary<string, string> formCaptions = new Dictionary<string, string>();

        /// <summary>
        /// The designer parts and the button handlers are set up only when init is true, so with
        /// init false okCancelBar stays null and only ViewCount and Order are set.
        /// </summary>
        public FormCardView(Card card, Database.ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                InitializeComponent();
                okCancelBar.ShowApply = true;
                // With DialogResult None a click does not close a modal parent by itself; closing
                // is left to OK_Click once the save has succeeded.
                okCancelBar.OK.DialogResult = System.Windows.Forms.DialogResult.None;
                okCancelBar.Cancel.DialogResult = System.Windows.Forms.DialogResult.None;
                okCancelBar.OK.Click += new System.EventHandler(OK_Click);
                okCancelBar.Cancel.Click += new System.EventHandler(Cancel_Click);
                okCancelBar.Apply.Click += new EventHandler(Apply_Click);

            }
            // CanShowView only passes indexes below the length of the form list, so with the list
            // "A;B;C" only indexes 0 to 2 of these seven can show.
            ViewCount = 7;
            Order = 10;
        }

        /// <summary>
        /// Saves without committing, then rebuilds the view unless the save was cancelled; the
        /// finally makes the rebuild run even when Save throws, as long as cancel was not set.
        /// </summary>
        private void Apply_Click(object sender, EventArgs e)
        {
            CancelEventArgs cancel = new CancelEventArgs();
            try
            {
                // When card.SaveObject is false nothing is written, yet the view is still rebuilt
                // from the reloaded objects, which drops the edits on screen.
                if (card.SaveObject)                  Save(cancel);
            }
            finally
            {
                if (!cancel.Cancel)                    ShowView();
            }
        }


        /// <summary>
        /// Returns the text between the first '{' and the first '}' of the caption of the DataForm
        /// with this FormName in the active part, so "Order {Invoice}" gives "Invoice"; in every
        /// other case it returns an empty string. The empty entry is written before the query, so a
        /// later call for the same name returns "" at once even when this lookup finds nothing.
        /// </summary>
        internal static string GetFormCaption(string name)
        {
            string result = "";
            if(formCaptions.ContainsKey(name))
                return formCaptions[name];
            else
                formCaptions[name] = "";
            Database.DataForm df = Database.QueryCommands.GetObjectByCustomProperty("FormName", name, Database.PropertyType.pString, Part.ActivePart.Id) as Database.DataForm;
            if (df != null)
            {
                string caption = df.FormCaption;
                if (caption != null)
                {
                    int start = caption.IndexOf("{");
                    if (start != -1)
                    {
                        int end = caption.IndexOf("}");
                        if (end != -1)
                        {
                            caption = caption.Substring(start + 1, end - start - 1);
                            formCaptions[name] = caption;
                            return caption;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A null or empty list gives an empty array, so callers must check the length before
        /// indexing; empty entries are kept, so in "a;;b" index 1 is "".
        /// </summary>
        internal static string[] GetFormNames(string s)
        {
            if (s == null || s == string.Empty)
            {
                return new string[0];
            }

            return s.Split(new char[] { ';' });
        }


        /// <summary>
        /// Only a real change of value touches the buttons: all three are enabled only while the
        /// first object allows manual editing and edits are unsaved, and setting false disables
        /// them.
        /// </summary>
        public override bool changed
        {
            get { return base.changed; }
            set
            {
                if (value != base.changed)
                {
                    base.changed = value;
                    if (ObjectsForForm.Count > 0)
                    {
                        okCancelBar.OK.Enabled = ObjectsForForm[0].CanManualEdit() && changed;
                        okCancelBar.Cancel.Enabled = ObjectsForForm[0].CanManualEdit() && changed;
                        okCancelBar.Apply.Enabled = ObjectsForForm[0].CanManualEdit() && changed;
                    }
                }
            }
        }
        /// <summary>
        /// Every method here reads the objects through this property; ShowView stores its reloaded
        /// list in Objects, which this getter returns unless a derived view overrides it.
        /// </summary>
        protected virtual Database.ObjectBaseList ObjectsForForm
        {
            get { return Objects; }
        }
        /// <summary>
        /// Reports an edit from the hosted form to the card and marks the view changed, but not
        /// while the card has change notifications locked.
        /// </summary>
        private void control_Changed(object sender, EventArgs e)
        {
            if (!card.IsLockedChanged)
            {
                card.OnChanged();
                changed = true;
            }
        }
        /// <summary>
        /// Drops the edits by rebuilding the view, which reloads the saved objects unless the card
        /// uses cached ones, then has the card form reload its objects as well.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            changed = false;
            ShowView();
            if (card.CardForm != null)
                card.CardForm.ReloadObjects(false);
        }

        /// <summary>
        /// The form currently hosted; ShowView replaces it, and Save, Commit and GetReports act on
        /// it, with Save and Commit expecting it to be set.
        /// </summary>
        internal FormUserControl control;


        /// <summary>
        /// Commits the hosted form's row as a document and prints a confirmation message only when
        /// the commit reports success.
        /// </summary>
        public void Commit(CancelEventArgs e = null)
        {
            if (e == null)
                e = new CancelEventArgs();
            if (API.Documents.Commit(control.Row, false))
                Database.API.PrintMessage($"Документ '{control.Row.Caption}' применен", "", null);
        }

        /// <summary>
        /// Order matters: the form's OnBeforeSave can cancel through e before anything is written,
        /// then the row is flagged, saved and, when commit is requested, committed. A caller that
        /// passes an already cancelled e gets nothing done. The wait form is hidden in the finally
        /// even if saving throws, but the card form reloads only when no exception escapes.
        /// </summary>
        public void Save(CancelEventArgs e = null, bool commit = false)
        {
            if (e == null)
                e = new CancelEventArgs();
            if (!e.Cancel)
                control.OnBeforeSave(e);
            if (!e.Cancel)
            {
                try
                {
                    Wait.ShowWaitForm();
                    // ItemApplied is cleared only on rows whose chapter defines that property, so
                    // rows of other chapters are left without it.
                    if (control.Row != null && control.Row.ChapterElement.Properties["ItemApplied"] != null)
                    {
                        control.Row["ItemApplied"] = false;
                    }
                    control.Save();

                    changed = false;

                    if (commit)
                    {
                        if (!e.Cancel)
                        {
                            Commit(e);
                        }
                    }

                    changed = false;
                }
                finally
                {
                    Wait.HideWaitForm();
                }
                if (card.CardForm != null)
                    card.CardForm.ReloadObjects(false);
            }
        }
        /// <summary>
        /// Saves and commits; on success it closes a hosting CardForm, or, when the view sits in
        /// another container, rebuilds the view and gives focus back to the card. A cancelled save
        /// leaves the view open with the edits still on screen.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            CancelEventArgs cancel = new CancelEventArgs();
            try
            {
                if (card.SaveObject)                    Save(cancel, true);
            }
            finally
            {
                if (!cancel.Cancel)
                {
                    if (ParentForm is CardForm)
                    {
                        (ParentForm as CardForm).Close();
                    }
                    else
                    {
                        ShowView();
                        card.Focus();
                    }
                }
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }



        /// <summary>
        /// Parameterless constructor: creates the bar but wires no button handlers and leaves
        /// ViewCount and Order unchanged.
        /// </summary>
        public FormCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Falls back to a fixed label when CanShowView has not set a caption.
        /// </summary>
        public override string ToString()
        {
            if (caption != string.Empty)
                return caption;
            else
                return "Форма";
        }

        /// <summary>
        /// Maps built-in object types to their editor type; null means the object is edited through
        /// a named form. The checks are not chained with else, so an object that matches several of
        /// them gets the editor of the last match, e.g. one that is both a FormBase and a
        /// FormulaForm gets FormulaFormControlEditor.
        /// </summary>
        internal static Type GetSystemControl(Database.ObjectBase obj)
        {
            Type control = null;
            if (obj is Database.Coefficient)
            {
                control = typeof(CoefEditor);
            }
            if (obj is Database.Document)
            {
                control = typeof(DocumentEditor);
            }
            if (obj is Database.FormBase)
            {
                control = typeof(FormControlEditor);
            }
            if (obj is Database.FormulaForm)
            {
                control = typeof(FormulaFormControlEditor);
            }
            if (obj is Database.EnumRow)
            {
                control = typeof(EnumEditor);
            }
            if (obj is Database.EventRow)
            {
                control = typeof(EventEditor);
            }
            if (obj is Database.DataCollectorRow)
            {
                control = typeof(DataCollectorEditor);
            }
            if (obj is Database.CommandRow)
            {
                control = typeof(CommandEditor);
            }
            if (obj is Database.StatusRow)
            {
                control = typeof(StatusEditor);
            }
            if (obj is Database.StatusSchemaRow)
            {
                control = typeof(StatusSchemaEditor);
            }
            if (obj is Database.TaskRow)
            {
                control = typeof(TaskEditor);
            }
            if (obj is Database.ToolBarRow)
            {
                control = typeof(ToolBarEditor);
            }
            if (obj is Database.PermissionsRow)
            {
                control = typeof(PermissionEditor);
            }
            return control;
        }


        /// <summary>
        /// Needs exactly one object. A built-in editor shows at ViewIndex 0; otherwise the object
        /// must be a Row whose chapter form list has an entry at ViewIndex, so for the list "A;B"
        /// at index 1 the form is "B" and the caption comes from GetFormCaption("B"). The form
        /// type's public static CanShow(obj) then decides, or else a public instance CanShow called
        /// on the script object of that name; a type with neither method, or a name FormManager
        /// does not know, shows. Exceptions from these calls are not caught here.
        /// </summary>
        protected override bool CanShowView()
        {
            if (ObjectsForForm != null && ObjectsForForm.Count == 1)
            {
                Database.Row obj = ObjectsForForm[0] as Database.Row;
                Type control = GetSystemControl(ObjectsForForm[0]);
                if (control != null && ViewIndex == 0)
                    return true;

                // Setting formName and caption here is a side effect that FormName and ToString
                // expose after the check.
                formName = "";
                if (obj != null)
                {
                    string[] names = GetFormNames(obj.ChapterElement.FormName);
                    if (ViewIndex < names.Length)
                    {
                        string[] _names = GetFormNames(obj.ChapterElement.FormName);
                        string _formName = _names[ViewIndex];
                        formName = _formName;
                        _formName = GetFormCaption(_formName);
                        caption = _formName;
                    }

                    bool result = ViewIndex < names.Length;
                    if (result)
                    {
                        Type stType = FormManager.Instance.GetFormTypeByName(formName);
                        if (stType != null)
                        {
                            // A static CanShow is preferred, since it needs no form instance.
                            MethodInfo method = stType.GetMethod("CanShow", BindingFlags.Public | BindingFlags.Static);
                            if (method != null)
                                result = (bool)method.Invoke(null, new object[] { obj });
                            else
                            {
                                method = stType.GetMethod("CanShow", BindingFlags.Public | BindingFlags.Instance);
                                if (method != null)
                                {
                                    // The instance CanShow is invoked on whatever the script
                                    // manager returns for the form name; dynamic only holds that
                                    // object for the reflective call.
                                    dynamic formObject = Database.Service.ScriptManager.Instance.GetScriptByName(formName, true);
                                    result = (bool)method.Invoke(formObject, new object[] { obj });
                                }
                            }
                        }
                    }

                    return result;
                }
            }
            return false;
        }
        /// <summary>
        /// When non-empty, ShowView hosts this form key instead of the form-list entry for
        /// ViewIndex.
        /// </summary>
        string formId;

        public string FormId
        {
            get { return formId; }
            set { formId = value; }
        }
        public FormUserControl FormControl
        {
            get { return control; }
        }

        public string FormName
        {
            get => formName;
            set => formName = value;
        }

        /// <summary>
        /// Key of the form hosted last; ShowView keeps the hosted form while the key and the
        /// built-in editor type stay the same.
        /// </summary>
        string prevGuid = null;

        /// <summary>
        /// First attempt; a failure inside is retried once by ShowView(int).
        /// </summary>
        public override void ShowView() {
            ShowView(0);
        }
        /// <summary>
        /// The key is resolved in steps: the form-list entry at ViewIndex, replaced by FormId when
        /// set, replaced again by FormCardViewName from the card's dictionary when FormCardViewKey
        /// matches. The iteration counter allows one retry: the first exception calls this method
        /// again with 1, which also skips the cached-form path, and a second exception is printed
        /// to output.
        /// </summary>
        public void ShowView(int iteration) {
            try {
                this.SuspendDrawing();
                // Saved objects are reloaded from the database by id so the form shows stored
                // values; new objects are cloned instead, since they cannot be loaded yet. Null
                // entries and objects that fail to load are dropped.
                if (!card.UseCachedObject) {
                    Database.ObjectBaseList newObjects = new Database.ObjectBaseList();
                    foreach (Database.ObjectBase ob in ObjectsForForm) {
                        if (ob != null) {
                            if (!ob.FlagExist(Database.ObjectFlags.NewCreated) && !ob.IsNew) {
                                Database.ObjectBase obj =
                                    Database.DatabaseHelper.Connector.LoadObject(ob.Id, ob.GetType(), true,
                                        ob.ObjectType, ob.Chapter) as Database.ObjectBase;
                                if (obj != null) {
                                    newObjects.Add(obj);
                                }
                            } else {
                                newObjects.Add(ob.Clone(false, true) as Database.DBObject);
                            }
                        }
                    }
                    Objects = newObjects;
                }

                // With no objects the previously hosted form stays as it is; the update lock has
                // not been taken yet and the finally still resumes drawing.
                if (ObjectsForForm.Count == 0)
                    return;
                okCancelBar.Visible = true;
                Database.Row row = ObjectsForForm[0] as Database.Row;
                Database.ObjectBase obj0 = ObjectsForForm[0] as Database.ObjectBase;
                string guid = "";
                Type control = GetSystemControl(obj0);

                if (control == null && row != null) {
                    string[] names = GetFormNames(row.ChapterElement.FormName);
                    // Indexing expects CanShowView to have accepted this ViewIndex; an index past
                    // the list throws and goes to the catch block.
                    guid = names[ViewIndex];
                    if (formId != string.Empty && formId != null)
                        guid = formId;
                    // A caller can force a form through the card dictionary, but only for the view
                    // named by FormCardViewKey, which must equal ViewName plus ViewIndex, e.g.
                    // "Form1" for a view named "Form" at index 1.
                    if (card.CurrentObjectsDict.ContainsKey(@"FormCardViewName")) {
                        if (card.CurrentObjectsDict["FormCardViewName"] != null) {
                            if (card.CurrentObjectsDict.ContainsKey(@"FormCardViewKey")) {
                                if (card.CurrentObjectsDict["FormCardViewKey"] != null) {
                                    string key = (string) card.CurrentObjectsDict["FormCardViewKey"];
                                    if (key == ViewName + ViewIndex) {
                                        guid = (string) card.CurrentObjectsDict["FormCardViewName"];
                                    }
                                }
                            }
                        }
                    }
                }

                // Removing the handlers before any swap stops an old form, even one kept in the
                // cache, from reporting edits here, and keeps the additions below from attaching
                // them twice.
                if (this.control != null) {
                    this.control.Changed -= new System.EventHandler(this.control_Changed);
                    this.control.CancelChanged -= new System.EventHandler(control_CancelChanged);
                }

                // The key only needs to be present; the form is still created and given objects,
                // but gets no handlers and is not added to Controls.
                bool notShowControl = card.CurrentObjectsDict.ContainsKey("FormCardViewNotShowControl");
                // Window updates stay locked until the new form is added and docked, so the swap
                // does not flicker; if an exception is thrown in between, the catch below
                // releases the lock.
                Win32.WinLockWindowUpdate(Handle);

                // The form is rebuilt when the key changed, when none is hosted yet, or when a
                // built-in editor of another type is needed; && binds tighter than ||.
                if (prevGuid != guid || this.control == null || control != null && !this.control.GetType().Equals(control)) {
                    var prev = this.control;
                    if (control != null)
                        this.control = Activator.CreateInstance(control) as FormUserControl;
                    else {
                        // A cached form is reused only when the card asks for it, on the first
                        // attempt, and when one exists for this key; a retry always asks
                        // FormManager for a fresh one.
                        if (card.CurrentObjectsDict.ContainsKey(@"FormCardViewGetCachedControl") && iteration == 0 && guid !=
                            null && controls.ContainsKey(guid))
                            this.control = controls[guid];
                        else {
                            this.control = FormManager.Instance.GetFormByName(guid);

                        }

                    }

                    // Walks backwards because RemoveAt shifts later children; the old form is only
                    // removed from Controls here, not disposed, and stays in the cache.
                    for (int i = Controls.Count - 1; i >= 0; i--) {
                        if (Controls[i] is FormUserControl) {
                            Controls.RemoveAt(i);
                        }
                    }

                    if (this.control != null) {
                        this.control.UseCached = card.UseCachedObject;
                        this.control.Card = card;
                        this.control.ViewType = ViewType.Card;
                        // One form per key is kept: an older, different form under this key is
                        // disposed before being replaced. Built-in editors are stored under the
                        // key "", since no form key is resolved for them.
                        if (controls.TryGetValue(guid, out FormUserControl cached) && cached != this.control)
                            cached.Dispose();
                        controls[guid] = this.control;
                    }
                }

                if (this.control != null && !notShowControl) {
                    this.control.Changed += control_Changed;
                    this.control.CancelChanged += new System.EventHandler(control_CancelChanged);
                }


                // Runs even when the hosted form was kept, so a kept form also receives the
                // freshly reloaded objects.
                SetObjects();

                // Added only when it is not already a child; Fill docking plus BringToFront let it
                // take the space left above the bar docked at the bottom.
                if (this.control != null && !Controls.Contains(this.control) && !notShowControl) {
                    this.control.BeginUpdate();
                    Controls.Add(this.control);
                    this.control.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.control.BringToFront();
                    this.control.Visible = true;
                    this.control.EndUpdate();
                }

                string s = "Calculation.Controls.Resources.";
                Bitmap okImage = ImageHelper.LoadImage(this.GetType(), s + "savecard.png");
                Bitmap offImage = ImageHelper.LoadImage(this.GetType(), s + "savecard1.png");
                Bitmap cancelImage = ImageHelper.LoadImage(this.GetType(), s + "cancelcard.png");
                Bitmap applyImage = ImageHelper.LoadImage(this.GetType(), s + "applycard.png");

                // Unlocked only after the form is in place; prevGuid is updated only when the swap
                // got this far, so an attempt that failed earlier leaves the previous key.
                Win32.WinLockWindowUpdate(IntPtr.Zero);
                prevGuid = guid;
                // A freshly shown form has no unsaved edits.
                changed = false;

                okCancelBar.Visible = this.control != null && !card.UseCachedObject;
                okCancelBar.Visible = true;
                // Inside a RowDialog the bar is hidden; for any other owner it stays visible.
                if (this.GetOwnerForm() != null)
                    okCancelBar.Visible = this.GetOwnerForm().GetType() != typeof(RowDialog);
                // Apply shows only in a CardForm or, in debug mode, for documents; Cancel is
                // hidden for rows that have a ContentObjectRow.
                okCancelBar.Apply.Visible = ParentForm is CardForm ||
                                            (Database.API.Documents.IsDocument(obj0) && ApplicationOptions.DebugMode);
                okCancelBar.ShowCancel = !(obj0 is Row) ||
                                         (obj0 as Row).ContentObjectRow == null;
                // When the hosted row can be committed as a document, OK is labelled and drawn as
                // save-and-apply, matching OK_Click, which saves with commit.
                if (Database.API.Documents.CanCommit(this.control.Row, false)) {
                    okCancelBar.OK.Text = @"Сохранить\Применить";
                    okCancelBar.OK.Image = applyImage;
                    okCancelBar.Apply.Image = okImage;
                } else {
                    okCancelBar.OK.Text = "Ok";
                    okCancelBar.OK.Image = offImage;
                    okCancelBar.Apply.Image = okImage;
                }

                okCancelBar.Apply.Text = @"QQ";
                okCancelBar.Cancel.Image = cancelImage;
                // All buttons start disabled; the changed setter enables them on the first edit.
                okCancelBar.OK.Enabled = false;
                okCancelBar.Cancel.Enabled = false;
                okCancelBar.Apply.Enabled = false;
                okCancelBar.ShowApply = false;
                // Called last, so the form sees its objects, its place in Controls and the
                // finished bar.
                this.control.OnAfterShowView();
            }
            catch (Exception ex) {
                // Releases the update lock, because the normal unlock above was skipped when the
                // exception was thrown.
                Win32.WinLockWindowUpdate(IntPtr.Zero);
                if (iteration == 0)
                    ShowView(iteration + 1);
                else
                    API.PrintOutput(ex, "");
            } finally {
                // Pairs with SuspendDrawing on every path, including the early return and the
                // nested retry, which suspends and resumes on its own.
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// The hosted form can report that its edits were undone, which disables the buttons
        /// through changed.
        /// </summary>
        private void control_CancelChanged(object sender, EventArgs e)
        {
            changed = false;
        }
        /// <summary>
        /// Clearing ActiveControl takes focus from the focused editor so its leave and validation
        /// handlers run before saving. The base view decides whether saving goes ahead, and the
        /// result is its answer, not whether Save itself was cancelled.
        /// </summary>
        public override bool OnSave(CancelEventArgs e = null)
        {
            Control c = this.GetFocusedControl();
            ActiveControl = null;
            bool result = base.OnSave(e);
            if (result)
                Save(e, true);
            return result;
        }
        /// <summary>
        /// Refreshes the hosted form as well as the view itself.
        /// </summary>
        public override void Refresh()
        {
            if (control != null)
                control.Refresh();
            base.Refresh();
        }




        /// <summary>
        /// The form gets the form objects plus one trailing entry: the card's Link object, or null
        /// when there is none, so a single object gives the list [obj, link]. A non-null
        /// FormCardViewObjects in the card dictionary replaces that list completely.
        /// </summary>
        public virtual void SetObjects()
        {
            if (control != null)
            {
                DBObjectList list = new DBObjectList(ObjectsForForm.ToArray());
                if (card.CurrentObjectsDict.ContainsKey(@"Link")) {
                    list.Add((DBObject)card.CurrentObjectsDict[@"Link"]);
                }
                else
                    list.Add(null);
                if (card.CurrentObjectsDict.ContainsKey(@"FormCardViewObjects")) {
                    if (card.CurrentObjectsDict["FormCardViewObjects"] != null) {
                        list = card.CurrentObjectsDict["FormCardViewObjects"] as DBObjectList;
                    }
                }
                control.SetObjects(list);
            }
        }

        /// <summary>
        /// Reports come from the hosted form; with no form hosted the result is null.
        /// </summary>
        System.Collections.Generic.List<Database.Interfaces.ICustomCreateReport> ICustomCreateReports.GetReports()
        {
            if (control != null)
            {
                return (control as Database.Interfaces.ICustomCreateReports).GetReports();
            }
            return null;
        }

        /// <summary>
        /// Unhooks and disposes the current form, detaches the bar handlers, then disposes every
        /// cached form; the current form is normally in the cache too, so the loop disposes it a
        /// second time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (control != null) {
                    control.Changed -= control_Changed;
                    control.CancelChanged -= control_CancelChanged;
                    control.Dispose();
                }
                // okCancelBar is null for views built with init false.
                if ((okCancelBar != null))
                {
                    okCancelBar.OK.Click -= OK_Click;
                    okCancelBar.Cancel.Click -= Cancel_Click;
                    okCancelBar.Apply.Click -= Apply_Click;
                }


                foreach (FormUserControl control in controls.Values)
                {
                    control.Dispose();
                }
                controls.Clear();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Docked at the bottom; the constructor wires its buttons and ShowView decides which of
        /// them show and how they are labelled.
        /// </summary>
        private Calculation.BaseControls.OKCancelBar okCancelBar;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.okCancelBar = new Calculation.BaseControls.OKCancelBar();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // okCancelBar
            // 
            this.okCancelBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar.Location = new System.Drawing.Point(0, 263);
            this.okCancelBar.Name = "okCancelBar";
            this.okCancelBar.SetDefaultButtons = true;
            this.okCancelBar.ShowAdd = false;
            this.okCancelBar.ShowApply = false;
            this.okCancelBar.Size = new System.Drawing.Size(382, 33);
            this.okCancelBar.TabIndex = 1;
            this.okCancelBar.YPos = 3;
            // 
            // FormCardView
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.okCancelBar);
            this.Name = "FormCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(382, 296);
            this.Controls.SetChildIndex(this.okCancelBar, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
