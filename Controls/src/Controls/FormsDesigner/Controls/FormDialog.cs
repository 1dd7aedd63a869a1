/*
 * A dialog base that hosts one FormUserControl docked to fill, and passes data objects, saving,
 * refresh, the form name and the database connector to it. Script code gets managers, the current
 * user and part, queries and the log through the connector's ConnectorData. Create and ShowDialog
 * can move work onto the main form's thread. A dialog built there by Create is flagged, so
 * ShowDialog later shows it on that thread with the main form as owner. OnControlAdded sends every
 * added FormUserControl through InitChildControl, which keeps the userControl field and the hosted
 * child in step. Most virtual members are empty hooks returning null or false for subclasses to
 * override.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Calculation.Database;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Calculation.Service;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using Interfaces;
using System.Drawing;
using Calculation.Interfaces;
using Calculation.BaseControls;
using Calculation.Editors;
using Calculation.Controls.Interfaces;
using System.Drawing.Design;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [Designer(typeof(FormDialogDesigner), typeof(IRootDesigner))]
    [DesignerCategory("Form")]
    public class FormDialog : global::BaseControls.IxsafenForm, IFormControl, IFormula, IScript, INew, IDatabaseScript, IFormScript, ICommandManager
    {
        #region public event EventHandler Changed
        /// <summary>
        /// Backing delegate for Changed; OnChanged raises it with EventArgs.Empty only when there
        /// is at least one subscriber.
        /// </summary>
        EventHandler changed;
        /// <summary>
        /// Происходит при изменении состояния формы
        /// </summary>
        public event EventHandler Changed
        {
            add { changed += value; }
            remove { changed -= value; }
        }

        /// <summary>
        /// Происходит при изменении состояния формы
        /// </summary>
        public virtual void OnChanged()
        {
            if (changed != null)
                changed(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Stays null until one of the SetObjects overloads is called.
        /// </summary>
        DBObjectList objects = null;

        #region public FormDialog()
        /// <summary>
        /// Set only by Create when the dialog was built on the main form's thread through Invoke;
        /// ShowDialog reads it to decide whether to marshal as well.
        /// </summary>
        bool needInvokeDialog = false;
        public FormDialog()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Padding = new Padding(0);
            }
            Padding = new Padding(0);

            if (System.Threading.SynchronizationContext.Current == null)
            {
            }
            // Makes the dialog appear in the taskbar.
            ShowInTaskbar = true;
        }

        /// <summary>
        /// When the caller is off the main form's thread and mainThread is true, the method calls
        /// itself through Invoke. The inner call no longer needs Invoke, so it builds the instance,
        /// and the flag is then set on the result. Activator needs a public parameterless
        /// constructor. The `as` cast yields null when t does not derive from FormDialog.
        /// </summary>
        public static FormDialog Create(Type t, bool mainThread)
        {
            if (ServiceManager.Instance.MainForm.InvokeRequired & mainThread)
            {
                return (FormDialog)ServiceManager.Instance.MainForm.Invoke(new ReturnValueDelegate(() =>
                {
                    FormDialog dialog1 = FormDialog.Create(t, mainThread);
                    dialog1.needInvokeDialog = true;
                    return dialog1;
                })); 
            }
            else
            {
                return Activator.CreateInstance(t) as FormDialog;
            }
        }

        /// <summary>
        /// Three cases: off-thread for a dialog flagged by Create, the call is marshalled to the
        /// main thread and shown there with the main form as owner; off-thread otherwise, it is
        /// shown without an owner on the calling thread; on the main thread, it is shown with the
        /// main form as owner. Being `new`, this runs only through a FormDialog-typed reference.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            if (ServiceManager.Instance.MainForm.InvokeRequired && needInvokeDialog)
            {
                // Invoke returns object, so the DialogResult is boxed through ReturnValueDelegate
                // and cast back.
                var result = ServiceManager.Instance.MainForm.Invoke(new ReturnValueDelegate(() => { return ShowDialog(ServiceManager.Instance.MainForm); }));
                return (DialogResult)result;
            }
            else
            {
                if (ServiceManager.Instance.MainForm.InvokeRequired)
                {
                    return base.ShowDialog();
                }

                return ShowDialog(ServiceManager.Instance.MainForm);
                
            }
        }

        public virtual void OnObjectPropertyChanged(DBObject obj, string propertyName)
        {
        }
        #region protected override void OnSizeChanged(EventArgs e)
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
        #endregion
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Runs after base.OnShown has raised Shown, so Shown handlers run before the Init
            // hook.
            Init();
        }


        public virtual void Init()
        {
        }

        private void CreateChildControl()
        {
            userControl = new FormUserControl();
            Controls.Add(userControl);
            userControl.Dock = DockStyle.Fill;
        }
        #endregion

        /// <summary>
        /// The setter only stores the reference and passes the form name to it. Adding the control
        /// to the form and docking it is left to InitChildControl.
        /// </summary>
        public FormUserControl UserControl
        {
            get { return userControl; }
            set
            {
                userControl = value;
                if (userControl != null)
                {
                    userControl.DataFormName = DataFormName;
                }
            }
        }

        #region protected override void OnHandleCreated(EventArgs e)
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }
        #endregion

        #region protected override void OnLoad(EventArgs e)
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Skipped in the designer so that the design surface keeps its free size.
            if (!this.DesignMode)
                SetMaxSize(Size);
        }
        #endregion

        #region protected override bool ProcessDialogKey(Keys keyData)
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the dialog with a Cancel result. This is reached only when
            // ProcessCmdKey did not already handle Escape through a CancelButton.
            if (keyData == (Keys.Escape))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }
        #endregion

        #region protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        /// <summary>
        /// WinForms calls ProcessCmdKey before ProcessDialogKey. Enter clicks the AcceptButton and
        /// Escape clicks the CancelButton when they are set, and those keys stop there. keyData
        /// must match exactly, so Shift+Enter or Ctrl+Escape fall through to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            if (keyData == (Keys.Return))
            {
                if (this.AcceptButton != null)
                {
                    AcceptButton.PerformClick();
                    return true;
                }
            }
            if (keyData == (Keys.Escape))
            {
                if (this.CancelButton != null)
                {
                    CancelButton.PerformClick();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        [DebuggerStepThrough()]
        protected void Break()
        {
            // Breaks only when the debug-mode view option is on and a debugger is attached. It
            // also requires that the dialog has no form name, or that an editor is found for that
            // name. DebuggerStepThrough keeps the debugger from stepping into this helper.
            if (Options.Instance.ViewOptions.DebugMode && Debugger.IsAttached)
            {
                if(string.IsNullOrEmpty(DataFormName) || FormEditor.FindEditor(DataFormName) != null)
                    Debugger.Break();
            }
        }

        #region public Dictionary<string,object> Variables
        /// <summary>
        /// Per-instance store for script variables; the property exposes the same dictionary, so
        /// callers change it in place.
        /// </summary>
        Dictionary<string, object> variables = new Dictionary<string, object>();
        public Dictionary<string, object> Variables
        {
            get { return variables; }
        }
        #endregion

        #region public virtual void Execute(params object[] values)
        public virtual void Execute(params object[] values)
        {

        }
        #endregion

        public virtual string GetBarCode(object row)
        {
            return null;
        }

        public virtual dynamic CheckBarCode(string barcode)
        {
            return null;
        }

        #region protected override void OnPaint(PaintEventArgs e)
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
        #endregion

        #region public virtual void SetObjects(DBObjectList objs)
        /// <summary>
        /// Stores the list, passes it to the hosted control, then calls the control-and-list
        /// overload, which does nothing here. UserControl must already be set.
        /// </summary>
        public virtual void SetObjects(DBObjectList objs)
        {
            objects = objs;
            UserControl.SetObjects(objs);
            SetObjects(this, objects);
        }
        #endregion

        #region public void SetObjects(DBObject obj)
        public void SetObjects(DBObject obj)
        {
            // Wraps the single object in a new one-element list and goes through the virtual
            // overload, so a subclass override also handles this case.
            objects = new DBObjectList();
            objects.Add(obj);
            SetObjects(objects);
        }
        #endregion

        #region public void SetObjects(Control control, DBObjectList objs)
        public void SetObjects(Control control, DBObjectList objs)
        {

        }
        #endregion

        #region public virtual void Save()
        public virtual void Save()
        {
            // Saving is left entirely to the hosted control.
            UserControl.Save();
        }
        #endregion

        #region private void control_Changed(object sender, EventArgs e)
        private void control_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }
        #endregion

        #region protected override void OnLayout(LayoutEventArgs e)
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
        }
        #endregion

        #region public override void Refresh()
        public override void Refresh()
        {
            // Refreshes the hosted control before the form itself.
            UserControl.Refresh();
            base.Refresh();
        }
        #endregion

        #region private delegate object ReturnValueDelegate()
        /// <summary>
        /// Control.Invoke takes an untyped Delegate, so this concrete parameterless delegate
        /// returning object lets the lambdas above return their results.
        /// </summary>
        private delegate object ReturnValueDelegate();
        #endregion



        #region public Row Row
        /// <summary>
        /// Строка в базе данных
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Calculation.Database.Row Row
        {
            // Reads the row from the hosted control, so it needs UserControl to be set.
            get { return UserControl.Row; }
        }
        #endregion


        #region public DBObjectList Objects
        public DBObjectList Objects
        {
            get { return objects; }
        }
        #endregion

        #region public virtual object GetValue(Property prop)
        public virtual object GetValue(Property prop)
        {
            return null;
        }
        #endregion
        FormUserControl userControl = null;
        /// <summary>
        /// Re-entry guard: Controls.Add inside InitChildControl raises OnControlAdded, which would
        /// call InitChildControl again; with the flag set, that nested call returns at once.
        /// </summary>
        bool lockInitChild = false;
        internal void InitChildControl(FormUserControl panel)
        {
            if (lockInitChild)
                return;
            lockInitChild = true;
            try
            {
                // Removes the previous child so that only one FormUserControl stays hosted; the
                // removed control is not disposed here.
                if (this.userControl != null)
                {
                    this.Controls.Remove(userControl);
                    
                }
                this.userControl = panel;
                this.Controls.Add(userControl);
                userControl.Dock = DockStyle.Fill;
            }
            finally
            {
                lockInitChild = false;
            }
        }

        #region public string DataFormName
        /// <summary>
        /// Starts empty, so Break treats an unnamed dialog as always eligible to break.
        /// </summary>
        string dataFormName = "";
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DataFormName
        {
            get { return dataFormName; }
            set
            {
                // The name is also copied to the hosted control when one exists; UserControl's
                // setter copies it the other way, so both stay in step whichever is set first.
                dataFormName = value;
                if (userControl != null)
                    userControl.DataFormName = value;
            }
        }
        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static FormDialog ActiveDialog
        {
            get
            {
                // Returns the active form only when it is a FormDialog other than the main form.
                // With no active form, both tests fail and the result is null.
                if (Form.ActiveForm != ServiceManager.Instance.MainForm)
                {
                    if (Form.ActiveForm is FormDialog)
                    {
                        return Form.ActiveForm as FormDialog;
                    }
                }
                return null;
            }
        }


        #region protected override void OnControlAdded(ControlEventArgs e)
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Any FormUserControl added from outside, such as by designer-generated code, becomes
            // the tracked child and is docked to fill.
            if (e.Control is FormUserControl)
            {
                InitChildControl(e.Control as FormUserControl);
            }
            
            base.OnControlAdded(e);
        }
        #endregion


        #region public bool Execute(ICommand sender)
        /// <summary>
        /// Переопределяет событие при выполнении команды sender. 
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public virtual bool Execute(ICommand sender)
        {
            return false;
        }
        #endregion

        #region public virtual bool Status(ICommand sender)
        /// <summary>
        /// Default hooks: this dialog reports no command as enabled or as shown in a context menu
        /// until a subclass overrides them.
        /// </summary>
        public virtual bool Status(ICommand sender)
        {
            return false;
        }
        #endregion

        #region public virtual bool CanShowInContextMenu(ICommand sender)
        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }
        #endregion



        #region Implement INew

        /// <summary>
        /// Reached only through the INew interface. FormDialogDesigner reads it during Initialize
        /// to decide whether to create a child control.
        /// </summary>
        bool isNew = false;
        bool INew.IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

        #endregion

        #region public FormManager Forms
        /// <summary>
        /// Менеджер для работы с формами
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormManager Forms
        {
            // The `as` casts make Forms and Dialogs null when the connector's managers are not
            // these concrete types; every manager property needs Connector to be set.
            get { return Connector.ConnectorData.FormManager as FormManager; }
        }
        #endregion

        #region public DialogManager Dialogs
        /// <summary>
        /// Менеджер для работы с диалогами
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DialogManager Dialogs
        {
            get { return Connector.ConnectorData.DialogManager as DialogManager; }
        }
        #endregion

        #region public IReportManager Reports
        /// <summary>
        /// Менеджер для работы с отчетами
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IReportManager Reports
        {
            get { return Connector.ConnectorData.ReportManager; }
        }
        #endregion

        #region public IDatabaseConnector Connector
        IDatabaseConnector connector = null;
        /// <summary>
        /// Менеджер для работы с коннектором
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDatabaseConnector Connector
        {
            get { return connector; }
            set
            {
                connector = value;
                // Passing the connector on needs UserControl to be set first, so the child must be
                // initialised before the connector is assigned.
                UserControl.Connector = connector;
            }
        }
        #endregion

        #region public ScriptManager Scripts
        /// <summary>
        /// Менеджер для работы со скриптом
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScriptManager Scripts
        {
            get { return Connector.ConnectorData.ScriptManager; }
        }
        #endregion

        #region public User CurrentUser
        /// <summary>
        /// Текущий пользователь
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public User CurrentUser
        {
            get { return Connector.ConnectorData.CurrentUser; }
        }
        #endregion

        #region public Part CurrentPart
        /// <summary>
        /// Текущая дата базы
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Part CurrentPart
        {
            get { return Connector.ConnectorData.CurrentPart; }
        }
        #endregion

        #region public QueryBuilder Query
        /// <summary>
        /// Объект для создания загрузчиков
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QueryBuilder Query
        {
            get { return connector.ConnectorData.QueryBuilder; }
        }
        #endregion

        #region public LogManager Log
        /// <summary>
        /// Менеджер для работы с логом
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LogManager Log
        {
            get { return connector.ConnectorData.Log; }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the component container; base.Dispose runs in both
            // cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(611, 394);
            this.Margin = new System.Windows.Forms.Padding(10);
            this.Name = "FormDialog";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

    }
}
