/*
 * Binds one named property of one object from a DBObjectList to a caption label, a small value
 * preview and either a button text editor or a combo box, of which only one is shown. SetObjects
 * takes the object at Index, finds a browsable PropertyDescriptor matching PropName and builds a
 * descriptor context. UpdateControls then reads the value through the property's TypeConverter and
 * shows the combo when the converter offers standard values. It sets the edit button from the
 * UITypeEditor edit style and lays the parts out with GetEditorBounds. Edits go back through the
 * converter or the UITypeEditor, while a lock counter held around UpdateControls keeps its own
 * writes to the editors from being taken as user edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Database;
using System.Drawing;
using System.ComponentModel;
using DevExpress.XtraEditors;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using System.Reflection;
using System.Drawing.Design;
using Calculation.Interfaces;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using Calculation.BaseControls;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmapAttribute(typeof(FormMultiTextBox), "ToolBox.ControlEditBox.png")]
    public class FormMultiTextBox : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        Image buttonIm = null;

        /// <summary>
        /// Drop-down form that CloseDropDown closes and PositionDropDownHolder places;
        /// CloseDropDown does nothing while it is null.
        /// </summary>
        DropDownForm f;
        /// <summary>
        /// True only while the constructor runs; UpdateControls stops right after setting label
        /// visibility while it is set, so no layout runs against half-built child controls.
        /// </summary>
        bool inInit = false;
        
        private Calculation.BaseControls.IxsafenLabel labelCaption;
        private PictureBox pictureBox;
        internal System.Windows.Forms.Timer Timer;
        bool loaded;
        /// <summary>
        /// Set by SetObjects even when the list is null or too short; outside the designer
        /// UpdateControls does nothing until this is true.
        /// </summary>
        bool objectSetted = false;
        private ToolTip toolTip1;
        /// <summary>
        /// Kept in step with Visible by UpdateControls: false when a browsable property is found,
        /// true when it is hidden at run time for lack of one.
        /// </summary>
        bool hidded = false;

        private ComboBoxEdit comboBox;
        private ButtonEdit textBox;

        #region IXtraResizableControl Members

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Width may grow to 1000 but height is pinned to whichever editor is visible, so a layout
        /// container can only stretch this control sideways.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get 
            {
                int d = textBox.Height;
                if (!textBox.Visible) d = comboBox.Height;
                return new Size(1000, d);
            }
        }

        /// <summary>
        /// Same fixed height as MaxSize, with a floor of 50 pixels on width.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get 
            {
                int d = textBox.Height;
                if (!textBox.Visible) d = comboBox.Height;
                return new Size(50, d);
            }
        }

        #endregion

        /// <summary>
        /// Descriptor chosen by SetObjects; null when there is no object at Index or no browsable
        /// property named PropName, and UpdateControls then disables the editors.
        /// </summary>
        PropertyDescriptor pd;
        [Browsable(false)]
        public PropertyDescriptor PropertyDescriptor
        {
            get { return pd; }
        }

        /// <summary>
        /// inInit makes UpdateControls skip layout while InitializeComponent builds the children,
        /// and the finally clears it even if building throws. The service provider made here is
        /// what bAction_Click passes to UITypeEditor.EditValue; in the designer it stays null.
        /// </summary>
        public FormMultiTextBox()
        {
            inInit = true;
            try
            {
                InitializeComponent();
                if (!DesignMode)
                {
                    if (!DesignMode && ServiceManager.Instance != null && ServiceManager.Instance.MainForm != null)
                    {
                        textBox.Visible = true;
                        comboBox.Visible = false;
                        textBox.Bounds = GetEditorBounds();
                    }
                    service = new FormServiceProvider();
                }
            }
            finally
            {
                inInit = false;
            }
            buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
        }

        /// <summary>
        /// In the designer the label's visibility depends on whether the parent is a
        /// FormLayoutControl, so a new parent forces a refresh.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.DesignMode)
            {
                UpdateControls();
            }
        }

        /// <summary>
        /// PropName always reports true here; every other name goes to the base rule.
        /// </summary>
        public override bool FilterProp(string name)
        {
            bool res = (name == "PropName");
            if (res == true) return true;
            return base.FilterProp(name);
        }

        public void CloseDropDown()
        {
            if (f != null) f.Close();
        }

        /// <summary>
        /// One command is shared by two glyph buttons, one per editor, so it stays reachable
        /// whichever editor is visible. The ButtonClick handlers run it through its Manager and
        /// UpdateStatus copies its Visible and Enabled onto both buttons. The new buttons go after
        /// the built-in ones, so the indexes read by bAction and bComboAction do not move.
        /// </summary>
        public Command AddCommand(string name, string text, Image image)
        {
            Command com = new ControlCommand(name); ;

            EditorButton eb = new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph);
            eb.Caption = text;
            eb.ToolTip = text;
            eb.Tag = com;
            eb.Image = image;
            textBox.Properties.Buttons.Add(eb);

            eb = new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph);
            eb.Caption = text;
            eb.ToolTip = text;
            eb.Tag = com;
            eb.Image = image;
            comboBox.Properties.Buttons.Add(eb);
            return com;
        }

        public void DropDownControl(Control control)
        {
        }

        /// <summary>
        /// Puts the drop-down form's top-left corner at the text box's bottom-right corner in
        /// screen coordinates and keeps it inside the screen's working area. If it would run past
        /// the bottom it moves up by its own height plus the editor height, so its bottom meets the
        /// editor's top. Example: editor bottom at Y 1000, form height 200, editor height 20, area
        /// bottom 1040; 1200 exceeds 1040, so Y becomes 780.
        /// </summary>
        private void PositionDropDownHolder()
        {
            Screen screen = Screen.FromControl(this);
            Point pt = this.PointToScreen(new Point(textBox.Right, textBox.Bottom));
            Rectangle rect = screen.WorkingArea;
            // Only one horizontal correction applies: a left overflow snaps to the area's left
            // edge, otherwise a right overflow shifts the form left until its right edge meets the
            // area's right edge.
            if (pt.X < rect.X)
            {
                pt.X = rect.X;
            }
            else if (pt.X + f.Width > rect.Right)
            {
                pt.X = (rect.Right - f.Width);
            }
            if (pt.Y + f.Height > rect.Bottom)
            {
                pt.Offset(0, 0 - (f.Height + textBox.Height));
            }
            f.Location = pt;
            f.DesktopLocation = pt;
        }

        private void f_Deactivate(object sender, EventArgs e)
        {
        }

        private void f_Shown(object sender, EventArgs e)
        {
        }

        private void f_Leave(object sender, EventArgs e)
        {
        }

        private void f_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void f_LostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Passed as the IServiceProvider to UITypeEditor.EditValue in bAction_Click.
        /// </summary>
        FormServiceProvider service;

        /// <summary>
        /// Object at Index in objects; every converter call and SetValue in this class reads or
        /// writes this one object.
        /// </summary>
        DBObject obj;
        DBObjectList objects;
        string propName;

        #region IDataFormElement Members

        /// <summary>
        /// Matches on exact name and takes the first browsable match, so a non-browsable property
        /// of the same name is passed over. Example: with 3 objects and Index 2 the third object is
        /// bound, while with Index 3 obj and pd are cleared and UpdateControls hides the control at
        /// run time. The finally clears needChanged even if UpdateControls throws, so loading never
        /// leaves an edit pending.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj);
                    pd = null;
                    foreach (PropertyDescriptor prop in props)
                    {
                        if (prop.Name == PropName)
                        {
                            if (prop.IsBrowsable)
                            {
                                pd = prop;
                                break;
                            }
                        }
                    }
                    if (pd != null)
                    {
                        // This context goes to every converter and editor call, so converters see
                        // the owning object and descriptor.
                        context = new FormTypeDescriptorContext(obj, pd);
                    }
                    else
                    {
                        context = null;
                    }
                    UpdateControls();
                }
                else
                {
                    objects = null;
                    obj = null;
                    pd = null;
                    UpdateControls();
                }
            }
            finally
            {
                needChanged = false;
            }
        }

        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        #endregion

        /// <summary>
        /// Re-reads the bound value before the repaint, so Refresh also shows changes made to the
        /// object by other code.
        /// </summary>
        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }

        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }

        /// <summary>
        /// Re-reads the bound property and reshapes the control: caption, tooltip, edit-button kind
        /// and visibility, text box or combo, read-only state, preview image, layout and command
        /// button state. Called from a non-UI thread it returns at once without marshaling. Outside
        /// the designer it needs SetObjects to have run and PropName to be set.
        /// </summary>
        public void UpdateControls()
        {
            if (InvokeRequired)
            {
                return;
            }
            if (!objectSetted && !DesignMode) return;
            if (PropName == null && !DesignMode) return;


            // Runs before the inInit check, so the label's visibility is right even during
            // construction.
            labelCaption.Visible = !(Parent is FormLayoutControl);

            if (inInit) return;
            // Holding the lock makes the EditValueChanged handlers ignore the Text assignments
            // below, so loading a value neither writes it back nor marks a pending change.
            LockChanged();
            try
            {
                textBox.Font = this.Font;
                comboBox.Font = this.Font;

                if (pd != null && pd.IsBrowsable)
                {
                    Hidded = false;
                    Visible = true;
                    toolTip1.SetToolTip(labelCaption, pd.Description);
                    // The edit style decides the action button: None hides it, any other style
                    // shows it, and DropDown also swaps the button kind on both editors. A
                    // property with no UITypeEditor gets no action button.
                    UITypeEditor ec = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
                    if (ec != null)
                    {
                        pictureBox.Visible = false;
                        UITypeEditorEditStyle st = ec.GetEditStyle(context);
                        if (st == UITypeEditorEditStyle.None)
                        {
                            bAction.Visible = false;
                            bComboAction.Visible = false;
                        }
                        else
                        {
                            bAction.Visible = true;
                            bComboAction.Visible = true;

                            if (st == UITypeEditorEditStyle.DropDown)
                            {
                                bAction.Kind = (DevExpress.XtraEditors.Controls.ButtonPredefines)8;
                                bComboAction.Kind = (DevExpress.XtraEditors.Controls.ButtonPredefines)8;
                            }
                        }
                    }
                    else
                    {
                        bAction.Visible = false;
                        bComboAction.Visible = false;
                    }

                    // Read-only wins over the edit style: the action buttons are hidden even when
                    // the editor offers a style.
                    if (pd.IsReadOnly)
                    {
                        bAction.Visible = false;
                        bComboAction.Visible = false;
                    }


                    string s = "";
                    labelCaption.Text = pd.DisplayName;

                    textBox.Properties.ReadOnly = false;

                    // A value that fails to convert shows the exception's message as its text
                    // instead of throwing out of UpdateControls.
                    try
                    {
                        s = pd.Converter.ConvertToString(context, pd.GetValue(obj));
                    }
                    catch (Exception x)
                    {
                        s = x.Message;
                        textBox.Properties.ReadOnly = true;
                    }
                    // Standard values pick the editor. Null or an empty set gives the free text
                    // box; otherwise the combo is filled with the string form of each value. An
                    // enum converter with values A and B, for example, gives items "A" and "B",
                    // and the combo text is then set to the current value's string.
                    TypeConverter.StandardValuesCollection vals = pd.Converter.GetStandardValues(context);

                    if (vals == null || vals.Count == 0)
                    {
                        textBox.Visible = true;
                        comboBox.Visible = false;

                        textBox.Bounds = GetEditorBounds();

                        textBox.Text = s;
                    }
                    else
                    {
                        comboBox.Visible = true;
                        textBox.Visible = false;

                        comboBox.Bounds = GetEditorBounds();

                        comboBox.Properties.Items.Clear();
                        foreach (object o in vals) comboBox.Properties.Items.Add(pd.Converter.ConvertToString(context, o));

                        comboBox.Text = s;
                    }

                    // The combo is disabled for a read-only property, while the text box stays
                    // enabled but read-only; it is also read-only when the converter cannot parse
                    // strings, since typed text could never be stored.
                    comboBox.Enabled = !pd.IsReadOnly;
                    textBox.Properties.ReadOnly = pd.IsReadOnly;
                    textBox.Properties.ReadOnly = textBox.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context, typeof(string));

                    bAction.Enabled = !pd.IsReadOnly;
                    bComboAction.Enabled = !pd.IsReadOnly;

                    textBox.Enabled = true;

                    // Runs after the value is read, so the preview shows the current value.
                    SetImage();
                }
                else
                {
                    // With no usable property the editors are disabled and emptied; in the
                    // designer the label shows PropName so the binding stays visible, at run time
                    // the whole control is hidden.
                    toolTip1.SetToolTip(labelCaption, null);
                    pictureBox.Visible = false;
                    bAction.Enabled = false;
                    bComboAction.Enabled = false;
                    textBox.Enabled = false;
                    comboBox.Enabled = false;
                    textBox.Text = "";

                    if (DesignMode) labelCaption.Text = PropName;
                    else
                        labelCaption.Text = "";
                    if (DesignMode) {
                        textBox.Bounds = GetEditorBounds();
                    }
                    if (!DesignMode)
                    {
                        Hidded = true;
                        Visible = false;
                    }
                }

                // Buttons are sized before command status is read; UpdateStatus only touches
                // buttons tagged with a command, so the action button's visibility set above is
                // kept.
                UpdateButtons();
                UpdateStatus();
            }
            finally
            {
                // Unlocking in the finally keeps an exception from leaving the counter raised,
                // which would make every later user edit be ignored.
                UnLockChanged();
            }
        }

        /// <summary>
        /// Draws the current value through UITypeEditor.PaintValue into a new 16x16 bitmap, puts it
        /// in the preview box and disposes the old image only after the swap. Needs pd to be set;
        /// it is only called from UpdateControls once pd is known.
        /// </summary>
        private void SetImage()
        {
            UITypeEditor ec = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
            if (ec != null)
            {
                Image im = new Bitmap(16, 16);
                Graphics gr = Graphics.FromImage(im);
                PaintValueEventArgs arg = new PaintValueEventArgs(context, pd.GetValue(obj), gr, new Rectangle(0, 0, 16, 16));
                ec.PaintValue(arg);
                gr.Dispose();
                Image old = pictureBox.Image;
                pictureBox.Image = im;
                if (old != null) old.Dispose();
            }
            else pictureBox.Image = null;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Becoming visible re-reads the bound value, so a control shown again shows current data.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) UpdateControls();
        }

        /// <summary>
        /// Places the preview and caption for LabelPosition, resizes this control's height and
        /// returns the rectangle left for the editor. Example, Top with a 20-pixel editor and a
        /// 13-pixel label: Height becomes 40, labelPos is 20-13-2 = 5, the label sits at Y 5, the
        /// editor starts at Y 5+13+2 = 20 and runs to 40.
        /// </summary>
        private Rectangle GetEditorBounds()
        {
            int x = 0;
            int w = Width;
            int y = 0;
            int h = Height;

            if (pictureBox.Visible)
            {
                pictureBox.Left = x;
                pictureBox.Top = y;
                x = pictureBox.Right;
            }

            // AutoSize is turned on to read the caption's natural width and then off to fix that
            // width. A width under 2 means the label was never sized, so the text is measured
            // directly with a 400-pixel wrap width.
            labelCaption.AutoSize = true;
            int labelWidth = labelCaption.Width;
            if (labelWidth < 2)
            {
                Graphics gr = labelCaption.CreateGraphics();
                labelWidth = (int)gr.MeasureString(labelCaption.Text, labelCaption.Font, 400).Width;
                gr.Dispose();
            }

            int controlHeight = textBox.Height;
            if (!textBox.Visible) controlHeight = comboBox.Height;


            // The caption band is a fixed 20 pixels, and labelPos puts the label's bottom edge 2
            // pixels above the band's end.
            int labelHeight = 20;

            labelCaption.AutoSize = false;
            labelCaption.Width = labelWidth;

            {
                if (labelCaption.Visible)
                {
                    int lab = labelCaption.Height;
                    int labelPos = labelHeight - labelCaption.Height - 2;
                    switch (LabelPosition)
                    {
                        case LabelPositionEnum.Top:
                            Height = controlHeight + labelHeight;
                            h = Height;
                            pictureBox.Top = 20;
                            labelCaption.Left = 0;
                            labelCaption.Top = labelPos;
                            y = labelCaption.Top + lab + 2;
                            break;
                        // The editor starts 3 pixels right of the caption, for example at 83 for
                        // an 80-pixel caption starting at 0, and this control takes the text box's
                        // height.
                        case LabelPositionEnum.Left:
                            Height = textBox.Height;
                            pictureBox.Top = 0;
                            labelCaption.Left = x;
                            labelCaption.Top = labelPos;

                            x = labelCaption.Right + 3;
                            break;
                        // The caption goes below a 20-pixel editor band and the editor's bottom
                        // stops at the caption's top, for example at 25 for a 13-pixel label.
                        case LabelPositionEnum.Bottom:
                            Height = controlHeight + labelHeight;
                            pictureBox.Top = 20;
                            labelCaption.Left = 0;
                            labelCaption.Top = 20 + labelPos;
                            h = labelCaption.Top;
                            break;
                        // The caption is right-aligned and the editor's right edge becomes the
                        // caption's left edge.
                        case LabelPositionEnum.Right:
                            Height = textBox.Height;
                            pictureBox.Top = 0;
                            labelCaption.Top = labelPos;

                            labelCaption.Left = w - labelCaption.Width;

                            w = labelCaption.Left;
                            break;
                    }
                }
                else
                {
                    Height = textBox.Height;
                    h = Height;
                }
            }

            // FromLTRB takes right and bottom coordinates, so w and h are edges here, not sizes.
            return Rectangle.FromLTRB(x, y, w, h);
        }

        /// <summary>
        /// Nesting counter; LockChanged and UnLockChanged must pair, and UnLockChanged never takes
        /// it below zero.
        /// </summary>
        int lockedChange = 0;
        public void LockChanged()
        {
            lockedChange++;
        }

        public void UnLockChanged()
        {
            if (lockedChange > 0) lockedChange--;
        }

        public bool IsLockedChanged
        {
            get
            {
                return lockedChange > 0;
            }
        }

        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(FormPropertyEditor), typeof(UITypeEditor))]
        public string PropName
        {
            get { return propName; }
            // In the designer a new name is shown at once; at run time it only applies at the next
            // SetObjects.
            set
            {
                propName = value;
                if (DesignMode) UpdateControls();
            }
        }

        LabelPositionEnum labelPosition = LabelPositionEnum.Top;
        [DisplayName("Положение текста")]
        [Category("Расположение")]
        public LabelPositionEnum LabelPosition
        {
            get { return labelPosition; }
            // Always re-runs UpdateControls, which recomputes layout through GetEditorBounds for
            // the new position.
            set
            {
                labelPosition = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Marks a user edit not yet reported. User edits set it; SetObjects, Validated and
        /// SetOnChange writes clear it, and OnChanged only reaches the base while it is set.
        /// </summary>
        bool needChanged = false;
        public override void OnChanged()
        {
            if (needChanged) base.OnChanged();
        }

        /// <summary>
        /// When focus leaves with a pending, unlocked edit, the text is parsed through the
        /// converter and written to the object. Parse or SetValue failures are swallowed, leaving
        /// the property's old value. The flag is cleared before OnChanged and OnValidated are
        /// raised.
        /// </summary>
        private void textBox_Validated(object sender, EventArgs e)
        {
            try
            {
                if (!IsLockedChanged && obj != null && needChanged)
                {
                    if (pd.Converter.CanConvertFrom(context, typeof(string)))
                    {
                        object s = pd.Converter.ConvertFromString(context, textBox.Text);
                        pd.SetValue(obj, s);
                    }
                }
            }
            catch (Exception)
            {
            }
            needChanged = false;
            OnChanged();
            OnValidated(e);
        }

        /// <summary>
        /// When true each text edit that parses is written at once; when false the write waits for
        /// validation.
        /// </summary>
        bool setOnChange;
        [DisplayName("Устанавливать значение свойста при изменении текста или при валидации")]
        [Category("Данные")]
        public bool SetOnChange
        {
            get
            {
                return setOnChange;
            }
            set
            {
                setOnChange = value;
            }
        }


        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (!IsLockedChanged) needChanged = true;
        }

        /// <summary>
        /// bAction_Click ignores clicks while this is set; Timer_Tick clears it, and the timer's
        /// interval is 200 ms.
        /// </summary>
        internal bool LockButton = false;
        FormTypeDescriptorContext context;

        /// <summary>
        /// Runs the property's UITypeEditor on the current value with the context and service
        /// provider and writes back whatever it returns. It then re-reads the value into the
        /// editors and raises OnChanged with needChanged set. Exceptions are rethrown to the
        /// caller.
        /// </summary>
        private void bAction_Click(object sender, EventArgs e)
        {
            try
            {
                if (!LockButton && pd != null)
                {
                    UITypeEditor ec = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;

                    object o = ec.EditValue(context, service, pd.GetValue(obj));

                    pd.SetValue(obj, o);

                    UpdateControls();

                    needChanged = true;
                    OnChanged();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Wired to the combo's EditValueChanged. The combo text is parsed and written, then
        /// re-read. If parsing or writing fails, the re-read puts the stored value back in the
        /// combo. The write happens only while unlocked, so UpdateControls setting the combo text
        /// does not loop back into a write.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!IsLockedChanged && obj != null)
                {
                    object s = pd.Converter.ConvertFromString(context, comboBox.Text);
                    pd.SetValue(obj, s);

                    UpdateControls();

                    needChanged= true; OnChanged();
                    
                    
                }
            }
            catch (Exception)
            {
                UpdateControls();
            }
        }



        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
        }

        /// <summary>
        /// Reads from the text box but writes to both editors, so both keep the same background.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color ControlBackColor
        {
            get
            {
                return textBox.BackColor;
            }
            set
            {
                textBox.BackColor = value;
                comboBox.BackColor = value;
            }
        }

        /// <summary>
        /// The combo's drop-down list gets the same font, and the text box bounds are recomputed
        /// because caption size may change with the font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            textBox.Font = this.Font;
            comboBox.Font = this.Font;
            comboBox.Properties.AppearanceDropDown.Font = this.Font;

            textBox.Bounds = GetEditorBounds();
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }

        /// <summary>
        /// A locked control is mid-update, so focus only triggers a refresh when unlocked.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!IsLockedChanged) 
                UpdateControls();
        }

        private void bAction_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Acts as a one-shot timer: the first tick stops it and re-enables the action button.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            Timer.Stop();
            LockButton = false;
        }

        #region IDataFormElement Members


        /// <summary>
        /// Only an index equal to this control's Index and inside the list is taken; the entry is
        /// replaced and the whole binding rebuilt through SetObjects, while any other index is
        /// ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }

        #endregion

        private void pictureBox_LocationChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Second combo button, after the built-in drop-down arrow; AddCommand appends after it.
        /// </summary>
        private EditorButton bComboAction
        {
            get
            {
                return comboBox.Properties.Buttons[1];
            }
        }

        /// <summary>
        /// First text-box button, the one created in InitializeComponent.
        /// </summary>
        private EditorButton bAction
        {
            get
            {
                return textBox.Properties.Buttons[0];
            }
        }

        /// <summary>
        /// Double-click opens the property editor only where typing cannot work: an action button
        /// is shown and an editor is read-only, as when the converter cannot parse strings.
        /// </summary>
        private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if ((bAction.Visible || bComboAction.Visible) && (textBox.Properties.ReadOnly || comboBox.Properties.ReadOnly))
            {
                bAction_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A button tagged with a managed command runs that command; otherwise only the action
        /// button does anything, opening the property editor.
        /// </summary>
        private void textBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            Command com = e.Button.Tag as Command;
            if (com != null && com.Manager != null)
            {
                com.Manager.Execute(com);
            }
            else
            {
                if (e.Button == bAction) bAction_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fires for each change to the text, parsing it each time; partial input that fails to
        /// parse is ignored. With SetOnChange the value is written, OnChanged reaches the base and
        /// the flag is cleared. Without it, OnChanged still reaches the base while the write waits
        /// for Validated.
        /// </summary>
        private void textBox_EditValueChanged(object sender, EventArgs e)
        {
            if (!IsLockedChanged && obj != null)
            {
                needChanged = true;
                
                if (pd.Converter.CanConvertFrom(context, typeof(string)))
                {
                    try
                    {
                        object valu = pd.Converter.ConvertFromString(context, textBox.Text);
                        if (SetOnChange)  pd.SetValue(obj, valu);
                        
                        if (needChanged)
                        {
                            OnChanged();
                            if (SetOnChange) needChanged = false;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Each button is 5 pixels narrower than its editor's height, for example 15 for a 20-pixel
        /// editor.
        /// </summary>
        private void UpdateButtons()
        {
            foreach (EditorButton eb in textBox.Properties.Buttons)
            {
                eb.Width = textBox.Height - 5;
            }
            foreach (EditorButton eb in comboBox.Properties.Buttons)
            {
                eb.Width = comboBox.Height - 5;
            }
        }

        private void textBox_SizeChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void textBox_LocationChanged(object sender, EventArgs e)
        {

        }

        private void pictureBox_VisibleChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The action button opens the property editor and a tagged button runs its command.
        /// Command state is refreshed afterwards, since running a command may change what is
        /// available.
        /// </summary>
        private void comboBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button == bComboAction)
            {
                bAction_Click(null, EventArgs.Empty);
            }

            Command com = e.Button.Tag as Command;
            if (com != null && com.Manager != null)
            {
                com.Manager.Execute(com);
            }

            UpdateStatus();
        }

        /// <summary>
        /// Only buttons tagged with a command that has a Manager are touched. The manager refreshes
        /// the command's state, which is copied onto the button. The action and drop-down buttons
        /// keep what UpdateControls set.
        /// </summary>
        private void UpdateStatus()
        {
            foreach (EditorButton eb in comboBox.Properties.Buttons)
            {
                Command com = eb.Tag as Command;
                if (com != null && com.Manager != null)
                {
                    com.Manager.Status(com);
                    eb.Visible = com.Visible;
                    eb.Enabled = com.Enabled;
                }
            }
            foreach (EditorButton eb in textBox.Properties.Buttons)
            {
                Command com = eb.Tag as Command;
                if (com != null && com.Manager != null)
                {
                    com.Manager.Status(com);
                    eb.Visible = com.Visible;
                    eb.Enabled = com.Enabled;
                }
            }
        }

        /// <summary>
        /// Forwards text box key presses so KeyDown handlers on this control see them.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// References to the list, object and descriptor are dropped on every Dispose call, not
        /// only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            objects = null;
            obj = null;
            pd = null;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTextBox));
            this.labelCaption = new Calculation.BaseControls.IxsafenLabel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.comboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.textBox = new DevExpress.XtraEditors.ButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            this.labelCaption.Location = new System.Drawing.Point(0, 0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(80, 13);
            this.labelCaption.TabIndex = 2;
            this.labelCaption.Text = "Время создания";
            // 
            // pictureBox
            // 
            this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
            this.pictureBox.Location = new System.Drawing.Point(0, 20);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(20, 20);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 4;
            this.pictureBox.TabStop = false;
            this.pictureBox.LocationChanged += new System.EventHandler(this.pictureBox_LocationChanged);
            this.pictureBox.VisibleChanged += new System.EventHandler(this.pictureBox_VisibleChanged);
            // 
            // Timer
            // 
            this.Timer.Interval = 200;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // comboBox
            // 
            this.comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox.Location = new System.Drawing.Point(22, 19);
            this.comboBox.Name = "comboBox";
            this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.comboBox.Size = new System.Drawing.Size(100, 20);
            this.comboBox.TabIndex = 6;
            this.comboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.comboBox_ButtonClick);
            this.comboBox.EditValueChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.Location = new System.Drawing.Point(124, 19);
            this.textBox.Name = "textBox";
            this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.textBox.Size = new System.Drawing.Size(100, 20);
            this.textBox.TabIndex = 5;
            this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
            this.textBox.EditValueChanged += new System.EventHandler(this.textBox_EditValueChanged);
            this.textBox.LocationChanged += new System.EventHandler(this.textBox_LocationChanged);
            this.textBox.SizeChanged += new System.EventHandler(this.textBox_SizeChanged);
            this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
            this.textBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBox_MouseDoubleClick);
            this.textBox.Validated += new System.EventHandler(this.textBox_Validated);
            // 
            // FormMultiTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.labelCaption);
            this.Size = new System.Drawing.Size(250, 40);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Setting it only reassigns the field that every member here reads.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ButtonEdit TextBox
        {
            get
            {
                return textBox;
            }
            set
            {
                textBox = value;
            }
        }
    }
}
