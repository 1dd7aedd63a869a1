/*
 * Binds one check box to a property of the object at Index in the list from SetObjects. SetObjects
 * picks that object, and UpdateControls builds a PropPropertyDescriptor to read its value,
 * caption, read-only state and required flag into the inner check box. It does this under
 * lockChanged so its own writes are not stored back. A user toggle takes the opposite path:
 * checkBox_CheckStateChanged writes through a fresh descriptor and then calls OnChanged. Refresh,
 * becoming visible and SetObject all re-run UpdateControls, and an Alt+click is diverted to the
 * flag editor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Calculation.Database;
using System.Design;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using System.Drawing.Design;
using Calculation.BaseControls;
using System.Drawing;

namespace Calculation.Controls.FormsDesigner.Controls
{
	/// <summary>
	/// Check box bound to one property. With PropIndex below zero it edits a bool, or an integer or
	/// enum as a three-state value; with PropIndex of zero or more it acts as one radio option of a
	/// string default list or an enum.
	/// </summary>
	[ToolboxBitmap(typeof(FormCheckBox),"ToolBox.Control-Check Box.png")]
    public class FormCheckBox : BaseFormControl, IDataFormElement, IShowElement, DevExpress.Utils.Controls.IXtraResizableControl, IPropertyDescriptorItem
    {
        private FormTypeDescriptorContext context;
        private FormServiceProvider service;
        private IxsafenCheckBox checkBox;
        private System.ComponentModel.IContainer components = null;

        public FormCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These three names are always offered in the designer, whatever the base class decides.
        /// Any other name falls through to the base filter.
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
            get { return false; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            // The height is pinned to the inner check box, so layout can only stretch the control
            // sideways.
            get { return new System.Drawing.Size(10000, checkBox.Height); }
        }

        /// <summary>
        /// The minimum width is a fixed 100, and the height is again the inner check box height, so
        /// minimum and maximum differ only in width.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get { return new Size(100, checkBox.Height); }
        }

        #region IDataFormElement Members

        /// <summary>
        /// True while UpdateControls writes Checked, CheckState or Text, so that
        /// checkBox_CheckStateChanged ignores those changes instead of saving them as user input.
        /// </summary>
        private bool lockChanged;
        private DBObject obj;
        DBObjectList objects;
        string propName;

        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                // With no PropName the call does nothing: objects is not stored and objectSetted
                // stays false, so UpdateControls keeps returning at its second check.
                if (PropName == null || PropName == String.Empty)return;
                this.objects = objs;
                objectSetted = true;
                
                    // When Index is at or past the end of the list, the list is still stored and
                    // marked as set, but obj keeps whatever it held before and nothing is redrawn.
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
        private bool objectSetted = false;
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
            // A disposed control is never touched. Dispose also clears obj, so continuing would
            // have no object to read.
            if (this.IsDisposed) return;
            if (!objectSetted) return;

            // Updates run only on a thread named "MainThread"; calls from any other thread leave
            // the control unchanged.
            if (System.Threading.Thread.CurrentThread.Name != "MainThread")
                return;
            if (this.PropertyDescriptor != null && this.PropertyDescriptor.IsBrowsable)
            {
                // The getter below only ever returns a PropPropertyDescriptor or null, and null
                // was ruled out above, so this cast always yields a usable desc.
                PropPropertyDescriptor desc = this.PropertyDescriptor as PropPropertyDescriptor;
                lockChanged = true;
                try
                {
                    this.Hidded = false;
                    this.Visible = true;
                    this.checkBox.Visible = true;
                    if (PropIndex >= 0)
                    {
                        // A negative index means the object has no template for this name.
                        // RadioGroupIndex is then left at whatever it was before.
                        int index = (obj as IElementWithProperties).PropertiesTemplates.IndexOfPropertyTemplate(PropertyDescriptor.Name);
                        if (index >= 0)
                        {
                            // Options of the same property on the same object share a group
                            // number. For object id -7 and template index 3 this gives 7 + 3000 +
                            // 1 = 3008. The +1 keeps the result from being 0, and ids of the same
                            // magnitude give the same value.
                            this.checkBox.Properties.RadioGroupIndex = Math.Abs(obj.Id) + index * 1000 + 1;
                        }
                        this.checkBox.Properties.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
                        if (desc.PropertyTemplate.Type == PropertyType.PropTypeString)
                        {
                            object[] list = desc.PropertyTemplate.GetDefaultValuesList();
                            // A PropIndex past the end of the default list shows a "value not
                            // found" caption and cannot match a real value.
                            if (list.Length > PropIndex)
                                this.checkBox.Text = Convert.ToString(list[PropIndex]);
                            else this.checkBox.Text = "Значение не найдено";
                            // A string option is checked when the stored value equals its caption
                            // text exactly.
                            this.checkBox.Checked = ((string)desc.Value == this.checkBox.Text);
                        }
                        if (desc.PropertyTemplate.Type == PropertyType.PropTypeEnum)
                        {
                            EnumChapter chapter = desc.PropertyTemplate.PropertyChapter as EnumChapter;
                            if (chapter != null && chapter.Items.ContainsKey(PropIndex))
                            {
                                string text = ((DBObject)chapter.Items[PropIndex]).Caption;
                                this.checkBox.Text = text;
                            }
                            else this.checkBox.Text = "Значение не найдено";
                            // An enum option is checked when the stored integer equals PropIndex;
                            // an unset value leaves it unchecked.
                            this.checkBox.Checked = (desc.Value != null && (int)desc.Value == PropIndex);
                        }
                    }
                    else
                    {
                        // Plain mode uses the template caption as the label. This replaces any
                        // ControlText set in the designer each time the control updates.
                        this.checkBox.Text = desc.PropertyTemplate.Caption;
                        // A null value, or any type other than bool, integer or enum, disables the
                        // box in the else branch below, so such a property can be shown but never
                        // toggled.
                        if ((desc.Value != null) && ((desc.PropertyTemplate.Type == PropertyType.PropTypeBool)
                            || (desc.PropertyTemplate.Type == PropertyType.PropTypeInteger)
                            || (desc.PropertyTemplate.Type == PropertyType.PropTypeEnum)))
                        {
                            if (desc.PropertyTemplate.Type == PropertyType.PropTypeBool)
                            {
                                this.checkBox.Checked = (bool)desc.Value;
                            }
                            if (desc.PropertyTemplate.Type == PropertyType.PropTypeInteger || desc.PropertyTemplate.Type == PropertyType.PropTypeEnum)
                            {
                                this.checkBox.Properties.AllowGrayed = true;
                                // A stored integer of 0, 1 or 2 maps to Unchecked, Checked or
                                // Indeterminate; AllowGrayed is set first so that 2 is accepted.
                                this.checkBox.CheckState = (CheckState)Convert.ToInt32(desc.Value);
                            }
                            // This holds only for the bool, integer and enum cases. The final AND
                            // with CanManualEdit can still turn it off.
                            this.checkBox.Enabled = !PropertyDescriptor.IsReadOnly;
                        }
                        else
                        {
                            this.checkBox.Enabled = false;
                        }
                        this.checkBox.ToolTip = desc.PropertyTemplate.Description;
                    }
                    // Required properties are shown in bold, and the font is reset on every update
                    // so the style follows the current flag.
                    if (desc.Elem.PropertyFlagExist(PropertyDescriptor.Name, PropertyFlags.pfRequired))
                    {
                        this.checkBox.Font = new Font(this.checkBox.Font, FontStyle.Bold);
                    }
                    else
                    {
                        this.checkBox.Font = new Font(this.checkBox.Font, FontStyle.Regular);
                    }
                    // This is AND-ed last, so an object that refuses manual edits disables the box
                    // whatever the branches above decided.
                    this.checkBox.Enabled &= this.obj.CanManualEdit();
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                // Reached when no object is bound, the template is missing or the property is not
                // browsable: the box is cleared and disabled. Outside design mode the whole
                // control is hidden.
                checkBox.Enabled = false;
                checkBox.Checked = false;
                if (!this.DesignMode)
                {
                    Hidded = true;
                    this.checkBox.Visible = false;
                    this.Visible = false;
                }
            }
        }

        #region IPropertyDescriptorItem Members

        [Browsable(false)]
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // A new descriptor is created on every read, so UpdateControls and the change
                // handler each work with their own instance. The result is null until an object
                // with a template for PropName is bound.
                if (obj != null && (obj as IElementWithProperties).GetPropertyTemplate(PropName) != null)
                    return new PropPropertyDescriptor(obj as IElementWithProperties, PropName);
                return null;
            }
        }

        #endregion

        #region IDataFormElement Members

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Only becoming visible triggers an update, since values may have changed while the
            // control was hidden. Hiding does nothing.
            if (this.Visible)
                UpdateControls();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Any font change on the control is copied to the check box, overwriting a font set
            // earlier through ControlFont.
            this.checkBox.Font = this.Font;
        }

        /// <summary>
        /// Starts at -1, so a new control runs in plain bool or three-state mode until a
        /// non-negative index is set.
        /// </summary>
        private int propIndex = -1;
        [DisplayName("Индекс свойства")]
        [Category("Данные")]
        [Description("Индекс в свойстве для перечислений или строк с параметрами по умолчанию")]
        public int PropIndex
        {
            get
            {
                return propIndex;
            }
            set
            {
                propIndex = value;
            }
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
                // While no descriptor resolves, the name itself becomes the caption, so the
                // designer shows what the box is bound to.
                if (this.PropertyDescriptor == null)
                    this.checkBox.Text = propName; 
            }
        }

        [DisplayName("Текст"), Category("Общие")]
        public string ControlText
        {
            get
            {
                return this.checkBox.Text;
            }
            set
            {
                this.checkBox.Text = value;
            }
        }

        [DisplayName("Шрифт"), Category("Общие")]
        public Font ControlFont
        {
            get
            {
                return this.checkBox.Font;
            }
            set
            {
                this.checkBox.Font = value;
            }
        }

        private void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (!lockChanged)
            {
                // Null when nothing is bound or the template is missing. In that case no value is
                // written, but OnChanged below still runs.
                PropPropertyDescriptor desc = this.PropertyDescriptor as PropPropertyDescriptor;
                if (desc != null)
                {
                    if (PropIndex >= 0)
                    {
                        // In option mode only checking writes a value. Unchecking writes nothing
                        // and leaves checking another option of the same group to replace the
                        // value.
                        if (this.checkBox.Checked)
                        {
                            this.checkBox.Properties.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
                            // Only string and enum properties get a value in option mode. A
                            // checked option of any other type writes nothing.
                            if (desc.PropertyTemplate.Type == PropertyType.PropTypeString)
                            {
                                desc.SetValue(this.checkBox.Text);
                            }
                            if (desc.PropertyTemplate.Type == PropertyType.PropTypeEnum)
                            {
                                desc.SetValue(this.PropIndex);
                            }
                        }
                    }
                    else
                    {
                        // UpdateControls disables the box for any type other than bool, integer or
                        // enum, so a user toggle reaching the else branch is an integer or enum
                        // property.
                        if (desc.PropertyTemplate.Type == PropertyType.PropTypeBool)
                        {
                            desc.SetValue(this.checkBox.Checked);
                        }
                        else
                        {
                            // For integer and enum properties the three-state value is stored as
                            // 0, 1 or 2, the same mapping UpdateControls reads back.
                            desc.SetValue((int)this.checkBox.CheckState);
                        }
                    }
                }
                // Runs after every user-driven change, including an uncheck in option mode that
                // stored nothing.
                OnChanged();
            }
        }

        #endregion

        #region IDataFormElement Members

        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                // Only an index equal to this control's own Index counts. Another index, or one
                // outside the list, is ignored even though the list may hold it.
                if (index == Index)
                {
                    // The entry is replaced in the stored list, and then the whole list goes back
                    // through SetObjects so obj is picked again and the display is refreshed.
                    objects[index] = obj;
                    (this as IDataFormElement).SetObjects(objects);
                }
            }
        }

        #endregion

        /// <summary>
        /// Alt+click opens the flag editor for the bound property instead of toggling the box;
        /// checkBox_EditValueChanging cancels the toggle itself.
        /// </summary>
        private void checkBox_MouseClick(object sender, MouseEventArgs e)
        {
            // The test needs Alt alone: Alt together with Ctrl or Shift does not match, and the
            // click toggles the box as usual.
            if (ModifierKeys == Keys.Alt)
            {
                IPropertyDescriptorItem descriptorItem = this;
                FormLayoutControlItem.EditFlags(descriptorItem);
            }
        }

        private void checkBox_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            if (ModifierKeys == Keys.Alt)
            {
                // Cancelling the pending edit value keeps the Alt+click from changing the check
                // state, so no value is written while the flag editor opens.
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The data references are dropped even when disposing is false, so the control stops
            // holding the bound objects.
            objects = null;
            obj = null;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Wires the check-state, edit-value-changing and mouse-click handlers. The box is docked
        /// to the top at 19 pixels inside a 20-pixel control, which matches the height that MaxSize
        /// and MinSize pin.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox = new Calculation.BaseControls.IxsafenCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.checkBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox.Location = new System.Drawing.Point(0, 0);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(166, 19);
            this.checkBox.TabIndex = 0;
            this.checkBox.CheckStateChanged += new System.EventHandler(this.checkBox_CheckStateChanged);
            this.checkBox.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.checkBox_EditValueChanging);
            this.checkBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBox_MouseClick);
            // 
            // FormCheckBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.checkBox);
            this.Name = "FormCheckBox";
            this.Size = new System.Drawing.Size(166, 20);
            ((System.ComponentModel.ISupportInitialize)(this.checkBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
