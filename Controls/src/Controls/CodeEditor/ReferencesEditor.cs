/*
 * A dialog for editing a list of assembly paths, where the list box mirrors References entry for
 * entry and index for index. Selecting an entry loads it into the path box, and typing in that box
 * writes straight back to the same index. Entries can be added through a multi-select file dialog,
 * replaced through the box's browse button, deleted, or copied and pasted as one path per line.
 * The lockUpdate flag stops the path box's change event from writing back while UpdateSelected is
 * filling it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BaseControls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Service;

using Calculation.BaseControls;
using Calculation.Service;


namespace Calculation.Controls.CodeEditor
{
    /// <summary>
    /// Диалог выбора подключаемых сборок
    /// </summary>
    public class ReferencesEditor : IxsafenForm
    {
        /// <summary>
        /// The working list that every handler reads and writes; only the list-taking constructor
        /// or the References setter assigns it.
        /// </summary>
        List<string> references;

        private IxsafenPanel ixsafenPanel1;
        private IxsafenPanel ixsafenPanel2;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private DevExpress.XtraEditors.SimpleButton btDelete;
        private DevExpress.XtraEditors.SimpleButton btAdd;
        private DevExpress.XtraEditors.ButtonEdit bePath;
        private DevExpress.XtraEditors.ListBoxControl listBoxItems;
        private OKCancelBar okCancelBar1;
        private DevExpress.XtraEditors.SimpleButton bPaste;
        private DevExpress.XtraEditors.SimpleButton bCopy;

        private System.ComponentModel.IContainer components = null;

        public ReferencesEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Works on a copy of the given list, so the caller's list stays unchanged until it reads
        /// References back after the dialog closes.
        /// </summary>
        public ReferencesEditor(List<string> references)
        {
            InitializeComponent();

            this.references = new List<string>(references);
            UpdateList();

            // Selecting the first entry raises SelectedIndexChanged, which loads that path into
            // the path box and sets the button states.
            listBoxItems.SelectedIndex = 0;
        }

        public List<string> References
        {
            get { return references; }
            // Assigning does not call UpdateList, so the list box keeps its old items until the
            // next rebuild.
            set { references = value; }
        }

        private void alnezaListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelected();
        }

        void UpdateList()
        {
            // A full rebuild keeps list items in the same order and at the same indices as
            // References.
            listBoxItems.Items.Clear();
            listBoxItems.Items.AddRange(references.ToArray());
        }

        /// <summary>
        /// Set while UpdateSelected writes into the path box, so bePath_EditValueChanging does not
        /// write that text back into References.
        /// </summary>
        bool lockUpdate = false;

        void UpdateSelected()
        {
            if (lockUpdate)
                return;

            lockUpdate = true;

            // The path box is rewritten only when its text differs from the stored entry at the
            // selected index.
            if (listBoxItems.SelectedItem != null && bePath.Text != References[listBoxItems.SelectedIndex])
                bePath.Text = listBoxItems.SelectedItem.ToString();

            btDelete.Enabled = (listBoxItems.SelectedIndex != -1);
            // The browse button and Delete are enabled only while an item is selected;
            // bePath_ButtonClick also returns early with no selection.
            bePath.Properties.Buttons[0].Enabled = (listBoxItems.SelectedIndex != -1);

            lockUpdate = false;
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            // The dialog is shared, so this setting stays on after Add, and the browse button's
            // dialog also allows several files; bePath_ButtonClick reads only FileName from it.
            openFileDialog.Multiselect = true;
            
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string f in openFileDialog.FileNames)
                {
                    // Every chosen file goes through ApplicationOptions.CodePath before it is
                    // stored.
                    var path = ApplicationOptions.CodePath(f);

                    References.Add(path);

                    // The list is rebuilt once per chosen file. For example, with three files it
                    // is rebuilt three times, and the last selection lands on the third file.
                    UpdateList();

                    // Selecting the last entry raises SelectedIndexChanged, which loads the new
                    // path into the path box.
                    listBoxItems.SelectedIndex = References.Count - 1;
                }
            }
        }

        private void bDelete_Click(object sender, EventArgs e)
        {
            // Entries are removed by value, so with duplicate paths List.Remove drops the first
            // matching entry each time.
            foreach (int i in listBoxItems.SelectedIndices)
            {
                // The value is read from the list box at that index, so the removal matches the
                // displayed text.
                var value = Convert.ToString(listBoxItems.GetItemValue(i));

                References.Remove(value);
            }

            // Removing by value can shift later indices, so the items are rebuilt from References
            // rather than removed one by one.
            UpdateList();

            // On an emptied list this sets the selection to -1, which disables Delete and browse.
            listBoxItems.SelectedIndex = References.Count - 1;
        }

        private void bePath_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // Without a selection there is no index to write the typed text into.
            if (lockUpdate || listBoxItems.SelectedIndex == -1)
                return;

            // References and the list items must stay aligned by index, because UpdateSelected
            // compares the two at the same index.
            References[listBoxItems.SelectedIndex] = (string)e.NewValue;
            // The item is replaced in place rather than rebuilt, so the current selection is kept.
            listBoxItems.Items[listBoxItems.SelectedIndex] = (string)e.NewValue;

            UpdateSelected();
        }

        private void bePath_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (listBoxItems.SelectedIndex == -1)
                return;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                var file = openFileDialog.FileName;

                // This uses the same CodePath conversion as Add, so browsed and added paths are
                // stored in the same form.
                var path = ApplicationOptions.CodePath(file);

                // Both the stored entry and the displayed item are replaced at the same index to
                // keep them aligned.
                References[listBoxItems.SelectedIndex] = path;
                listBoxItems.Items[listBoxItems.SelectedIndex] = path;

                UpdateSelected();
            }
        }

        private void bCopy_Click(object sender, EventArgs e)
        {
            List<string> items = new List<string>();

            foreach (int i in listBoxItems.SelectedIndices)
            {
                var value = Convert.ToString(listBoxItems.GetItemValue(i));

                // Items follow the order of SelectedIndices, not the order in which they were
                // clicked.
                items.Add(value);
            }

            // Copies one path per line, the same format that paste splits with GetLines.
            string text = string.Join(Environment.NewLine, items);

            // With nothing selected the joined text is empty, and the clipboard is left as it was,
            // since Clipboard.SetText does not accept an empty string.
            if (string.IsNullOrEmpty(text))
                return;

            Clipboard.SetText(text);
        }

        private void bPaste_Click(object sender, EventArgs e)
        {
            string text = Clipboard.GetText();

            if (text == null)
                return;

            var list = text.GetLines();

            foreach (var p in list)
            {
                // Pasted lines are added as they are, without CodePath, and only when no identical
                // string is already present.
                if (!References.Contains(p))
                    References.Add(p);
            }

            UpdateList();

            // The last entry is selected even when every pasted line was already present, which
            // reloads the path box.
            listBoxItems.SelectedIndex = References.Count - 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ixsafenPanel1 = new IxsafenPanel();
            this.bPaste = new DevExpress.XtraEditors.SimpleButton();
            this.bCopy = new DevExpress.XtraEditors.SimpleButton();
            this.btDelete = new DevExpress.XtraEditors.SimpleButton();
            this.btAdd = new DevExpress.XtraEditors.SimpleButton();
            this.okCancelBar1 = new OKCancelBar();
            this.ixsafenPanel2 = new IxsafenPanel();
            this.bePath = new DevExpress.XtraEditors.ButtonEdit();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.listBoxItems = new DevExpress.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxItems)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.bPaste);
            this.ixsafenPanel1.Controls.Add(this.bCopy);
            this.ixsafenPanel1.Controls.Add(this.btDelete);
            this.ixsafenPanel1.Controls.Add(this.btAdd);
            this.ixsafenPanel1.Controls.Add(this.okCancelBar1);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 331);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(587, 45);
            this.ixsafenPanel1.TabIndex = 0;
            // 
            // bPaste
            // 
            this.bPaste.Location = new System.Drawing.Point(265, 12);
            this.bPaste.Name = "bPaste";
            this.bPaste.Size = new System.Drawing.Size(75, 23);
            this.bPaste.TabIndex = 2;
            this.bPaste.Text = "Вставить";
            this.bPaste.Click += new System.EventHandler(this.bPaste_Click);
            // 
            // bCopy
            // 
            this.bCopy.Location = new System.Drawing.Point(184, 12);
            this.bCopy.Name = "bCopy";
            this.bCopy.Size = new System.Drawing.Size(75, 23);
            this.bCopy.TabIndex = 2;
            this.bCopy.Text = "Копировать";
            this.bCopy.Click += new System.EventHandler(this.bCopy_Click);
            // 
            // btDelete
            // 
            this.btDelete.Location = new System.Drawing.Point(93, 12);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(75, 23);
            this.btDelete.TabIndex = 2;
            this.btDelete.Text = "Удалить";
            this.btDelete.Click += new System.EventHandler(this.bDelete_Click);
            // 
            // btAdd
            // 
            this.btAdd.Location = new System.Drawing.Point(12, 12);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(75, 23);
            this.btAdd.TabIndex = 2;
            this.btAdd.Text = "Добавить";
            this.btAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // okCancelBar1
            // 
            this.okCancelBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.okCancelBar1.Location = new System.Drawing.Point(0, 0);
            this.okCancelBar1.Name = "okCancelBar1";
            this.okCancelBar1.SetDefaultButtons = true;
            this.okCancelBar1.ShowAdd = false;
            this.okCancelBar1.ShowApply = false;
            this.okCancelBar1.Size = new System.Drawing.Size(587, 49);
            this.okCancelBar1.TabIndex = 3;
            this.okCancelBar1.YPos = -1;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.bePath);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(587, 45);
            this.ixsafenPanel2.TabIndex = 1;
            // 
            // bePath
            // 
            this.bePath.Location = new System.Drawing.Point(12, 12);
            this.bePath.Name = "bePath";
            this.bePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.bePath.Size = new System.Drawing.Size(389, 20);
            this.bePath.TabIndex = 0;
            this.bePath.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.bePath_ButtonClick);
            this.bePath.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.bePath_EditValueChanging);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Сборки |*.dll;*.exe";
            // 
            // listBoxItems
            // 
            this.listBoxItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxItems.Location = new System.Drawing.Point(0, 45);
            this.listBoxItems.Name = "listBoxItems";
            this.listBoxItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxItems.Size = new System.Drawing.Size(587, 286);
            this.listBoxItems.TabIndex = 2;
            this.listBoxItems.SelectedIndexChanged += new System.EventHandler(this.alnezaListBox1_SelectedIndexChanged);
            // 
            // ReferencesEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(587, 376);
            this.Controls.Add(this.listBoxItems);
            this.Controls.Add(this.ixsafenPanel2);
            this.Controls.Add(this.ixsafenPanel1);
            this.MinimumSize = new System.Drawing.Size(491, 403);
            this.Name = "ReferencesEditor";
            this.Text = "Подключаемые модули";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxItems)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
