/*
 * Edits a Coefficient held in Objects[0]. Text boxes are set up with PropName Name, Caption and
 * Value, and a type box and a chapters list are bound to one property template, pt.
 * OnAfterSetObjects takes pt from the coefficient's linked property, or builds a new String-typed
 * template when there is none. Edits in either template control run SavePropertyTemplate, which
 * raises Changed and refreshes the controls.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;

#endregion

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class CoefEditor : FormUserControl
    {
        /// <summary>
        /// Set in OnAfterSetObjects, so SavePropertyTemplate needs that call to have run first.
        /// </summary>
        private PropertyTemplate pt;
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
        private FormTextBox formTextBox3;
        private Configurator.Controls.ChaptersList PropertyChaptersList;
        private PropertyTextBox propertyTextBox4;
        private IContainer components = null;

        public CoefEditor()
        {
            InitializeComponent();
        }

        public override void OnAfterSetObjects()
        {
            base.OnAfterSetObjects();
            Coefficient coef = this.Objects[0] as Coefficient;
            pt = null;
            if (coef.Property != null)
            {
                pt = coef.Property.PropertyTemplate;
            }
            else
            {
                pt = new PropertyTemplate();
                pt.Type = PropertyType.String;
            }

            propertyTextBox4.SetObject(pt);
            PropertyChaptersList.SetObject(pt);
            // The chapters list only applies to Chapter, Book and BookList templates.
            PropertyChaptersList.Visible = pt.Type == PropertyType.Chapter || pt.Type == PropertyType.Book || pt.Type == PropertyType.BookList;
        }

        private void PropertyChaptersList_Changed(object sender, EventArgs e)
        {
            
            SavePropertyTemplate();
        }

        private void propertyTextBox4_Changed(object sender, EventArgs e)
        {
            Coefficient coef = this.Objects[0] as Coefficient;
            if (coef.Property != null)
            {
                // Re-converts the value, as a string, through the linked template, so it follows
                // the type just edited.
                object v = coef.Property.PropertyTemplate.GetValue(Convert.ToString(coef.Value), true);
                coef.Value = v;
            }
            
            SavePropertyTemplate();
        }

        private void SavePropertyTemplate()
        {
            Coefficient coef = this.Objects[0] as Coefficient;
            // Only a coefficient without a linked property keeps pt as its own template.
            if (coef.Property == null)
            {
                pt.Name = "CoefficientPropertyTemplate";
                coef.PropertyTemplate = pt;
            }
            OnChanged();
            UpdateControls();
        }

        public override void Save()
        {           
            base.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.formTextBox1 = new FormTextBox();
            this.formTextBox2 = new FormTextBox();
            this.formTextBox3 = new FormTextBox();
            this.PropertyChaptersList = new Configurator.Controls.ChaptersList();
            this.propertyTextBox4 = new PropertyTextBox();
            this.SuspendLayout();
            this.formTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox1.EnabledEditor = true;
            this.formTextBox1.Hidded = false;
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox1.Location = new System.Drawing.Point(14, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropertyImage = null;
            this.formTextBox1.PropName = "Name";
            this.formTextBox1.SetOnChange = false;
            this.formTextBox1.Size = new System.Drawing.Size(414, 40);
            this.formTextBox1.TabIndex = 0;
            this.formTextBox1.VisibleEditor = true;
            this.formTextBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox2.EnabledEditor = true;
            this.formTextBox2.Hidded = false;
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox2.Location = new System.Drawing.Point(14, 60);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropertyImage = null;
            this.formTextBox2.PropName = "Caption";
            this.formTextBox2.SetOnChange = false;
            this.formTextBox2.Size = new System.Drawing.Size(414, 40);
            this.formTextBox2.TabIndex = 1;
            this.formTextBox2.VisibleEditor = true;
            this.formTextBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox3.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox3.EnabledEditor = true;
            this.formTextBox3.Hidded = false;
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox3.Location = new System.Drawing.Point(14, 106);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropertyImage = null;
            this.formTextBox3.PropName = "Value";
            this.formTextBox3.SetOnChange = false;
            this.formTextBox3.Size = new System.Drawing.Size(414, 40);
            this.formTextBox3.TabIndex = 2;
            this.formTextBox3.VisibleEditor = true;
            this.PropertyChaptersList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.PropertyChaptersList.Chapters = null;
            this.PropertyChaptersList.Location = new System.Drawing.Point(14, 199);
            this.PropertyChaptersList.MinimumSize = new System.Drawing.Size(200, 95);
            this.PropertyChaptersList.Name = "PropertyChaptersList";
            this.PropertyChaptersList.PropName = "PropertyChapters";
            this.PropertyChaptersList.Size = new System.Drawing.Size(414, 95);
            this.PropertyChaptersList.TabIndex = 28;
            this.PropertyChaptersList.Changed += new EventHandler(this.PropertyChaptersList_Changed);
            this.propertyTextBox4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyTextBox4.LabelPosition = PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox4.Location = new System.Drawing.Point(14, 162);
            this.propertyTextBox4.Name = "propertyTextBox4";
            this.propertyTextBox4.PropName = "Type";
            this.propertyTextBox4.Size = new System.Drawing.Size(414, 20);
            this.propertyTextBox4.TabIndex = 27;
            this.propertyTextBox4.Changed += new EventHandler(this.propertyTextBox4_Changed);
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.PropertyChaptersList);
            this.Controls.Add(this.propertyTextBox4);
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.MinimumDialogSize = new System.Drawing.Size(469, 427);
            this.Name = "CoefEditor";
            this.Size = new System.Drawing.Size(469, 427);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
