/*
 * Binds a docked auto-complete text box to one named property of one database object, taken from a
 * list the form supplies. SetObjects picks the object at Index and calls UpdateControls, which
 * reads the property value into the box and sets visibility and read-only state. Typing writes
 * each change back through a fresh property descriptor and sets needChanged, and when the box is
 * validated OnChanged forwards a single change notice only if something was written. lockChanged
 * is raised around every programmatic text update so those updates are not echoed back into the
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormAutoCompleteTextBox), "ToolBox.ControlEditBox.png")]
    public partial class FormAutoCompleteTextBox : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        private FormTypeDescriptorContext context;
        private FormServiceProvider service;
        /// <summary>
        /// Raised while UpdateControls sets Text, so richTextBox_TextChanged skips writing the
        /// displayed value back into the object.
        /// </summary>
        private bool lockChanged = false;
        private DBObject obj;
        private DBObjectList objects;
        private string propName = null;
        private bool objectSetted = false;
        private bool hidded = false;
        /// <summary>
        /// Set by richTextBox_TextChanged after a write-back and cleared by OnChanged, so
        /// validating without an edit raises no notice.
        /// </summary>
        private bool needChanged = false;


        /// <summary>
        /// Reports these three control properties as accepted and hands every other name to the
        /// base filter.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] filter = new string[] { 
               "PropName",
               "ControlText",
               "ControlFont"};
            List<string> fl = new List<string>();
            fl.AddRange(filter);
            if (fl.Contains(name)) return true;
            return base.FilterProp(name);
        }

        /// <summary>
        /// An empty or null PropName returns before anything is stored, leaving objectSetted false
        /// so UpdateControls stays a no-op. When the list has no element at Index, obj keeps its
        /// earlier value and the display is not refreshed.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                if (PropName == null || PropName == string.Empty) return;
                objects = objs;
                objectSetted = true;
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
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

        public override void Refresh()
        {
            UpdateControls();

            base.Refresh();
        }

        public bool Hidded
        {
            get { return hidded; }
            set { hidded = value; }
        }

        /// <summary>
        /// A browsable descriptor shows and enables the box; otherwise the box is disabled and
        /// cleared. Only a String-typed property is loaded and left editable, and a null value
        /// shows as an empty string. Any other type is made read-only and keeps its current text.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted) return;
            if (this.PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
            {
                Hidded = false;
                this.Visible = true;
                autoCompleteTextBox.Enabled = true;
                lockChanged = true;
                try
                {
                    if (PropertyDescriptor.PropertyTemplate.Type == PropertyType.String)
                    {
                        if (PropertyDescriptor.Value != null)
                            this.autoCompleteTextBox.Text = (string)PropertyDescriptor.Value;
                        else
                            this.autoCompleteTextBox.Text = "";

                        autoCompleteTextBox.ReadOnly = false;
                    }
                    else
                    {
                        autoCompleteTextBox.ReadOnly = true;
                    }
                    // obj cannot be null here, because PropertyDescriptor returns null whenever
                    // obj is null.
                    autoCompleteTextBox.ReadOnly = autoCompleteTextBox.ReadOnly || !obj.CanManualEdit();
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                // In design mode the control stays visible even without a bound property, so it
                // can still be placed and selected.
                if (!this.DesignMode)
                {
                    Hidded = true;
                    this.Visible = false;
                };
                autoCompleteTextBox.Enabled = false;
                // Clearing the text raises TextChanged, so the lock keeps that empty string from
                // being written anywhere.
                lockChanged = true;
                autoCompleteTextBox.Text = "";
                lockChanged = false;
            }
        }

        [Browsable(false)]
        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                // A new descriptor is built on each access. It is null when there is no object or
                // the object has no template named PropName.
                if (obj != null && (obj as IElementWithProperties).GetPropertyTemplate(PropName) != null)
                    return new PropPropertyDescriptor(obj as IElementWithProperties, PropName);
                return null;
            }
        }

        System.ComponentModel.PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
        {
            get { return PropertyDescriptor; }
        }


        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            // Width may stretch to 1000 pixels, but height stays pinned to the inner box's height.
            get { return new Size(1000, autoCompleteTextBox.Height); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get { return new Size(100, autoCompleteTextBox.Height); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Re-reads the bound value each time the control becomes visible.
            if (this.Visible)
                UpdateControls();
        }

        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get { return propName; }
            set
            {
                // When no descriptor resolves, the box shows the property name itself. The
                // TextChanged this raises finds no descriptor and writes nothing back.
                propName = value;
                if (PropertyDescriptor == null)
                    this.autoCompleteTextBox.Text = propName;
            }
        }

        [DisplayName("Текст")]
        [Category("Общие")]
        public string ControlText
        {
            get
            {
                return autoCompleteTextBox.Text;
            }
            set
            {
                autoCompleteTextBox.Text = value;
            }
        }

        [DisplayName("Шрифт")]
        [Category("Общие")]
        public Font ControlFont
        {
            get
            {
                return autoCompleteTextBox.Font;
            }
            set
            {
                autoCompleteTextBox.Font = value;
            }
        }

        public override void OnChanged()
        {
            
            // Consumes the flag: the base notice fires at most once per batch of edits, and the
            // flag is reset in either case.
            if (needChanged)
                base.OnChanged();
            needChanged = false;
        } 

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] Values
        {
            // Pass-through to the inner box's suggestion list; hidden from designer serialization,
            // and InitializeComponent starts it as null.
            get { return autoCompleteTextBox.Values; }
            set { autoCompleteTextBox.Values = value; }
        }

        private void richTextBox_TextChanged(object sender, EventArgs e)
        {
            // Writes the whole text on every change, not only on validation.
            if (!lockChanged && PropertyDescriptor != null)
            {
                PropertyDescriptor.SetValue(this.autoCompleteTextBox.Text);
                needChanged = true;
            }
        }

        private void richTextBox_Validated(object sender, EventArgs e)
        {
            // Leaving the box is what actually raises the change notice after edits.
            this.OnChanged();
        }


        /// <summary>
        /// Only an index matching this control's Index within the current list replaces the stored
        /// object and reruns SetObjects; all other calls are ignored.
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
    }
}
