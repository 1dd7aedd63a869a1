/*
 * Hosts a caption label plus either an integer spin editor or an hh:mm time editor, both bound to
 * one property of a data object; the shown text of a second property chooses between them.
 * SetObjects picks the object at Index from the list, finds both browsable descriptors by name and
 * calls UpdateControls. UpdateControls reads and converts the value, writes back a default when it
 * does not parse, and lays out the editors. An edit in either editor converts the text back
 * through the main property's converter, stores it, redraws and raises Changed. A nesting counter
 * suppresses write-back while UpdateControls sets editor values itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using Calculation.BaseControls;
using Calculation.Database;
using System.Data;
using System.ComponentModel;
using DevExpress.Utils;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Загружает редактор данных SpinEdit
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(FormTimeOrSpin), "ToolBox.ControlEditBox.png")]
    public class FormTimeOrSpin: BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        private bool loaded;
        /// <summary>
        /// True only while the constructor runs; UpdateControls returns early then, so editors are
        /// not touched before they are configured.
        /// </summary>
        private bool inInit = false;
        /// <summary>
        /// Set once SetObjects has run, even with a null or short list; outside design mode
        /// UpdateControls does nothing before that.
        /// </summary>
        private bool objectSetted = false;
        private bool hidded = false;
        /// <summary>
        /// Descriptor contexts passed to the converters of the main and additional property; both
        /// are rebuilt in SetObjects and are null when that property was not found.
        /// </summary>
        private FormTypeDescriptorContext context;
        private FormTypeDescriptorContext contextDop;
        private FormServiceProvider service;
        private DBObject obj;
        private DBObjectList objects;
        private PropertyDescriptor pd;
        private PropertyDescriptor pdDop;
        private string propName;
        private string dopPropName;
        /// <summary>
        /// Nesting count for LockChanged and UnLockChanged; while it is above zero, the editor
        /// change handlers do not write back.
        /// </summary>
        private int lockedChange = 0;
        private LabelPositionEnum labelPosition = LabelPositionEnum.Top;
        private IxsafenLabel labelCaption;
        private DevExpress.XtraEditors.TimeSpanEdit dateTimePicker1;
        private IxsafenNumericUpDown ixsafenNumericUpDown1;
        private ToolTip toolTip1;
        /// <summary>
        /// Gates OnChanged: the change handlers set it just before raising, and the end of every
        /// SetObjects clears it, so loading objects alone announces nothing.
        /// </summary>
        private bool needChanged = false;

        private System.ComponentModel.IContainer components = null;
        public FormTimeOrSpin()
        {

            // Any UpdateControls call made while the editors are being built returns early; the
            // finally clears the flag even if setup throws.
            inInit = true;
            try
            {
                InitializeComponent();
                ((DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit)this.dateTimePicker1.Properties).EditMask = "hh:mm";
                this.dateTimePicker1.Properties.AllowEditDays = false;
                this.dateTimePicker1.Properties.AllowEditHours = true;
                this.dateTimePicker1.Properties.AllowEditMinutes = true;
                this.dateTimePicker1.Properties.AllowEditSeconds = false;
                this.ixsafenNumericUpDown1.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            }
            finally
            {
                inInit = false;
            }


        }

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }
        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get
            {
                int hight = this.dateTimePicker1.Height;
                if (!ixsafenNumericUpDown1.Visible) hight = this.dateTimePicker1.Height;
                return new System.Drawing.Size(1000, hight);
            }
        }
        /// <summary>
        /// Height follows the visible editor: the spin editor normally, the time editor when the
        /// spin editor is hidden.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get
            {
                int hight = this.ixsafenNumericUpDown1.Height;
                if (!ixsafenNumericUpDown1.Visible) hight = this.dateTimePicker1.Height;
                return new System.Drawing.Size(50, hight);
            }
        }

        #region IDataFormElement Members
        [Browsable(false)]
        public PropertyDescriptor PropertyDescriptor
        {
            get { return pd; }
        }


        /// <summary>
        /// Updates the controls in design mode when the parent has changed.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.DesignMode)
            {
                this.UpdateControls();
            }
        }

        #endregion

        #region Реализация

        
        public event ValueChangingEventHandler GetViewValue;
        protected virtual void OnGetViewValue(ValueChangingEventArgs e)
        {
            if (GetViewValue != null)
            {
                GetViewValue(this, e);
            }
        }

        /// <summary>
        /// PropName is reported as a property to filter; every other name is decided by the base.
        /// </summary>
        public override bool FilterProp(string name)
        {
            bool res = name == "PropName"; 
            if (res) return true;
            return base.FilterProp(name);
        }
        #endregion

        #region Не используемые методы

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





        #endregion

        #region IDataFormElement Members

        /// <summary>
        /// Takes the object at Index (a list of at least Index + 1 items is needed) and finds the
        /// descriptors named PropName and DopPropName in one pass, skipping non-browsable ones. The
        /// loop stops as soon as both are found. A null or too short list clears all bound state
        /// and redraws the control in its empty state.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {

                this.objects = objs;
                objectSetted = true;
                if (this.objects != null && this.objects.Count > Index)
                {
                    obj = this.objects[Index];

                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj);

                    pd = null;
                    pdDop = null;
                    foreach (PropertyDescriptor prop in props)
                    {
                        // Only the first browsable match per name is kept; a later property with
                        // the same name is skipped because pd is already set.
                        if (pd == null && prop.Name == this.PropName)
                        {
                            if (prop.IsBrowsable)
                            {
                                pd = prop;
                                if (pdDop != null)
                                {
                                    break;
                                }
                            }
                        }
                        if (pdDop == null && prop.Name == this.DopPropName)
                        {
                            if (prop.IsBrowsable)
                            {
                                pdDop = prop;
                                if (pd != null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Contexts are rebuilt for each object, so converters see the current object
                    // and descriptor.
                    if (pd != null) context = new FormTypeDescriptorContext(obj, pd); else context = null;
                    if (pdDop != null) contextDop = new FormTypeDescriptorContext(obj, pdDop); else contextDop = null;

                    UpdateControls();
                }
                else
                {
                    this.objects = null;
                    obj = null;
                    pd = null;
                    pdDop = null;
                    UpdateControls();
                }
            }
            finally
            {
                needChanged = false;
            }
        }

        bool IDataFormElement.ObjectSetted { get { return objectSetted; } }

        #endregion


        #region IShowElement Members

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

        #endregion

        #region IBaseFormControl Members


        /// <summary>
        /// Redraws the control from the bound property. It does no work off the UI thread, while
        /// disposing, during construction, or outside design mode before objects are set or without
        /// a PropName. The rest runs under the change lock so that setting editor values does not
        /// loop back into the change handlers.
        /// </summary>
        public void UpdateControls()
        {
            if(this.InvokeRequired){
            } else {

                if (!objectSetted && !this.DesignMode) return;
                if (this.PropName == null && !this.DesignMode) return;
                if (this.Disposing)
                {
                    return;
                }
                if (inInit) return;


                LockChanged();
                try
                {


                    ixsafenNumericUpDown1.Font = this.Font;
                    dateTimePicker1.Font = this.Font;
                    labelCaption.Font = this.Font;

                    // A bound, browsable property shows the control. Otherwise the editors are
                    // disabled and, at run time, the whole control is hidden.
                    if (pd != null && pd.IsBrowsable)
                    {

                        Hidded = false;
                        Visible = true;

                        toolTip1.SetToolTip(labelCaption, pd.Description);

                        // The button is the spin editor's first button; it is shown only for
                        // writable properties.
                        this.bAction.Visible = !pd.IsReadOnly;

                        string strText = "";
                        bool convertFailed = false;


                        this.ixsafenNumericUpDown1.Properties.ReadOnly = false;
                        try
                        {
                            // A conversion failure puts the exception message into the text, makes
                            // the spin editor read-only and blocks the default write-back below.
                            strText = pd.Converter.ConvertToString(context, pd.GetValue(obj));
                        }
                        catch (Exception e)
                        {
                            strText = e.Message;
                            convertFailed = true;
                            this.ixsafenNumericUpDown1.Properties.ReadOnly = true;
                        }



                        // GetViewValue subscribers can substitute the text through NewValue, and
                        // that result is what gets parsed and shown.
                        ValueChangingEventArgs eVal = new ValueChangingEventArgs(this.obj, strText, this.PropName);
                        OnGetViewValue(eVal);
                        strText = Convert.ToString(eVal.NewValue);

                        TypeConverter.StandardValuesCollection svs = pd.Converter.GetStandardValues(context);

                        string dopText = "";
                        try
                        {
                            dopText = pdDop.Converter.ConvertToString(contextDop, pdDop.GetValue(obj));
                        }
                        catch (Exception e)
                        {
                            dopText = e.Message;
                        }

                        // The additional property's text goes through the same GetViewValue pass
                        // before it selects the editor mode.
                        ValueChangingEventArgs eDop = new ValueChangingEventArgs(this.obj, dopText, this.DopPropName);
                        OnGetViewValue(eDop);
                        dopText = Convert.ToString(eDop.NewValue);

                        // Only an exact, case-sensitive match with this literal selects time mode;
                        // any other text, including an empty one, selects counter mode.
                        if (dopText != "День")
                        {
                            ///Счетчик
                            int intVal = 0;
                            // Text that is not an integer becomes 0, and unless conversion failed,
                            // "0" is written back to the object; an empty stored value, for
                            // example, ends as 0 in both the editor and the object.
                            if (!int.TryParse(strText, out intVal))
                            {
                                intVal = 0;
                                if (obj != null && !convertFailed) pd.SetValue(obj, intVal.ToString());
                            }

                            this.labelCaption.Text = "Интервал";
                            ixsafenNumericUpDown1.Visible = true;
                            dateTimePicker1.Visible = false;
                            ixsafenNumericUpDown1.Bounds = GetEditorBounds();

                            ixsafenNumericUpDown1.Text = intVal.ToString();
                        }
                        else
                        {
                            TimeSpan timeSpanVal = TimeSpan.Zero;
                            // Text not matching the hh:mm pattern becomes zero, and unless
                            // conversion failed, "00:00" is written back to the object.
                            if (!TimeSpan.TryParseExact(strText, "hh\\:mm", CultureInfo.CurrentCulture, out timeSpanVal))
                            {
                                timeSpanVal = TimeSpan.Zero;
                                if (obj != null && !convertFailed) pd.SetValue(obj, timeSpanVal.ToString("hh\\:mm"));
                            }
                            this.labelCaption.Text = "Время";
                            dateTimePicker1.Visible = true;
                            ixsafenNumericUpDown1.Visible = false;
                            dateTimePicker1.Bounds = GetEditorBounds();
                            dateTimePicker1.TimeSpan = timeSpanVal;
                        }

                        this.dateTimePicker1.Enabled = !pd.IsReadOnly;
                        ixsafenNumericUpDown1.Properties.ReadOnly = pd.IsReadOnly;

                        // The spin editor is also read-only when the converter cannot take
                        // strings, or whenever any GetViewValue subscriber exists, because the
                        // shown text may then differ from the stored value.
                        ixsafenNumericUpDown1.Properties.ReadOnly = (ixsafenNumericUpDown1.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context, typeof(string)) || GetViewValue != null);

                        this.bAction.Enabled = !pd.IsReadOnly;

                        ixsafenNumericUpDown1.Enabled = true;

                    }
                    else
                    {


                        toolTip1.SetToolTip(labelCaption, null);

                        this.bAction.Enabled = false;
                        this.ixsafenNumericUpDown1.Enabled = false;
                        dateTimePicker1.Enabled = false;

                        this.ixsafenNumericUpDown1.Text = "";

                        // In design mode the label shows PropName, so an unbound control stays
                        // identifiable on the design surface.
                        if (DesignMode) labelCaption.Text = this.PropName;
                        else labelCaption.Text = "";

                        if (this.DesignMode)
                        {
                            ixsafenNumericUpDown1.Bounds = GetEditorBounds();
                        }
                        if (!this.DesignMode)
                        {
                            Hidded = true;
                            Visible = false;
                        }

                    }
                }
                finally
                {
                    UnLockChanged();
                }
            }
        }

        #endregion

        public override void Refresh()
        {
            this.UpdateControls();
            base.Refresh();
        }




        #region Методы работы с элементом

        /// <summary>
        /// Sizes the label to its text, sets the control height, places the label by LabelPosition
        /// and returns the rectangle left for the editor. Example with the label at Top, a 20-pixel
        /// editor and a 13-pixel label: the control becomes 40 high, the label top is 20 - 13 - 2 =
        /// 5, and the editor top is 5 + 13 + 2 = 20, so the editor spans 20 to 40.
        /// </summary>
        private Rectangle GetEditorBounds()
        {
            int Left = 0;
            int Right = this.Width;
            int Top = 0;
            int Bottom = this.Height;

            labelCaption.AutoSize = true;
            int width = this.labelCaption.Width;
            // A width under 2 means the auto-sized label has not measured itself yet, so its text
            // is measured directly with a 400-pixel layout width.
            if (width < 2)
            {
                using (System.Drawing.Graphics gr = this.labelCaption.CreateGraphics())
                {
                    width = (int)gr.MeasureString(this.labelCaption.Text, this.labelCaption.Font, 400).Width;
                }
            }
            int comboBoxHeight = this.ixsafenNumericUpDown1.Height;
            if (!ixsafenNumericUpDown1.Visible) comboBoxHeight = this.dateTimePicker1.Height;

            this.labelCaption.AutoSize = false;
            this.labelCaption.Width = width;

            if (this.labelCaption.Visible)
            {

                int textHeight = this.labelCaption.Height;
                // Places the label's bottom 2 pixels above a 20-pixel band; the value goes
                // negative when the label is taller than 18 pixels.
                int hTextPos = 20 - this.labelCaption.Height - 2; // высота смещения текста
                switch (this.LabelPosition)
                {
                    case LabelPositionEnum.Top:
                        this.Height = comboBoxHeight + 20;
                        labelCaption.Left = 0;
                        labelCaption.Top = hTextPos;
                        Top = this.labelCaption.Top + textHeight + 2;
                        break;
                    case LabelPositionEnum.Left:
                        this.Height = this.ixsafenNumericUpDown1.Height;
                        labelCaption.Left = Left;
                        labelCaption.Top = hTextPos;
                        Left = labelCaption.Right + 3;
                        break;
                    case LabelPositionEnum.Bottom:
                        this.Height = comboBoxHeight + 20;
                        labelCaption.Left = 0;
                        labelCaption.Top = 20 + hTextPos;
                        Bottom = labelCaption.Top;
                        break;
                    case LabelPositionEnum.Right:
                        this.Height = this.ixsafenNumericUpDown1.Height;
                        labelCaption.Top = hTextPos;
                        // The label is right-aligned, and the editor ends at the label's left
                        // edge.
                        labelCaption.Left = Right - labelCaption.Width;
                        Right = labelCaption.Left;
                        break;
                }
            }
            else
            {
                this.Height = this.ixsafenNumericUpDown1.Height;
            }
            return Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }
      
        /// <summary>
        /// Calls nest, and UnLockChanged never takes the count below zero, so an unmatched unlock
        /// is ignored.
        /// </summary>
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
            get { return lockedChange > 0; }
        }






        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get
            {
                return this.propName;
            }
            // The control redraws here only in design mode; at run time, the new name is used when
            // SetObjects next looks up descriptors.
            set
            {
                this.propName = value;
                if (this.DesignMode) UpdateControls();
            }
        }

        [DisplayName("Имя дополнительного свойства")]
        [Category("Данные")]
        [Editor(typeof(Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DopPropName
        {
            get
            {
                return this.dopPropName;
            }
            set
            {
                this.dopPropName = value;
                if (this.DesignMode) UpdateControls();
            }
        }

        [DisplayName("Положение текста")]
        [Category("Расположение")]
        public LabelPositionEnum LabelPosition
        {
            get
            {
                return labelPosition;
            }
            // The control redraws on every change, subject to UpdateControls' early returns.
            set
            {
                labelPosition = value;
                UpdateControls();
            }
        }


        /// <summary>
        /// Changed is raised only after an editor edit has set needChanged; calls made before that
        /// are dropped.
        /// </summary>
        public override void OnChanged()
        {
            if (needChanged) base.OnChanged();
        }

        /// <summary>
        /// Replaces one list entry and reloads only when the index is this control's Index; other
        /// indexes, and null or too short lists, are ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (this.objects != null && this.objects.Count > index)
            {
                if (index == Index)
                {
                    this.objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }
        #endregion

        /// <summary>
        /// The first button added to the spin editor in InitializeComponent.
        /// </summary>
        DevExpress.XtraEditors.Controls.EditorButton bAction
        {
            get
            {
                return ixsafenNumericUpDown1.Properties.Buttons[0];
            }
        }

        #region Обработка событий

        /// <summary>
        /// Wired to the time editor's TextChanged, so it runs on every text change. Under the lock
        /// or with no object it does nothing; otherwise the text is converted through the main
        /// property's converter, stored and redrawn before Changed is raised.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLockedChanged && obj != null)
            {
                object strNewValueObj = pd.Converter.ConvertFromString(context, dateTimePicker1.Text);
                pd.SetValue(obj, strNewValueObj);
                UpdateControls();

                needChanged = true;
                OnChanged();
            }
        }
        private void ixsafenNumericUpDown1_ValueChanged(object sender, EventArgs e)
        {
 
            // This mirrors the time-editor handler; the redraw runs under the lock, so the editor
            // update it causes does not re-enter this handler.
            if (!IsLockedChanged && obj != null)
            {
                object strNewValueObj = pd.Converter.ConvertFromString(context, ixsafenNumericUpDown1.Text);
                pd.SetValue(obj, strNewValueObj);
                UpdateControls();

                needChanged = true;
                OnChanged();
            }

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            objects = null;
            obj = null;
            pd = null;
            context = null;
            this.ixsafenNumericUpDown1 = null;
            base.Dispose(disposing);

        }


        /// <summary>
        /// Builds the label and both editors and adds them to the control; the spin editor takes
        /// whole numbers only, since floats are off and its mask is N00.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelCaption = new BaseControls.IxsafenLabel();
            this.dateTimePicker1 = new DevExpress.XtraEditors.TimeSpanEdit();
            this.ixsafenNumericUpDown1 = new BaseControls.IxsafenNumericUpDown();
            this.toolTip1 = new ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNumericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNumericUpDown1.Properties)).BeginInit();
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
            // dateTimePicker1
            // 
            this.dateTimePicker1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right);
            this.dateTimePicker1.EditValue = System.TimeSpan.Parse("00:00:00");
            this.dateTimePicker1.Location = new System.Drawing.Point(3, 19);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Properties.Mask.EditMask = "dd.HH:mm:ss";
            this.dateTimePicker1.Size = new System.Drawing.Size(115, 20);
            this.dateTimePicker1.TabIndex = 6;
            this.dateTimePicker1.TextChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // ixsafenNumericUpDown1
            // 
            this.ixsafenNumericUpDown1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right);
            this.ixsafenNumericUpDown1.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ixsafenNumericUpDown1.Location = new System.Drawing.Point(124, 19);
            this.ixsafenNumericUpDown1.Name = "ixsafenNumericUpDown1";
            this.ixsafenNumericUpDown1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ixsafenNumericUpDown1.Properties.IsFloatValue = false;
            this.ixsafenNumericUpDown1.Properties.Mask.EditMask = "N00";
            this.ixsafenNumericUpDown1.Size = new System.Drawing.Size(123, 20);
            this.ixsafenNumericUpDown1.TabIndex = 7;
            this.ixsafenNumericUpDown1.ValueChanged += new System.EventHandler(this.ixsafenNumericUpDown1_ValueChanged);
            // 
            // FormTimeOrSpin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenNumericUpDown1);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.labelCaption);
            this.Size = new System.Drawing.Size(250, 40);
            ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNumericUpDown1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNumericUpDown1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
