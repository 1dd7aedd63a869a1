/*
 * Edits one additional property in a form designer: a PropertyTemplate is bound to five
 * PropertyTextBox fields (category, name, caption, type and a hidden value field) and to a values
 * list below them. The list is a ChaptersList when the type is Choice, Extended or
 * MultipleExtended and a StringsList of allowed values otherwise, and it is swapped when the type
 * changes. Assigning Property picks the template, rebinds the controls and sets which fields are
 * editable. Edits in the other fields go through SavePropertyTemplate, which creates the
 * AdditionalProperty on the first edit, and then raise AdditionalPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Configurator.Controls;
using Calculation.BaseControls;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public class AdditionalPropertyEditor : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Template being edited; every text box and the values list are bound to it, and
        /// UpdatePropControls replaces it.
        /// </summary>
        PropertyTemplate pt;
        PropertyTextBox propertyTextBox1;
        PropertyTextBox propertyTextBox2;
        PropertyTextBox propertyTextBox3;
        PropertyTextBox propertyTextBoxType;
        PropertyTextBox propertyTextBox5;
        /// <summary>
        /// Values list under the type field; only one instance lives in Controls at a time, and it
        /// is disposed and replaced whenever its kind no longer matches pt.Type.
        /// </summary>
        ExtUserControl extUserControl1;
        /// <summary>
        /// True when Property was last set to null. SavePropertyTemplate creating a property does
        /// not reset it, because that writes the field and not the setter.
        /// </summary>
        public bool IsAddAdditionalProperty { get { return isAddAdditionalProperty; } }
        public event EventHandler AdditionalPropertyChanged;
        public AdditionalProperty Property
        {
            get { return property; }
            set
            {
                property = value;
                // A null value puts the editor in add mode, with a fresh Text template from
                // UpdatePropControls.
                isAddAdditionalProperty = property == null;
                // The template must be chosen first, because RebindValuesList reads pt.Type to
                // pick the list kind.
                UpdatePropControls();
                RebindValuesList();
                if (isAddAdditionalProperty)
                {
                    propertyTextBox1.Enabled = true;
                    propertyTextBox2.Enabled = true;
                    propertyTextBox3.Enabled = true;
                    propertyTextBoxType.Enabled = true;
                }
                else
                {
                    // An existing property keeps its name and value fixed; only caption and type
                    // stay editable.
                    propertyTextBox1.Enabled = false;
                    propertyTextBox2.Enabled = true;
                    propertyTextBox3.Enabled = false;
                    propertyTextBoxType.Enabled = true;
                }
                if (AdditionalPropertyChanged != null) AdditionalPropertyChanged(this, EventArgs.Empty);
            }
        }
        AdditionalProperty property = null;
        bool isAddAdditionalProperty = true;
        private System.ComponentModel.IContainer components = null;

        public AdditionalPropertyEditor()
        {
            InitializeComponent();
            UpdatePropControls();
            Controls.Remove(extUserControl1);
            // Here property is null, so pt is the fresh template whose type UpdatePropControls set
            // to Text.
            AddValuesList(pt.Type == PropertyType.Choice || pt.Type == PropertyType.Extended || pt.Type == PropertyType.MultipleExtended);
            if ((extUserControl1 is ChaptersList)) (extUserControl1 as ChaptersList).SetObject(pt);
        }

        public void UpdatePropControls()
        {
            pt = null;
            // Uses the property's own template when there is one; otherwise it builds a detached
            // Text template in a fixed default category, which no AdditionalProperty holds until
            // SavePropertyTemplate attaches it.
            if (property != null && property.PropertyTemplate != null)
            {
                pt = property.PropertyTemplate;
            }
            else
            {
                pt = new PropertyTemplate();
                pt.Type = PropertyType.Text;
                pt.Category = "Дополнительные";
            }
            this.propertyTextBox5.SetObject(pt);
            this.propertyTextBoxType.SetObject(pt);
            this.propertyTextBox1.SetObject(pt);
            this.propertyTextBox2.SetObject(pt);
            this.propertyTextBox3.SetObject(pt);
            propertyTextBoxType.Refresh();
            propertyTextBox5.Refresh();
        }
        void AdditionalProperty_Changed(object sender, EventArgs e)
        {
            SavePropertyTemplate();
            if (AdditionalPropertyChanged != null) AdditionalPropertyChanged(this, EventArgs.Empty);
        }
        void AdditionalPropertyName_Changed(object sender, EventArgs e)
        {
            SavePropertyTemplate();
            if (AdditionalPropertyChanged != null) AdditionalPropertyChanged(this, EventArgs.Empty);
        }
        void propertyTextBoxType_Changed(object sender, EventArgs e)
        {
            // Allowed values from the previous type are dropped, so they do not carry over into
            // the new one.
            pt.DefaultValues = null;
            bool isRebuid = false;
            StringsList sl = (extUserControl1 as StringsList);
            ChaptersList cl = (extUserControl1 as ChaptersList);
            // Keeps the current list if its kind already fits the type; otherwise it unhooks,
            // removes and disposes it before building the other kind.
            if (pt.Type == PropertyType.Choice || pt.Type == PropertyType.Extended || pt.Type == PropertyType.MultipleExtended)
            {
                if (cl == null)
                {
                    if (sl != null)
                    {
                        sl.Changed -= stringsList_Changed;
                        Controls.Remove(extUserControl1);
                        extUserControl1.Dispose();
                        sl = null;
                    }
                    extUserControl1 = cl = new ChaptersList();
                    cl.Changed += chaptersList_Changed;
                    isRebuid = true;
                }
            }
            else
            {
                if (sl == null)
                {
                    if (cl != null)
                    {
                        cl.Changed -= chaptersList_Changed;
                        Controls.Remove(extUserControl1);
                        extUserControl1.Dispose();
                        cl = null;
                    }
                    extUserControl1 = sl = new StringsList();
                    (extUserControl1 as StringsList).Caption = "Варианты значений:";
                    sl.Changed += stringsList_Changed;
                    isRebuid = true;
                }
                else sl.Value = "";
            }
            if (isRebuid)
            {
                // Places the list between the type field (top 152, height 40) and the value field
                // (top 309). With the default width 445, the width is 445 - 31 = 414, the same as
                // the text boxes.
                extUserControl1.Location = new System.Drawing.Point(14, 208);
                extUserControl1.Name = "extUserControl1";
                extUserControl1.Size = new Size(Size.Width - 31, 95);
                extUserControl1.TabIndex = 6;
                Controls.Add(extUserControl1);
                extUserControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            }
            if (cl != null)
            {
                cl.PropName = "PropertyChapters";
                cl.SetObject(pt);
            }

            if (Property != null)
            {
                // Passes the current value as text to the retyped template and stores the result
                // back, so Property.Value follows the new type.
                object val = pt.GetValue(Convert.ToString(Property.Value), true);
                Property.Value = val;
            }

            SavePropertyTemplate();
        }
        void stringsList_Changed(object sender, EventArgs e)
        {
            // Keeps the template's DefaultValues in step with the text typed into the
            // allowed-values list.
            pt.DefaultValues = (extUserControl1 as StringsList).Value;
        }
        /// <summary>
        /// Adds the values list: a ChaptersList of linked sections, or a StringsList of allowed values.
        /// </summary>
        private void AddValuesList(bool useChapters)
        {
            if (useChapters)
            {
                extUserControl1 = new ChaptersList();
                ((extUserControl1 as ChaptersList)).Changed += chaptersList_Changed;
            }
            else
            {
                extUserControl1 = new StringsList();
                ((extUserControl1 as StringsList)).Caption = "Варианты значений:";
                (extUserControl1 as StringsList).Changed += stringsList_Changed;
            }
            extUserControl1.Location = new System.Drawing.Point(14, 208);
            extUserControl1.Name = "extUserControl1";
            extUserControl1.Size = new Size(Size.Width - 31, 95);
            extUserControl1.TabIndex = 6;
            Controls.Add(extUserControl1);
            extUserControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);          
        }

        /// <summary>
        /// Makes the values list match the current template's type and binds it to that template.
        /// </summary>
        private void RebindValuesList()
        {
            bool useChapters = pt.Type == PropertyType.Choice || pt.Type == PropertyType.Extended || pt.Type == PropertyType.MultipleExtended;
            // Rebuilds only when the list kind differs from what the type needs; a matching list
            // is reused and just rebound below.
            if (useChapters != (extUserControl1 is ChaptersList))
            {
                if (extUserControl1 is ChaptersList) (extUserControl1 as ChaptersList).Changed -= chaptersList_Changed;
                else if (extUserControl1 is StringsList) (extUserControl1 as StringsList).Changed -= stringsList_Changed;
                Controls.Remove(extUserControl1);
                extUserControl1.Dispose();
                AddValuesList(useChapters);
            }
            ChaptersList cl = extUserControl1 as ChaptersList;
            StringsList sl = extUserControl1 as StringsList;
            if (cl != null)
            {
                cl.PropName = "PropertyChapters";
                cl.SetObject(pt);
            }
            else if (sl != null)
            {
                // The handler is detached while loading, so filling the list from pt.DefaultValues
                // does not run stringsList_Changed and write the value back.
                sl.Changed -= stringsList_Changed;
                sl.Value = Convert.ToString(pt.DefaultValues);
                sl.Changed += stringsList_Changed;
            }
        }
        void chaptersList_Changed(object sender, EventArgs e)
        {
        }
        void SavePropertyTemplate()
        {
            // On the first edit in add mode, wraps the detached template in a new
            // AdditionalProperty. The field is written directly, so the Property setter's
            // rebinding and event do not run.
            if (Property == null)
            {
                property = new AdditionalProperty();
                property.PropertyTemplate = pt;
            }
            // Now property holds pt, so this keeps the same template and only rebinds the text
            // boxes to it.
            UpdatePropControls();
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
        /// Lays out the fields top to bottom: category, name, caption and type, then the hidden
        /// value field at 309, leaving room at 208 for the values list. The name field is wired to
        /// AdditionalPropertyName_Changed, the type field to propertyTextBoxType_Changed, and the
        /// rest to AdditionalProperty_Changed.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyTextBox1 = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBox2 = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBox3 = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBoxType = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBox5 = new Calculation.BaseControls.PropertyTextBox();
            this.extUserControl1 = null;
            this.SuspendLayout();
            // 
            // propertyTextBox1
            // 
            this.propertyTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox1.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox1.Location = new System.Drawing.Point(14, 60);
            this.propertyTextBox1.Name = "propertyTextBox1";
            this.propertyTextBox1.PropName = "Name";
            this.propertyTextBox1.Size = new System.Drawing.Size(414, 40);
            this.propertyTextBox1.TabIndex = 1;
            this.propertyTextBox1.Changed += new System.EventHandler(this.AdditionalPropertyName_Changed);
            // 
            // propertyTextBox2
            // 
            this.propertyTextBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox2.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox2.Location = new System.Drawing.Point(14, 106);
            this.propertyTextBox2.Name = "propertyTextBox2";
            this.propertyTextBox2.PropName = "Caption";
            this.propertyTextBox2.Size = new System.Drawing.Size(414, 40);
            this.propertyTextBox2.TabIndex = 2;
            this.propertyTextBox2.Changed += new System.EventHandler(this.AdditionalProperty_Changed);
            // 
            // propertyTextBox3
            // 
            this.propertyTextBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyTextBox3.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox3.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox3.Location = new System.Drawing.Point(14, 309);
            this.propertyTextBox3.Name = "propertyTextBox3";
            this.propertyTextBox3.PropName = "Value";
            this.propertyTextBox3.Size = new System.Drawing.Size(414, 40);
            this.propertyTextBox3.TabIndex = 5;
            this.propertyTextBox3.Visible = false;
            this.propertyTextBox3.Changed += new System.EventHandler(this.AdditionalProperty_Changed);
            // 
            // propertyTextBoxType
            // 
            this.propertyTextBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyTextBoxType.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBoxType.Location = new System.Drawing.Point(14, 152);
            this.propertyTextBoxType.Name = "propertyTextBox4";
            this.propertyTextBoxType.PropName = "Type";
            this.propertyTextBoxType.Size = new System.Drawing.Size(414, 40);
            this.propertyTextBoxType.TabIndex = 3;
            this.propertyTextBoxType.Changed += new System.EventHandler(this.propertyTextBoxType_Changed);
            // 
            // propertyTextBox5
            // 
            this.propertyTextBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyTextBox5.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox5.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox5.Location = new System.Drawing.Point(14, 14);
            this.propertyTextBox5.Name = "propertyTextBox5";
            this.propertyTextBox5.PropName = "Category";
            this.propertyTextBox5.Size = new System.Drawing.Size(414, 40);
            this.propertyTextBox5.TabIndex = 0;
            this.propertyTextBox5.Changed += new System.EventHandler(this.AdditionalProperty_Changed);
            // 
            // AdditionalPropertyEditor
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.extUserControl1);
            this.Controls.Add(this.propertyTextBox5);
            this.Controls.Add(this.propertyTextBoxType);
            this.Controls.Add(this.propertyTextBox3);
            this.Controls.Add(this.propertyTextBox2);
            this.Controls.Add(this.propertyTextBox1);
            this.Name = "AdditionalPropertyEditor";
            this.Size = new System.Drawing.Size(445, 368);
            this.ResumeLayout(false);
        }
    }
}
