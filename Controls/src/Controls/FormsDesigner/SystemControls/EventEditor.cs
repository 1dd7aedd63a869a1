/*
 * Builds an editor panel whose child controls bind by PropName to fields of the edited object,
 * plus a link grid limited to the Users link template. The constructor runs InitializeComponent
 * first, then replaces the grid's filter name and filter object, and only then sets the visible
 * columns on that new filter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database.Filters;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Configurator.Controls;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    /// <summary>
    /// Event editor panel. Each child control is bound by PropName to a field of the edited event,
    /// and the grid at the bottom lists linked objects of the Users link template.
    /// </summary>
    public class EventEditor : FormUserControl
    {
        private FormTextBox formTextBox7;
        private FormTextBox formTextBox9;
        private FormTextBox formTextBox15;
        private FormulaControlScript formulaControl2;
        private FormCheckBox formCheckBox1;
        private FormTextBox formTextBox3;
        /// <summary>
        /// Grid of linked objects; the designer allows multi-select and shows only the AddRow and
        /// RemoveLink commands.
        /// </summary>
        private FormLinkGridTree formLinkGridTree1;
        private IContainer components = null;

        public EventEditor()
        {
            InitializeComponent();
            // The filter has to be set up in code after InitializeComponent, because the designer
            // sets FilterName to an empty string and FilterBody to null.
            formLinkGridTree1.FilterName = "EventEditorFilter";
            formLinkGridTree1.Tree.Filter = new ObjectLinkColumnFilter();
            // Every column of the linked-object grid is listed here, each with the flag false: Id,
            // user name, name, and the creation and change times.
            List<Prop> vFields = new List<Prop>();
            vFields.Add(new Prop("Id", false));
            vFields.Add(new Prop("UserName", false));
            vFields.Add(new Prop("Name", false));
            vFields.Add(new Prop("CreationTime", false));
            vFields.Add(new Prop("ChangedTime", false));
            // Assigned after the filter is replaced; set earlier, the columns would go to the
            // filter being discarded.
            formLinkGridTree1.Tree.Filter.VisibleFields = vFields;          
        }
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so this branch is skipped; the
            // child controls are disposed by base.Dispose through the Controls collection.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.formTextBox7 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formTextBox9 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formTextBox15 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formulaControl2 = new FormulaControlScript(); ;
            this.formCheckBox1 = new Calculation.Controls.FormsDesigner.Controls.FormCheckBox();
            this.formTextBox3 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formLinkGridTree1 = new Calculation.Controls.FormsDesigner.Controls.FormLinkGridTree();
            this.SuspendLayout();
            // 
            // formTextBox7
            // 
            this.formTextBox7.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.formTextBox7.BackColor = Color.Transparent;
            this.formTextBox7.EnabledEditor = true;
            this.formTextBox7.Hidded = false;
            this.formTextBox7.Index = 0;
            this.formTextBox7.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
            this.formTextBox7.Location = new System.Drawing.Point(16, 65);
            this.formTextBox7.Name = "formTextBox7";
            this.formTextBox7.PropertyImage = null;
            this.formTextBox7.PropName = "MessageCaption";
            this.formTextBox7.SetOnChange = false;
            this.formTextBox7.Size = new System.Drawing.Size(871, 20);
            this.formTextBox7.TabIndex = 11;
            this.formTextBox7.VisibleEditor = true;
            // 
            // formTextBox9
            // 
            this.formTextBox9.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.formTextBox9.BackColor = Color.Transparent;
            this.formTextBox9.EnabledEditor = true;
            this.formTextBox9.Hidded = false;
            this.formTextBox9.Index = 0;
            this.formTextBox9.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
            this.formTextBox9.Location = new System.Drawing.Point(16, 12);
            this.formTextBox9.Name = "formTextBox9";
            this.formTextBox9.PropertyImage = null;
            this.formTextBox9.PropName = "Name";
            this.formTextBox9.SetOnChange = false;
            this.formTextBox9.Size = new System.Drawing.Size(871, 20);
            this.formTextBox9.TabIndex = 9;
            this.formTextBox9.VisibleEditor = true;

            // 
            // formTextBox15
            // 
            this.formTextBox15.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.formTextBox15.BackColor = Color.Transparent;
            this.formTextBox15.EnabledEditor = true;
            this.formTextBox15.Hidded = false;
            this.formTextBox15.Index = 0;
            this.formTextBox15.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
            this.formTextBox15.Location = new System.Drawing.Point(16, 38);
            this.formTextBox15.Name = "formTextBox15";
            this.formTextBox15.PropertyImage = null;
            this.formTextBox15.PropName = "Comment";
            this.formTextBox15.SetOnChange = false;
            this.formTextBox15.Size = new System.Drawing.Size(871, 20);
            this.formTextBox15.TabIndex = 12;
            this.formTextBox15.VisibleEditor = true;

            // 
            // formulaControl2
            // 
            this.formulaControl2.Hidded = false;
            this.formulaControl2.Location = new System.Drawing.Point(16, 117);
            this.formulaControl2.MultiName = false;
            this.formulaControl2.Name = "formulaControl2";
            this.formulaControl2.PropName = "ScriptName";
            this.formulaControl2.Size = new System.Drawing.Size(560, 44);
            this.formulaControl2.TabIndex = 13;
            // 
            // formCheckBox1
            // 
            this.formCheckBox1.BackColor = Color.Transparent;
            this.formCheckBox1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox1.ControlText = "PodrazdMode";
            this.formCheckBox1.Hidded = false;
            this.formCheckBox1.Index = 0;
            this.formCheckBox1.Location = new System.Drawing.Point(16, 167);
            this.formCheckBox1.Name = "formCheckBox1";
            this.formCheckBox1.PropIndex = -1;
            this.formCheckBox1.PropName = "PodrazdMode";
            this.formCheckBox1.Size = new System.Drawing.Size(259, 20);
            this.formCheckBox1.TabIndex = 14;
            // 
            // formTextBox3
            //
            this.formTextBox3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.formTextBox3.BackColor = Color.Transparent;
            this.formTextBox3.EnabledEditor = true;
            this.formTextBox3.Hidded = false;
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox3.Location = new Point(16, 91);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropertyImage = null;
            this.formTextBox3.PropName = "MessageText";
            this.formTextBox3.SetOnChange = false;
            this.formTextBox3.Size = new Size(871, 20);
            this.formTextBox3.TabIndex = 11;
            this.formTextBox3.VisibleEditor = true;

            // 
            // formLinkGridTree1
            // 
            this.formLinkGridTree1.AlwaysEdit = true;
            this.formLinkGridTree1.AutoCreate = false;
            this.formLinkGridTree1.AutoFilter = false;
            this.formLinkGridTree1.BackColor = Color.Transparent;
            this.formLinkGridTree1.Direction = System.ComponentModel.ListSortDirection.Ascending;
            this.formLinkGridTree1.EnableEditing = false;
            this.formLinkGridTree1.FilterBody = null;
            this.formLinkGridTree1.FilterName = "";
            this.formLinkGridTree1.Hidded = false;
            this.formLinkGridTree1.Index = 0;
            this.formLinkGridTree1.Location = new Point(16, 208);
            this.formLinkGridTree1.MultiSelect = true;
            this.formLinkGridTree1.Name = "formLinkGridTree1";
            this.formLinkGridTree1.NeedApply = false;
            this.formLinkGridTree1.RemoveWithObject = false;
            this.formLinkGridTree1.SetNewAsChild = false;
            this.formLinkGridTree1.ShowCreateDialog = true;
            this.formLinkGridTree1.ShowEmptyLinkTemplates = true;
            this.formLinkGridTree1.ShowLinkTemplates = true;
            this.formLinkGridTree1.ShowRow = false;
            this.formLinkGridTree1.Size = new Size(868, 259);
            this.formLinkGridTree1.SortChapters = true;
            this.formLinkGridTree1.SortName = "";
            this.formLinkGridTree1.TabIndex = 15;
            this.formLinkGridTree1.UseCachedObject = false;
            this.formLinkGridTree1.VisibleCommands = (VisibleLinkCommandEnum.AddRow | VisibleLinkCommandEnum.RemoveLink);
            this.formLinkGridTree1.VisibleLinkTemplates = "Users";
            // 
            // EventEditor
            // 
            this.Appearance.BackColor = Color.FromArgb(235, 236, 239);
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.formLinkGridTree1);
            this.Controls.Add(this.formCheckBox1);
            this.Controls.Add(this.formulaControl2);
            this.Controls.Add(this.formTextBox15);
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox7);
            this.Controls.Add(this.formTextBox9);
            this.MinimumDialogSize = new System.Drawing.Size(904, 502);
            this.Name = "EventEditor";
            this.Size = new System.Drawing.Size(904, 502);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
