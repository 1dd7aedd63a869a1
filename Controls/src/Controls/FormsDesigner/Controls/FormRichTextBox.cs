/*
 * Binds a multi-line DevExpress MemoEdit to one property, named by PropName, of the DBObject at
 * Index in a list passed through SetObjects. It writes edits back when the editor is validated.
 * UpdateControls reads the value through PropertyDescriptor, which builds a new descriptor on each
 * access, and sets the text and read-only state. It hides the control when the property is absent
 * or not browsable. The lockChanged flag keeps the text writes made by UpdateControls from
 * counting as edits. TextChanged and Validated set needChanged, and OnChanged forwards to the base
 * once per set flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Design;
using System.Drawing;
using System.ComponentModel;
using Calculation.Database;
using System.Drawing.Design;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using Calculation.BaseControls;

namespace Calculation.Controls.FormsDesigner.Controls
{
	[ToolboxBitmap(typeof(FormRichTextBox),"ToolBox.Text Box.png")]
    public class FormRichTextBox : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        private FormTypeDescriptorContext context;
        private FormServiceProvider service;
        private DevExpress.XtraEditors.MemoEdit richTextBox;
        private System.ComponentModel.IContainer components = null;

        public FormRichTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The three listed names always pass; any other name, such as "Dock", gets whatever the
        /// base filter returns.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] check = { "PropName", "ControlText", "ControlFont" };
            List<string> checkList = new List<string>();
            checkList.AddRange(check);
            bool need = checkList.Contains(name);
            if (need) return true;
            return base.FilterProp(name);
        }

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get { return new System.Drawing.Size(10000, 10000); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            // The minimum height follows the base scaleFactor, truncated by the cast: a factor of
            // 1.5 gives 30, and 1.33 gives 26.
            get { return new Size(153, (int)(20 * scaleFactor.Height)); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new Color ControlBackColor
        {
            get
            {
                return (this.richTextBox as DevExpress.XtraEditors.MemoEdit).BackColor;
            }
            set
            {
                (this.richTextBox as DevExpress.XtraEditors.MemoEdit).BackColor = value;
            }
        }
        

        #region IDataFormElement Members

        private bool lockChanged;
        private DBObject obj;
        DBObjectList objects;
        string propName;
        /// <summary>
        /// Set once SetObjects gets past the PropName check, even for a null list; UpdateControls
        /// does nothing until then.
        /// </summary>
        private bool objectSetted = false;

        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                // Without a PropName the list is not stored and objectSetted stays false, so the
                // control is never refreshed.
                if (PropName == null || PropName == String.Empty)return;
                this.objects = objs;
                objectSetted = true;
                
                    // If the list is null or too short, obj keeps its previous value and no
                    // refresh happens: with Count 2 and Index 2, nothing changes.
                    if (this.objects != null && objects.Count > Index)
                    {
                        this.obj = objects[Index];
                        
                            UpdateControls();
                        
                    }
                
            }
            finally
            {
                
            }
        }

        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        #endregion

        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }

        private bool hidded = false;
        public bool Hidded
        {
            get { return hidded; }
            set
            {
                hidded = value;
            }
        }

        public void UpdateControls()
        {
            if (!objectSetted) return;
            // Each read of PropertyDescriptor creates a new descriptor for the current obj and
            // PropName.
            if (PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
            {
                lockChanged = true;
                try
                {
                    // Only string-typed properties fill the editor; any other type leaves the text
                    // as it was and makes it read-only.
                    if (PropertyDescriptor.PropertyTemplate.Type == PropertyType.PropTypeString)
                    {
                        this.richTextBox.Properties.ReadOnly = PropertyDescriptor.IsReadOnly;
                        if (PropertyDescriptor.Value != null)
                            this.richTextBox.Text = (string)PropertyDescriptor.Value;
                        else this.richTextBox.Text = "";
                    }
                    else
                    {
                        this.richTextBox.Properties.ReadOnly = true;
                    }
                    // The OR lets the object's edit permission only add read-only, never lift it.
                    this.richTextBox.Properties.ReadOnly |= !obj.CanManualEdit();
                }
                finally
                {
                    // Reset in finally so an exception from the descriptor does not leave every
                    // later edit suppressed.
                    lockChanged = false;
                }

                richTextBox.Enabled = true;
                // Visibility is changed only outside design mode, so the control stays visible in
                // the designer.
                if (!this.DesignMode)
                {
                    Hidded = false;
                    this.Visible = true;
                }
            }
            else
            {
                richTextBox.Enabled = false;
                richTextBox.Text = "";
                if (!this.DesignMode)
                {
                    Hidded = true;
                    this.Visible = false;
                }
            }
        }

        #region IPropertyDescriptorItem Members

        [Browsable(false)]
        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                // Null when there is no object or no template for PropName; obj must implement
                // IElementWithProperties, or the as-cast yields null and the call throws.
                if (obj != null && (obj as IElementWithProperties).GetPropertyTemplate(PropName) != null)
                    return new PropPropertyDescriptor(obj as IElementWithProperties, PropName);
                return null;
            }
        }

        PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
        {
            get
            {
                return PropertyDescriptor;
            }
        }

        #endregion

        #region IDataFormElement Members

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
                UpdateControls();
        }



        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
                // With no descriptor, for example before any object is bound, the editor shows the
                // property name itself as its text.
                if (this.PropertyDescriptor == null)
                    this.richTextBox.Text = propName; 
            }
        }

        [DisplayName("Текст"), Category("Общие")]
        public string ControlText
        {
            get
            {
                return this.richTextBox.Text;
            }
            set
            {
                this.richTextBox.Text = value;
            }
        }

        [DisplayName("Шрифт"), Category("Общие")]
        public Font ControlFont
        {
            get
            {
                return this.richTextBox.Font;
            }
            set
            {
                this.richTextBox.Font = value;
            }
        }

        [DisplayName("Переносить по словам"), Category("Общие")]
        public bool WordWrap 
        {
            get { return richTextBox.Properties.WordWrap; }
            set { 
                richTextBox.Properties.WordWrap = value;
            }
        }

        #endregion

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.richTextBox.Font = this.Font;
        }

        /// <summary>
        /// Marks a pending change; OnChanged forwards only when it is set and then clears it, so
        /// calls without a pending edit are dropped.
        /// </summary>
        private bool needChanged = false;
        public override void OnChanged()
        {
            if (needChanged)
                base.OnChanged();
            needChanged = false;
        }

        private void richTextBox_TextChanged(object sender, EventArgs e)
        {
            // Text written by UpdateControls arrives with lockChanged set and is ignored, as is
            // any change before an object is bound.
            if (!lockChanged && obj != null)
            {
                needChanged = true;
                // Exceptions raised by the change notification are swallowed, so typing never
                // surfaces them.
                try
                {
                    if (needChanged)
                    {
                        OnChanged();
                    }
                }
                catch
                {
                }
            }
        }

        private void richTextBox_Validated(object sender, EventArgs e)
        {
            // Writes back only when not locked, editable and bound; Convert.ToString makes a null
            // value equal to empty text, so clearing an already-null value writes nothing.
            if (!lockChanged && !this.richTextBox.Properties.ReadOnly && this.PropertyDescriptor != null)
            {
                if (Convert.ToString(this.PropertyDescriptor.Value) != this.richTextBox.Text)
                {
                    this.PropertyDescriptor.SetValue(this.richTextBox.Text);
                    needChanged = true;
                }
            }
            OnChanged();
        }

        #region IDataFormElement Members

        /// <summary>
        /// Replaces the list entry only when index is in range and equals this control's Index,
        /// then rebinds through SetObjects; with Index 0, SetObject(o, 1) does nothing.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    (this as IDataFormElement).SetObjects(objects);
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Drops the references to the bound list and object whether or not disposing is true.
            objects = null;
            obj = null;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.richTextBox = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.richTextBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBox
            // 
            this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox.Location = new System.Drawing.Point(0, 0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.Size = new System.Drawing.Size(245, 122);
            this.richTextBox.TabIndex = 0;
            this.richTextBox.Validated += new System.EventHandler(this.richTextBox_Validated);
            this.richTextBox.TextChanged += new System.EventHandler(this.richTextBox_TextChanged);
            // 
            // FormRichTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.richTextBox);
            this.Name = "FormRichTextBox";
            this.Size = new System.Drawing.Size(245, 122);
            ((System.ComponentModel.ISupportInitialize)(this.richTextBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new DevExpress.XtraEditors.MemoEdit TextBox
        {
            get { return richTextBox; }
            // Replaces only the field; the new editor is not added to Controls and gets none of
            // the event handlers wired in InitializeComponent.
            set { richTextBox = value; }
        }
    }
}
