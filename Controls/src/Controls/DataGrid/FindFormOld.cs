/*
 * A floating, always-on-top find dialog for the search text, the case and whole-word options and
 * the search direction, all kept in a shared FindReplaceManager. When the form is shown,
 * FromManager fills the history dropdown and the fields from the manager. The find button writes
 * the fields back through ToManager, runs the manager's Find behind a wait form, and then reloads
 * the fields. FormStorage restores the form's stored settings in the constructor and saves them
 * when it closes. The FindReplaceManager field must be assigned before the form is shown, because
 * both OnShown and FindNext read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Calculation.Controls.DataGrid
{
    public class FindFormOld : global::BaseControls.IxsafenForm
    {
        /// <summary>
        /// Never set inside this class; the code that creates the form supplies it before showing
        /// the form.
        /// </summary>
        internal FindReplaceManager FindReplaceManager;
        private IxsafenPanel alnezaPanel1;
        private Calculation.BaseControls.IxsafenCheckBox cbWord;
        private Calculation.BaseControls.IxsafenCheckBox cbRegistr;
        private Calculation.BaseControls.IxsafenButton bClose;
        private Calculation.BaseControls.IxsafenButton bFind;
        private Calculation.BaseControls.IxsafenLabel alnezaLabel1;
        private Calculation.BaseControls.IxsafenComboBox cbFind;
        private Calculation.BaseControls.IxsafenComboBox cbDirection;
        private System.ComponentModel.IContainer components = null;

        public FindFormOld()
        {
            InitializeComponent();

            // Runs after InitializeComponent so that whatever FormStorage restores goes over the
            // designer defaults.
            FormStorage.Load(this);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Fields are read here rather than in the constructor, so the manager may be assigned
            // between construction and Show.
            FromManager();
        }

        protected override void OnClosed(EventArgs e)
        {
            FormStorage.Save(this);

            base.OnClosed(e);
        }

        internal void FromManager()
        {
            // Clearing first keeps repeated calls, such as one after every FindNext, from
            // duplicating history entries.
            cbFind.Properties.Items.Clear();
            cbFind.Properties.Items.AddRange(FindReplaceManager.HistoryFind.ToArray());

            FindWhat = FindReplaceManager.FindWhat;
            MatchCase = FindReplaceManager.MatchCase;
            MatchWholeWord = FindReplaceManager.MatchWholeWord;
            SearchDirrection = FindReplaceManager.SearchDirrection;
        }

        internal void ToManager()
        {
            FindReplaceManager.Initialized = true;
            FindReplaceManager.FindWhat = FindWhat;
            FindReplaceManager.MatchCase = MatchCase;
            FindReplaceManager.MatchWholeWord = MatchWholeWord;
            FindReplaceManager.SearchDirrection = SearchDirrection;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal SearchDirrection SearchDirrection
        {
            get
            {
                // No selection (index -1) is reported as All; otherwise the index is cast straight
                // to the enum, so the order of the three cbDirection items must match the enum's
                // values, e.g. the second item gives (SearchDirrection)1.
                return cbDirection.SelectedIndex < 0 ? SearchDirrection.All : (SearchDirrection) cbDirection.SelectedIndex;
            }
            set
            {
                int index = (int) value;
                // Values outside the item range are ignored and the old selection stays; e.g. 5
                // with three items changes nothing.
                if (index >= 0 && index < cbDirection.Properties.Items.Count) cbDirection.SelectedIndex = index;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FindWhat
        {
            get { return cbFind.Text; }
            set { cbFind.Text = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool MatchCase
        {
            get { return cbRegistr.Checked; }
            set { cbRegistr.Checked = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool MatchWholeWord
        {
            get { return cbWord.Checked; }
            set { cbWord.Checked = value; }
        }

        public void FindNext()
        {
            Calculation.BaseControls.Wait.ShowWaitForm();
            // The dialog's values are pushed first, searched for in the manager's tree and then
            // read back, so the history list and fields show whatever the manager now holds.
            ToManager();
            // The second argument is a new IxsafenFindReplaceManager built on the shared one,
            // carrying the text and both match flags; the direction reaches the search only
            // through the shared manager set by ToManager.
            FindReplaceManager.Find(FindOperation.Find, new IxsafenFindReplaceManager(FindReplaceManager) { FindWhat = FindWhat, MatchCase = MatchCase, MatchWholeWord = MatchWholeWord });
            FromManager();
            Calculation.BaseControls.Wait.HideWaitForm();
        }

        private void bFind_Click(object sender, EventArgs e)
        {
            FindNext();
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            Close();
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
        /// cbDirection holds three fixed items whose positions are the indices SearchDirrection
        /// maps to; bClose is the CancelButton and returns DialogResult.Cancel, so Escape closes
        /// the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.alnezaPanel1 = new IxsafenPanel();
            this.cbDirection = new Calculation.BaseControls.IxsafenComboBox();
            this.cbFind = new Calculation.BaseControls.IxsafenComboBox();
            this.cbWord = new Calculation.BaseControls.IxsafenCheckBox();
            this.cbRegistr = new Calculation.BaseControls.IxsafenCheckBox();
            this.bClose = new Calculation.BaseControls.IxsafenButton();
            this.bFind = new Calculation.BaseControls.IxsafenButton();
            this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).BeginInit();
            this.alnezaPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDirection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFind.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbWord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRegistr.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // alnezaPanel1
            // 
            this.alnezaPanel1.Controls.Add(this.cbDirection);
            this.alnezaPanel1.Controls.Add(this.cbFind);
            this.alnezaPanel1.Controls.Add(this.cbWord);
            this.alnezaPanel1.Controls.Add(this.cbRegistr);
            this.alnezaPanel1.Controls.Add(this.bClose);
            this.alnezaPanel1.Controls.Add(this.bFind);
            this.alnezaPanel1.Controls.Add(this.alnezaLabel1);
            this.alnezaPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaPanel1.Location = new System.Drawing.Point(0, 0);
            this.alnezaPanel1.Name = "alnezaPanel1";
            this.alnezaPanel1.Size = new System.Drawing.Size(419, 103);
            this.alnezaPanel1.TabIndex = 0;
            // 
            // cbDirection
            // 
            this.cbDirection.Location = new System.Drawing.Point(181, 60);
            this.cbDirection.Name = "cbDirection";
            this.cbDirection.Properties.Items.AddRange(new object[] {
            "Вперед",
            "Назад",
            "Везде"});
            this.cbDirection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDirection.Size = new System.Drawing.Size(121, 20);
            this.cbDirection.TabIndex = 10;
            // 
            // cbFind
            // 
            this.cbFind.Location = new System.Drawing.Point(61, 11);
            this.cbFind.Name = "cbFind";
            this.cbFind.Size = new System.Drawing.Size(247, 20);
            this.cbFind.TabIndex = 9;
            // 
            // cbWord
            // 
            this.cbWord.Location = new System.Drawing.Point(10, 69);
            this.cbWord.Name = "cbWord";
            this.cbWord.Properties.Caption = "Слово целиком";
            this.cbWord.Size = new System.Drawing.Size(112, 19);
            this.cbWord.TabIndex = 8;
            // 
            // cbRegistr
            // 
            this.cbRegistr.Location = new System.Drawing.Point(10, 43);
            this.cbRegistr.Name = "cbRegistr";
            this.cbRegistr.Properties.Caption = "Учитывать регистр";
            this.cbRegistr.Size = new System.Drawing.Size(130, 19);
            this.cbRegistr.TabIndex = 7;
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bClose.Location = new System.Drawing.Point(314, 43);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(90, 25);
            this.bClose.TabIndex = 5;
            this.bClose.Text = "Закрыть";
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // bFind
            // 
            this.bFind.Location = new System.Drawing.Point(314, 11);
            this.bFind.Name = "bFind";
            this.bFind.Size = new System.Drawing.Size(90, 25);
            this.bFind.TabIndex = 6;
            this.bFind.Text = "Найти далее";
            this.bFind.Click += new System.EventHandler(this.bFind_Click);
            // 
            // alnezaLabel1
            // 
            this.alnezaLabel1.Location = new System.Drawing.Point(10, 12);
            this.alnezaLabel1.Name = "alnezaLabel1";
            this.alnezaLabel1.Size = new System.Drawing.Size(31, 13);
            this.alnezaLabel1.TabIndex = 3;
            this.alnezaLabel1.Text = "Найти";
            // 
            // FindForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bClose;
            this.ClientSize = new System.Drawing.Size(419, 103);
            this.Controls.Add(this.alnezaPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FindForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Найти";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).EndInit();
            this.alnezaPanel1.ResumeLayout(false);
            this.alnezaPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDirection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFind.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbWord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRegistr.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
