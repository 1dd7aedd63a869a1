/*
 * Provides two editors for multi-valued properties. MultivalueGridEditorControl only hosts a
 * FormObjectGrid that fills it. MultivalueEditorControl takes an IMultiValue through SetObject,
 * which builds a hidden temporary chapter holding a single-value copy of the property template.
 * UpdateControls then turns each entry of Instance.Values into a row of that chapter and shows the
 * rows in the grid. The add, remove, up and down buttons change Instance by position and then call
 * UpdateControls rather than editing rows in place, while cell edits are written back through
 * ValueChanged. SetObject must run before any rows can be made, because rows come from its
 * chapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;

namespace Calculation.Controls
{
    /// <summary>
    /// Wraps a FormObjectGrid docked to fill the whole control; the designer part only sets
    /// scaling, name and size.
    /// </summary>
    public class MultivalueGridEditorControl : UserControl
    {
        private IxsafenListBox ixsafenListBox1;
        private IxsafenListBox ixsafenListBox2;
        private System.ComponentModel.IContainer components = null;

        public MultivalueGridEditorControl()
        {
            this.InitializeComponent();
            var f = new Calculation.Controls.FormsDesigner.Controls.FormObjectGrid();
            f.Dock = DockStyle.Fill;
            this.Controls.Add(f);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MultivalueGridEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MultivalueGridEditorControl";
            this.Size = new System.Drawing.Size(612, 294);
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Edits an IMultiValue by showing each value as one row of a temporary chapter with a single
    /// property named "Property". Row order follows the order of Instance.Values.
    /// </summary>
    public class MultivalueEditorControl : UserControl
	{
        private string formName;
        /// <summary>
        /// The multivalue being edited, which stays null until SetObject runs; UpdateControls then
        /// shows no rows, and UpdateStatus disables every button.
        /// </summary>
        private IMultiValue Instance = null;
        /// <summary>
        /// The temporary chapter whose CreateObject makes each grid row; SetObject replaces it on
        /// every call.
        /// </summary>
        ChapterElement chapter = null;

        private IxsafenListBox ixsafenListBox1;
        private IxsafenPanel ixsafenPanel1;
        private IxsafenPanel ixsafenPanel2;
        private IxsafenListBox ixsafenListBox2;
        private IxsafenButton bDown;
        private IxsafenButton bUp;
        private IxsafenButton bRemove;
        private IxsafenButton bAdd;
        private ObjectsGridView ixsafenEditableListBox;
        private System.ComponentModel.IContainer components = null;

        public MultivalueEditorControl()
		{
			this.InitializeComponent();
            // These override the designer settings; the filter is built in UpdateControls instead
            // of being loaded.
            this.ixsafenEditableListBox.FilterAutoload = false;
            this.ixsafenEditableListBox.EnableGroup = false;
            this.ixsafenEditableListBox.EnableEditing = true;
        }
        public string FormName
        {
            get
            {
                return formName;
            }
            set
            {
                this.formName = value;
            }
        }
        /// <summary>
        /// Opens a modal card for the first selected row when that row is an ObjectBase. ShowDialog
        /// blocks, so the grid is rebuilt only after the card closes and then shows any changes
        /// made in it.
        /// </summary>
        private void bCard_Click(object sender, EventArgs e)
        {
            ObjectBase baseObject = this.ixsafenEditableListBox.Selected.First as ObjectBase;
            if (baseObject != null)
            {

                Calculation.Controls.Dialogs.CardForm form = new Controls.Dialogs.CardForm() { CurrentObject = baseObject };
                form.ShowDialog();
            }
            this.UpdateControls();
        }

        private void ixsafenEditableListBox_Changed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Dictionary-object types take their new values from a selection dialog limited to the
        /// template's chapters. Other types get one empty entry.
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            if ((Instance.PropertyType == PropertyType.DictObject) || (Instance.PropertyType == PropertyType.DictObjectsList))
            {
                // With no chapters to pick from, nothing is added and the grid is not refreshed.
                if (Instance.PropertyTemplate.PropertyChapters.Count > 0)
                {
                    ObjectBaseList sel = API.SelectObjects(Instance.PropertyTemplate.PropertyChapters, "");
                    // A null selection adds nothing but still refreshes.
                    if (sel != null)
                    {
                        foreach (var obj in sel)
                        {
                            // Objects are appended in the order the selection returns them, so
                            // they become the last rows.
                            Instance.AddValue(obj);
                        }
                    }
                    UpdateControls();
                }
            }
            else
            {
                // Other property types get an empty value for the user to fill in the grid.
                Instance.AddValue(null);
                UpdateControls();
            }
        }

        /// <summary>
        /// Needs the chapter built by SetObject; until then chapter is null. The value is stored
        /// under the "Property" key that the cloned template and the grid column use.
        /// </summary>
        private Row CreateObject(object value)
        {
            var result = chapter.CreateObject() as Row;
            result["Property"] = value;
            return result;
        }
        private void SetValue(int index,object value)
        {
            // Pads the source with empty rows up to the index; index 3 on a one-row source adds
            // three rows.
            while (this.ixsafenEditableListBox.RowSource.Count < index + 1)
            {
                this.ixsafenEditableListBox.RowSource.Add(CreateObject(null));
            }
            ((Row)this.ixsafenEditableListBox.RowSource[index])["Property"] = value;

        }
        private void SetValue(Row row, object value)
        {
            row["Property"] = value;
        }

        private object GetValue(Row row)
        {
            return row["Property"];
        }
        internal void SetObject(IMultiValue obj)
        {
            try
            {
                this.Instance = obj;
                // Each call makes a new chapter with a fresh id, so rows built for an earlier
                // object do not share its chapter.
                chapter = new ChapterElement();
                chapter.ViewIndex = 0;
                chapter.Type = "Object";
                chapter.ObjectId = Guid.NewGuid();
                chapter.SetFlag(ObjectFlags.fHideInExplorer);
                // Requires Part.ActivePart to be set.
                chapter.ParentChapter = Part.ActivePart.Config.AllChapters;
                chapter.Part = Part.ActivePart;
                // Changes are made on a clone, not on Instance.PropertyTemplate. Setting
                // MultiValue to false makes each row hold one value, and the name matches the
                // "Property" key used by the row accessors and the grid column.
                PropertyTemplate t = Instance.PropertyTemplate.Clone() as PropertyTemplate;
                t.MultiValue = false;
                t.Name = "Property";
                chapter.Properties.Add(t);
                UpdateControls();
            }
            finally
            {
            }
        }
        private void UpdateStatus()
        {
            // Add depends only on whether an object is set, not on the selection.
            bAdd.Enabled = Instance != null;
            if ((this.Instance != null) && (this.ixsafenEditableListBox.Selected.Count > 0))
            {
                bRemove.Enabled = this.ixsafenEditableListBox.Selected.Count > 0;
                // A row's position in the row source equals its value index, because
                // UpdateControls adds rows in the order of Values.
                int index = this.ixsafenEditableListBox.RowSource.IndexOf(this.ixsafenEditableListBox.Selected.First);

                // Down is disabled on the last row and Up on the first.
                bDown.Enabled = (index == this.ixsafenEditableListBox.RowSource.Count - 1) ? false : true;
                bUp.Enabled = index != 0;
            }
            else
            {
                bRemove.Enabled = false;
                bDown.Enabled = false;
                bUp.Enabled = false;
            }
        }
        public void UpdateControls() 
        {
            // The filter and rows are rebuilt on every call, so row objects from an earlier call
            // are no longer in RowSource.
            this.ixsafenEditableListBox.Filter = new BaseObjectLinkColumnFilter();
            this.ixsafenEditableListBox.Filter.VisibleFields.Add(new Prop("Property", "Значение",false) { Width = 1.0 });
            this.ixsafenEditableListBox.Filter.ColumnsWidths["Property.O"] = 1.0;
            if (this.Instance != null)
            {
                ObjectBaseList rows = new Database.ObjectBaseList();
                foreach (var r in this.Instance.Values)
                {
                    rows.Add(CreateObject(r));
                }
                this.ixsafenEditableListBox.RowSource = rows;
            }
            else
            {
                this.ixsafenEditableListBox.RowSource = null;
            }
            UpdateStatus();
        }

        /// <summary>
        /// Removes only the first selected row's value, even though the grid allows multi-select.
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            // UpdateStatus enables this button only while something is selected, so there is a
            // selected row here.
            int index = this.ixsafenEditableListBox.RowSource.IndexOf(this.ixsafenEditableListBox.Selected.First);
            Instance.RemoveValueAt(index);
            this.UpdateControls();
        }

        private void bDown_Click(object sender, EventArgs e)
        {
            int index = this.ixsafenEditableListBox.RowSource.IndexOf(this.ixsafenEditableListBox.Selected.First);
            // The value is read before removal. Example: values [a, b, c] at index 0 become [b,
            // c], then [b, a, c].
            object val = GetValue(this.ixsafenEditableListBox.SelectedObject as Row);
            Instance.RemoveValueAt(index);
            Instance.InsertValue(val, index + 1);
            this.UpdateControls();
            // The rebuild replaces all rows, so the selection is set again to the moved value's
            // new position.
            this.ixsafenEditableListBox.SelectedHandle = index + 1;
        }

        private void bUp_Click(object sender, EventArgs e)
        {
            // Up is disabled on the first row, so index - 1 is never negative when this runs from
            // the button.
            int index = this.ixsafenEditableListBox.RowSource.IndexOf(this.ixsafenEditableListBox.SelectedObject);
            object val = GetValue(this.ixsafenEditableListBox.SelectedObject as Row);
            Instance.RemoveValueAt(index);
            // Example: values [a, b, c] at index 2 become [a, b], then [a, c, b].
            Instance.InsertValue(val, index -1 );
            this.UpdateControls();
            this.ixsafenEditableListBox.SelectedHandle = index - 1;
        }
        /// <summary>
        /// Raised only through OnChanged, with this control as the sender.
        /// </summary>
        public event EventHandler Changed;
        public void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
        /// <summary>
        /// Runs after a grid cell is edited; the new value is read from the edited row itself
        /// rather than from the event data.
        /// </summary>
        private void ixsafenEditableListBox_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            object val = GetValue(e.Object as Row);
            int index = this.ixsafenEditableListBox.RowSource.IndexOf(e.Object);
            // Writes the edited cell back at the row's position, relying on the rows matching the
            // order of Values.
            this.Instance.SetValue(val, index);
        }

        /// <summary>
        /// Keeps the enabled state of Remove, Up and Down in step with the current row.
        /// </summary>
        private void ixsafenEditableListBox_SelectionChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            this.ixsafenEditableListBox.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks Add, Remove, Up and Down from the top of a narrow right-hand panel in 22-pixel
        /// steps, and lets the grid fill the rest. The constructor later overrides the grid's
        /// FilterAutoload and EnableGroup settings made here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultivalueEditorControl));
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.bDown = new Calculation.BaseControls.IxsafenButton();
            this.bUp = new Calculation.BaseControls.IxsafenButton();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenEditableListBox = new Calculation.Controls.ObjectsGridView();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenEditableListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.bDown);
            this.ixsafenPanel1.Controls.Add(this.bUp);
            this.ixsafenPanel1.Controls.Add(this.bRemove);
            this.ixsafenPanel1.Controls.Add(this.bAdd);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.ixsafenPanel1.Location = new System.Drawing.Point(348, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(28, 248);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // bDown
            // 
            this.bDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bDown.Image = ((System.Drawing.Image)(resources.GetObject("bDown.Image")));
            this.bDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.bDown.Location = new System.Drawing.Point(3, 68);
            this.bDown.Name = "bDown";
            this.bDown.Size = new System.Drawing.Size(22, 22);
            this.bDown.TabIndex = 5;
            this.bDown.Text = "ixsafenButton1";
            this.bDown.Click += new System.EventHandler(this.bDown_Click);
            // 
            // bUp
            // 
            this.bUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bUp.Image = ((System.Drawing.Image)(resources.GetObject("bUp.Image")));
            this.bUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.bUp.Location = new System.Drawing.Point(3, 46);
            this.bUp.Name = "bUp";
            this.bUp.Size = new System.Drawing.Size(22, 22);
            this.bUp.TabIndex = 5;
            this.bUp.Text = "ixsafenButton1";
            this.bUp.Click += new System.EventHandler(this.bUp_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Image = ((System.Drawing.Image)(resources.GetObject("bRemove.Image")));
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.bRemove.Location = new System.Drawing.Point(3, 24);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 5;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.Image = ((System.Drawing.Image)(resources.GetObject("bAdd.Image")));
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.bAdd.Location = new System.Drawing.Point(3, 2);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.ixsafenEditableListBox);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(348, 248);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // ixsafenEditableListBox
            // 
            this.ixsafenEditableListBox.AsyncMode = false;
            this.ixsafenEditableListBox.AutoFilter = false;
            this.ixsafenEditableListBox.CheckedHandles = new int[0];
            this.ixsafenEditableListBox.CheckedObjects = new object[0];
            this.ixsafenEditableListBox.Comparer = null;
            this.ixsafenEditableListBox.CreateCheckColumn = false;
            this.ixsafenEditableListBox.CreateStatusColumn = true;
            this.ixsafenEditableListBox.CreateTypeColumn = true;
            this.ixsafenEditableListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenEditableListBox.EnableEditing = true;
            this.ixsafenEditableListBox.EnableGroup = true;
            this.ixsafenEditableListBox.EnableMultiEdit = false;
            this.ixsafenEditableListBox.ExternalEvents = false;
            this.ixsafenEditableListBox.FilterAutoload = true;
            this.ixsafenEditableListBox.FilterChapter = null;
            this.ixsafenEditableListBox.FilterName = "";
            this.ixsafenEditableListBox.KeyColumnName = "";
            this.ixsafenEditableListBox.Location = new System.Drawing.Point(0, 0);
            this.ixsafenEditableListBox.LockFilter = false;
            this.ixsafenEditableListBox.MultiSelect = true;
            this.ixsafenEditableListBox.MultiSelectionEditingHelper = null;
            this.ixsafenEditableListBox.Name = "ixsafenEditableListBox";
            this.ixsafenEditableListBox.PlainGrid = false;
            this.ixsafenEditableListBox.PopupMenu = null;
            this.ixsafenEditableListBox.RowsMultiEdit = true;
            this.ixsafenEditableListBox.SelectedHandle = -1;
            this.ixsafenEditableListBox.SelectedHandles = new int[0];
            this.ixsafenEditableListBox.SelectedObject = null;
            this.ixsafenEditableListBox.SelectedObjects = new object[0];
            this.ixsafenEditableListBox.SelectionInOrder = false;
            this.ixsafenEditableListBox.SetNodesStyle = true;
            this.ixsafenEditableListBox.Size = new System.Drawing.Size(348, 248);
            this.ixsafenEditableListBox.TabIndex = 1;
            this.ixsafenEditableListBox.UseCachedObject = false;
            this.ixsafenEditableListBox.SelectionChanged += new System.EventHandler(this.ixsafenEditableListBox_SelectionChanged);
            this.ixsafenEditableListBox.ValueChanged += new Calculation.Controls.ValueChangedEventHandler(this.ixsafenEditableListBox_ValueChanged);
            this.ixsafenEditableListBox.Changed += new System.EventHandler(this.ixsafenEditableListBox_Changed);
            // 
            // MultivalueEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "MultivalueEditorControl";
            this.Size = new System.Drawing.Size(376, 248);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenEditableListBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
