/*
 * Edits a link to another record inside a grid cell, through a DevExpress ButtonEdit whose text
 * comes from the descriptor's TypeConverter. The host calls SetEditValue, which takes "Descriptor"
 * and "Object" from the dictionary and hands them to SetObject. SetObject stores Val and a
 * descriptor context, and then UpdateControls redraws. The create, pick and clear paths set Val
 * and raise EditValueChanged through OnChanged straight away, while typed text is committed on
 * Validated and raises only when needChanged was set. A nesting counter marks updates made by
 * code, so textBox_EditValueChanged does not count them as user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Calculation.Database;
using Service;

namespace Calculation.Controls.DataGrid.Editor
{
    /// <summary>
    /// Grid cell editor for a link to another record. The ButtonEdit buttons are, by index, 0 open
    /// the card, 1 create or pick a record, and 2 clear the link.
    /// </summary>
    public class LinkGridEditorControl : UserControl, IEditValue, IRepositoryItemCreateFormula
    {
        System.Drawing.Image buttonIm = null;
        protected PropPropertyDescriptor pd;
        /// <summary>
        /// The row object that owns the property. Validation and user-edit tracking are skipped
        /// while it is null.
        /// </summary>
        internal object obj;
        /// <summary>
        /// The current link value, returned by EditValue and GetEditValue and cast to ObjectBase
        /// for the card button.
        /// </summary>
        public object Val;
        string propName;

        /// <summary>
        /// Rebuilt only when SetObject gets a non-null obj and pd, and passed to every converter
        /// call after that.
        /// </summary>
        GridEditorDescriptorContext context;
        /// <summary>
        /// Nesting depth of LockChanged calls. Any value above zero means the change comes from
        /// code.
        /// </summary>
        int lockedChange = 0;

        /// <summary>
        /// Timer_Tick clears this flag and stops the timer after the 200 ms interval set in
        /// InitializeComponent.
        /// </summary>
        internal bool LockButton;
        /// <summary>
        /// Called by the create button only when the property template has no CreateFormula script.
        /// </summary>
        private RepositoryItemCreateFormula createFormulaMethod;
        private RepositoryItemCreateFormula cancreateFormulaMethod;
        internal Timer Timer;
        private DevExpress.XtraEditors.ButtonEdit textBox;
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        /// <summary>
        /// Set by user typing and by the button paths. textBox_Validated raises OnChanged only
        /// while it is true, then resets it.
        /// </summary>
        bool needChanged = false;
        private System.ComponentModel.IContainer components = null;

        public LinkGridEditorControl()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                // Shows the text box only when the service manager has a main form. Otherwise its
                // visibility stays as InitializeComponent left it.
                if (!DesignMode && ServiceManager.Instance != null && ServiceManager.Instance.MainForm != null)
                {
                    this.textBox.Visible = true;
                }

            }
            buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
            // bRemove reads Buttons[2], so this must run after InitializeComponent adds the three
            // buttons.
            bRemove.Image = global::Service.IxsafenIcons.Remove16 ;
        }
        /// <summary>
        /// The index order must match the AddRange in InitializeComponent and the checks in
        /// textBox_ButtonClick.
        /// </summary>
        DevExpress.XtraEditors.Controls.EditorButton bRemove
        {     
            get { return this.textBox.Properties.Buttons[2]; }
        }

        DevExpress.XtraEditors.Controls.EditorButton bAction
        {
            get { return this.textBox.Properties.Buttons[0]; }
        }

        DevExpress.XtraEditors.Controls.EditorButton bAdd
        {
            get { return this.textBox.Properties.Buttons[1]; }
    }
        /// <summary>
        /// Val and context are set only when both obj and pd are non-null. If pd is a plain
        /// PropertyDescriptor, the cast leaves this.pd null while Val and context are still set, so
        /// UpdateControls takes its disabled branch and empties the text.
        /// </summary>
        internal void SetObject(object obj, PropertyDescriptor pd, object value)
        {
            try
            {

                this.obj = obj;
                this.pd = pd as PropPropertyDescriptor;
                if (obj != null)
                {

                    if (pd != null)
                    {
                        // The grid may pass the value wrapped in a CellTagObject, so the inner
                        // value is used.
                        if (value is CellTagObject)
                        {
                            value = (value as CellTagObject).Value;
                        }
                        Val = value;

                        context = new GridEditorDescriptorContext(obj, pd);
                    }
                    else
                    {

                    }

                    // Does nothing while the control is hidden, and OnVisibleChanged redraws
                    // later.
                    UpdateControls();
                }
                else
                {
                    // Both are cleared so that UpdateControls disables the box and blanks its
                    // text.
                    this.obj = null;
                    this.pd = null;
                    UpdateControls();

                }


                // Clears the text selection so a loaded value is not shown fully selected.
                if (this.textBox.Visible && this.textBox.Text.Length > 0)
                {
                    this.textBox.SelectionStart = 0;
                    this.textBox.SelectionLength = 0;
                }
                
            }
            finally
            {
            }

        }
        


        /// <summary>
        /// Redraws the editor's own fields from Val before the base repaint.
        /// </summary>
        public override void Refresh()
        {
            UpdateControls();
           
            base.Refresh();
        }

        /// <summary>
        /// The setter only stores the descriptor. It does not rebuild context or redraw, so
        /// UpdateControls or SetObject must follow.
        /// </summary>
        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                return pd;
            }
            set
            {
                pd = value;
            }
        }

        public object Object
        {
            get
            {
                return obj;
            }
            set
            {
                obj = value;
            }
        }

        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
            }
        }

        
        /// <summary>
        /// Pushes Val and the descriptor's state into the text box, and does nothing while hidden.
        /// </summary>
        public void UpdateControls()
        {

            if (!this.Visible) return;

            // Held while Text is written, so textBox_EditValueChanged sees IsLockedChanged and
            // leaves needChanged false.
            LockChanged();
            try
            {
                if (pd != null)
                {
                    // A converter with standard values hides the text box. The text box is used
                    // only for links with no fixed list.
                    string vs = pd.Converter.ConvertToString(context, Val);
                    // Both calls use the context from the last SetObject that had a row object and
                    // a descriptor.
                    TypeConverter.StandardValuesCollection vc = pd.Converter.GetStandardValues(context);
                    if (vc == null || vc.Count == 0)
                    {
                        this.textBox.Visible = true;
                        this.textBox.Text = vs;
                    }

                    else
                    {
                        this.textBox.Visible = false;
                    }

                    // The descriptor's read-only flag is reapplied on every refresh, before the
                    // converter check below can only tighten it.
                    this.textBox.Properties.ReadOnly = this.pd.IsReadOnly;
                    // Typing is allowed only when the descriptor is writable and the converter can
                    // parse a string. Otherwise the buttons are the only way to edit.
                    this.textBox.Properties.ReadOnly = this.textBox.Properties.ReadOnly || !this.pd.Converter.CanConvertFrom(context, typeof(string));

                    this.textBox.Enabled = true;

                    SetImage();
                }
                else
                {
                    this.textBox.Enabled = false;
                    this.textBox.Text = "";
                }

            }
            finally
            {
                UnLockChanged();
            }
        }

        void SetImage()
        {

        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // UpdateControls skips hidden controls, so values set while hidden appear only through
            // this call.
            if (this.Visible) UpdateControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Focus goes to the inner box so that typing in the cell reaches it.
            textBox.Focus();

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

        }

        public void OnChanged()
        {
            // With no subscribers, edits still change Val but nobody is notified.
            if (EditValueChanged == null) return;
            EditValueChanged(this, EventArgs.Empty);
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

        }
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is forwarded only when the box is visible, because a hidden box cannot take
            // it.
            if (textBox.Visible) textBox.Focus();
            base.OnGotFocus(e);
        }
        private void bAction_Enter(object sender, EventArgs e)
        {

        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Timer.Stop();
            LockButton = false;
        }

        private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void textBox_EditValueChanged(object sender, EventArgs e)
        {

            // Only user typing counts. Writes made inside UpdateControls happen under the lock and
            // are ignored.
            if (!IsLockedChanged && obj != null)
                needChanged = true;

        }


        /// <summary>
        /// Each call must be paired with UnLockChanged, ideally in a finally block. Nested pairs
        /// keep the lock on until the outermost one ends.
        /// </summary>
        public void LockChanged()
        {
            lockedChange++;
        }
        public void UnLockChanged()
        {
            // Extra unlock calls are ignored, so the counter never goes negative.
            if (lockedChange > 0)
                lockedChange--;
        }

        public bool IsLockedChanged
        {
            get
            {
                return lockedChange > 0;
            }
        }

        /// <summary>
        /// The setter only stores the value. It neither redraws nor raises EditValueChanged.
        /// </summary>
        public object EditValue
        {
            get
            {
                return Val;
            }
            set
            {
                Val = value;
            }

        }

        /// <summary>
        /// Replaced wholesale by SetEditValue. UseCachedObject reads its "UseCachedObject" entry.
        /// </summary>
        public Dictionary<string, object> Dictionary
        {
            get
            {
                return dictionary;
            }
            set
            {
                dictionary = value;
            }

        }

        public event EventHandler EditValueChanged;



        /// <summary>
        /// The dictionary must not be null. A missing "Descriptor" or "Object" key clears that
        /// field, and SetObject then decides Val, unwrapping a CellTagObject.
        /// </summary>
        public void SetEditValue(object val, Dictionary<string, object> dictionary)
        {
            this.EditValue = val;
            this.Dictionary = dictionary;

            if (dictionary.ContainsKey("Descriptor"))
            {
                // A value that is not a PropPropertyDescriptor becomes null through the as cast.
                pd = dictionary["Descriptor"] as PropPropertyDescriptor;
            }
            else
                pd = null;

            if (dictionary.ContainsKey("Object"))
                obj = dictionary["Object"];
            else
            {
                obj = null;
            }

            SetObject(obj, pd, val);

        }

        public object GetEditValue()
        {
            return EditValue;
        }

        /// <summary>
        /// Typed text is committed on validation. Unparseable text is swallowed and Val is kept. A
        /// null result or an unchanged value is ignored. OnChanged is raised only when
        /// EditValueChanged saw a user edit, which set needChanged.
        /// </summary>
        private void textBox_Validated(object sender, EventArgs e)
        {
            // Commits only edits made while unlocked with a row object present.
            if (!IsLockedChanged && obj != null)
            {
                if (pd.Converter.CanConvertFrom(context, typeof(string)))
                {
                    try
                    {
                        // A parse exception is swallowed by the catch below, so Val and
                        // needChanged stay as they were.
                        object newVal = pd.Converter.ConvertFromString(context, textBox.Text);

                        if (newVal != null && !object.Equals(Val, newVal))
                        {
                            Val = newVal;

                            if (needChanged)
                            {
                                OnChanged();

                                // Reset so that a later validation with no new typing does not
                                // raise again.
                                needChanged = false;

                            }
                        }
                    }
                    catch
                    {
                    }

                }

            }
        }

        private void textBox_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Here the link target is Val itself, not the descriptor value as in the time editor.
        /// </summary>
        [Browsable(false)]
        ObjectBase ObjectBase
        {
            get
            {
                return Val as ObjectBase;
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException when the entry is missing and InvalidCastException when it
        /// is not a bool.
        /// </summary>
        public bool UseCachedObject
        {
            get
            {
                return (bool)this.Dictionary["UseCachedObject"];
            }
        }
        /// <summary>
        /// Buttons are matched by reference to indexes 0, 1 and 2, the same order that bAction,
        /// bAdd and bRemove use.
        /// </summary>
        private void textBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button == textBox.Properties.Buttons[0])

            {
                // When Val is null or not an ObjectBase, no card opens, but the controls are still
                // refreshed below.
                ObjectBase obb = this.ObjectBase;
                if (obb != null)
                {
                    // The cached object is used only when the template auto-saves or the object is
                    // itself cached.
                    bool useCached = UseCachedObject;

                    // For example, UseCachedObject true with AutoSave false and Cached false gives
                    // useCached false. With AutoSave true it stays true.
                    if (!(PropertyDescriptor.PropertyTemplate.AutoSave || obb.Cached)) useCached = false;

                    Dialogs.CardForm cf = new Dialogs.CardForm();
                    cf.UseCachedObject = useCached;
                    cf.CurrentObject = obb;
                    cf.ShowDialog();
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // disposed here.
                    cf.Dispose();


                }
                // Refreshes after the card closes, because the card may have changed the linked
                // record's text.
                UpdateControls();
            }

            else if (e.Button == textBox.Properties.Buttons[1])
            {

                // The template's script formula takes priority over the CreateFormulaMethod
                // delegate. needChanged is set before OnChanged so that a later Validated does not
                // re-raise.
                if (PropertyDescriptor.PropertyTemplate.CreateFormula != null)
                {
                    // Wraps the template and the descriptor's element with the element's current
                    // value, so the script sees what the cell holds now.
                    Property p = new Property(this.PropertyDescriptor.PropertyTemplate, PropertyDescriptor.Elem as DBObject);
                    p.Value =  PropertyDescriptor.GetValue(PropertyDescriptor.Elem);


                    // A script result that is not a Row becomes null here, which clears the link.
                    Row row = PropertyDescriptor.PropertyTemplate.ExecuteScriptMethod(PropertyDescriptor.PropertyTemplate.CreateFormula, new object [] { p }) as Row;
                    needChanged = true;
                    Val = row;
                    UpdateControls();
                    OnChanged();
                }
                else
                {
                    // Stays null when no delegate is set, which the fallback check below treats as
                    // unhandled.
                    CreateFormulaEventArgs createFormulaEventArgs = null;
                    if (this.CreateFormulaMethod != null)
                    {
                        Property p = new Property(this.PropertyDescriptor.PropertyTemplate, PropertyDescriptor.Elem as DBObject);
                        p.Value = PropertyDescriptor.GetValue(PropertyDescriptor.Elem);

                        createFormulaEventArgs = new CreateFormulaEventArgs(p);
                        CreateFormulaMethod(createFormulaEventArgs);
                        // Only a handled result replaces Val. Otherwise the pick dialog opens
                        // below.
                        if (createFormulaEventArgs.Handled)
                        {
                            needChanged = true;
                            Val = createFormulaEventArgs.Value;
                            UpdateControls();
                            OnChanged();
                        }

                    }

                    // Falls back to the pick dialog when no delegate is set or the delegate left
                    // Handled false.
                    if (createFormulaEventArgs == null || !createFormulaEventArgs.Handled)
                        SelectObject();
                }
            }
            else if (e.Button == textBox.Properties.Buttons[2])
            {
                RemoveObject();  
            }
        }

        /// <summary>
        /// Raises OnChanged even when Val was already null.
        /// </summary>
        void RemoveObject()
        {
            needChanged = true;
            Val = null;
            UpdateControls();
            OnChanged();
        }
        /// <summary>
        /// Does nothing when the template has no chapters. An OK with no selected rows sets the
        /// link to null.
        /// </summary>
        void SelectObject()
        {
            // The template's chapter list feeds the pick dialog.
            BaseChapterList cap = PropertyDescriptor.PropertyTemplate.PropertyChapters;
            if (cap != null && cap.Count > 0)
            {
                Dialogs.LinkDialog dialog = new Dialogs.LinkDialog(cap, global::Service.IxsafenDateTime.MaxTime);
                // Single selection, so only SelectedRows[0] is read.
                dialog.MultiSelect = false;
                // Shown modal, owned by the currently active form.
                DialogResult res = dialog.ShowDialog(Form.ActiveForm);
                if (res == DialogResult.OK)
                {
                    ObjectBase value = null;
                    if (res == DialogResult.OK && dialog.SelectedRows.Count > 0)
                    {
                        value = dialog.SelectedRows[0] as ObjectBase;
                    }
                    // These args are new and never passed to a handler, so Cancel keeps its
                    // initial value.
                    ObjectEventArgs args = new ObjectEventArgs(value);
                    if (!args.Cancel)
                    {
                        needChanged = true;
                        Val = value;
                        UpdateControls();
                        OnChanged();
                    }

                }
                // Disposed whether or not the dialog returned OK.
                dialog.Dispose();

            }
        }

        /// <summary>
        /// Double-click opens the picker only on an empty link, so an existing value cannot be
        /// replaced by accident.
        /// </summary>
        private void textBox_DoubleClick(object sender, EventArgs e)
        {
            if (Val == null)
                SelectObject();
        }

        private void LinkGridEditorControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void LinkGridEditorControl_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Set by the host. A null delegate sends the create button straight to SelectObject.
        /// </summary>
        public RepositoryItemCreateFormula CreateFormulaMethod
        {
            get
            {
                return createFormulaMethod;
            }
            set
            {
                createFormulaMethod = value;
            }
        }

        public RepositoryItemCreateFormula CanCreateFormulaMethod
        {
            get
            {
                return cancreateFormulaMethod;
            }
            set
            {
                cancreateFormulaMethod = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The first two buttons take their glyphs from the resources, and the third is a plain
        /// glyph button whose image the constructor sets to Remove16 afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkGridEditorControl));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.Timer = new System.Windows.Forms.Timer();
            this.textBox = new DevExpress.XtraEditors.ButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Timer
            // 
            this.Timer.Interval = 200;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Margin = new System.Windows.Forms.Padding(0);
            this.textBox.Name = "textBox";
            this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("textBox.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("textBox.Properties.Buttons1"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph)});
            this.textBox.Size = new System.Drawing.Size(316, 20);
            this.textBox.TabIndex = 0;
            this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
            this.textBox.EditValueChanged += new System.EventHandler(this.textBox_EditValueChanged);
            this.textBox.DoubleClick += new System.EventHandler(this.textBox_DoubleClick);
            this.textBox.Leave += new System.EventHandler(this.textBox_Leave);
            this.textBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBox_MouseDoubleClick);
            this.textBox.Validated += new System.EventHandler(this.textBox_Validated);
            // 
            // LinkGridEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Name = "LinkGridEditorControl";
            this.Size = new System.Drawing.Size(316, 20);
            this.DoubleClick += new System.EventHandler(this.LinkGridEditorControl_DoubleClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.LinkGridEditorControl_MouseDoubleClick);
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
