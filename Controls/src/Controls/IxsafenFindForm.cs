/*
 * Find-and-replace dialog that edits the settings held by an IxsafenFindReplaceManager built
 * around the given IFind. The form keeps no search state of its own: FromManager copies the
 * manager's text, options and direction into the controls, and ToManager copies them back.
 * FindNext and ReplaceAll push the controls into the manager, run the operation, then pull the
 * result back, all behind a wait form. The find box's drop-down is refilled from the manager's
 * shared HistoryFind list.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using Calculation.BaseControls;

namespace Calculation.Controls
{
	public class IxsafenFindForm : global::BaseControls.IxsafenForm
	{

		internal IxsafenFindReplaceManager FindReplaceManager;
		private IxsafenPanel alnezaPanel1;
		private Calculation.BaseControls.IxsafenCheckBox cbWord;
		private Calculation.BaseControls.IxsafenCheckBox cbRegistr;
		private Calculation.BaseControls.IxsafenButton bClose;
		private Calculation.BaseControls.IxsafenButton bFind;
		private Calculation.BaseControls.IxsafenLabel alnezaLabel1;
		private Calculation.BaseControls.IxsafenComboBox cbFind;
		private Calculation.BaseControls.IxsafenComboBox cbDirection;
		private Calculation.BaseControls.IxsafenComboBox cbReplaceWith;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
		private Calculation.BaseControls.IxsafenButton bReplace;
		private System.ComponentModel.IContainer components = null;

		public IxsafenFindForm(IFind find)
		{
			InitializeComponent();

			// Runs after InitializeComponent so that whatever FormStorage applies is not reset by
			// the designer's values; OnClosed saves with the matching call.
			FormStorage.Load(this);

			FindReplaceManager = new IxsafenFindReplaceManager(find);
		}


		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			FromManager();

			cbFind.Focus();
		}

		protected override void OnClosed(EventArgs e)
		{
			FormStorage.Save(this);

			base.OnClosed(e);
		}

		internal void FromManager()
		{ 
			// Clearing first keeps repeated calls from listing the history twice.
			cbFind.Properties.Items.Clear();

			cbFind.Properties.Items.AddRange(IxsafenFindReplaceManager.HistoryFind.ToArray());

			FindWhat = FindReplaceManager.FindWhat;
			ReplaceWith = FindReplaceManager.ReplaceWith;

			MatchCase = FindReplaceManager.MatchCase;
			MatchWholeWord = FindReplaceManager.MatchWholeWord;

			SearchDirrection = FindReplaceManager.SearchDirrection;
		}

		internal void ToManager()
		{
			FindReplaceManager.Initialized = true; 

			FindReplaceManager.FindWhat = FindWhat;
			FindReplaceManager.ReplaceWith = ReplaceWith;
		
			FindReplaceManager.MatchCase = MatchCase;
			FindReplaceManager.MatchWholeWord = MatchWholeWord;

			FindReplaceManager.SearchDirrection = SearchDirrection;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal SearchDirrection SearchDirrection
		{
			get
			{
				// The combo's item index is cast straight to the enum, so the item order must
				// match the enum's values; with nothing selected (index -1) the result is All.
				return (SearchDirrection) (cbDirection.SelectedIndex < 0 ? (int) SearchDirrection.All : cbDirection.SelectedIndex);
			}
			set
			{
				int i = (int) value;

				// Values outside the item range, such as 5 with three items, are ignored and the
				// current selection stays.
				if (i >= 0 && i < cbDirection.Properties.Items.Count)				
					cbDirection.SelectedIndex = i;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReplaceWith
		{
			get
			{
				return cbReplaceWith.Text;
			}
			set
			{
				cbReplaceWith.Text = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FindWhat
		{
			get
			{
				return cbFind.Text;
			}
			set
			{
				cbFind.Text = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool MatchCase
		{
			get
			{
				return cbRegistr.Checked;
			}
			set
			{
				cbRegistr.Checked = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool MatchWholeWord
		{
			get
			{
				return cbWord.Checked;
			}
			set
			{
				cbWord.Checked = value;
			}
		}

		public void FindNext()
		{
			BaseControls.Wait.ShowWaitForm();

			try
			{
				ToManager();

				FindReplaceManager.Find();

				// Reads back afterwards so the dialog shows the manager's state after the search.
				FromManager();
			}
			finally
			{
				// Placed in finally so the wait form is hidden even when Find throws.
				BaseControls.Wait.HideWaitForm();
			}
		}


		public void ReplaceAll()
		{
			BaseControls.Wait.ShowWaitForm();

			try
			{
				ToManager();

				FindReplaceManager.ReplaceAll();

				FromManager();
			}
			finally
			{
				BaseControls.Wait.HideWaitForm();
			}
		}

		private void bFind_Click(object sender, System.EventArgs e)
		{
			FindNext();
		}

		private void bClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void bReplace_Click(object sender, EventArgs e)
		{
			ReplaceAll();
		}

		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// bClose is both the CancelButton and DialogResult.Cancel, so Escape closes the dialog
		/// just as the button does.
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
			this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
			this.cbReplaceWith = new Calculation.BaseControls.IxsafenComboBox();
			this.bReplace = new Calculation.BaseControls.IxsafenButton();
			((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).BeginInit();
			this.alnezaPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbDirection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbFind.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbWord.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbRegistr.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbReplaceWith.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// alnezaPanel1
			// 
			this.alnezaPanel1.Controls.Add(this.cbDirection);
			this.alnezaPanel1.Controls.Add(this.cbReplaceWith);
			this.alnezaPanel1.Controls.Add(this.cbFind);
			this.alnezaPanel1.Controls.Add(this.cbWord);
			this.alnezaPanel1.Controls.Add(this.cbRegistr);
			this.alnezaPanel1.Controls.Add(this.bClose);
			this.alnezaPanel1.Controls.Add(this.ixsafenLabel1);
			this.alnezaPanel1.Controls.Add(this.bReplace);
			this.alnezaPanel1.Controls.Add(this.bFind);
			this.alnezaPanel1.Controls.Add(this.alnezaLabel1);
			this.alnezaPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.alnezaPanel1.Location = new System.Drawing.Point(0, 0);
			this.alnezaPanel1.Name = "alnezaPanel1";
			this.alnezaPanel1.Size = new System.Drawing.Size(419, 199);
			this.alnezaPanel1.TabIndex = 0;
			// 
			// cbDirection
			// 
			this.cbDirection.Location = new System.Drawing.Point(181, 97);
			this.cbDirection.Name = "cbDirection";
			this.cbDirection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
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
			this.cbFind.Location = new System.Drawing.Point(83, 11);
			this.cbFind.Name = "cbFind";
			this.cbFind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbFind.Size = new System.Drawing.Size(225, 20);
			this.cbFind.TabIndex = 9;
			// 
			// cbWord
			// 
			this.cbWord.Location = new System.Drawing.Point(10, 106);
			this.cbWord.Name = "cbWord";
			this.cbWord.Properties.Caption = "Слово целиком";
			this.cbWord.Size = new System.Drawing.Size(112, 19);
			this.cbWord.TabIndex = 8;
			// 
			// cbRegistr
			// 
			this.cbRegistr.Location = new System.Drawing.Point(10, 80);
			this.cbRegistr.Name = "cbRegistr";
			this.cbRegistr.Properties.Caption = "Учитывать регистр";
			this.cbRegistr.Size = new System.Drawing.Size(130, 19);
			this.cbRegistr.TabIndex = 7;
			// 
			// bClose
			// 
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.Location = new System.Drawing.Point(314, 74);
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
			this.alnezaLabel1.Location = new System.Drawing.Point(10, 17);
			this.alnezaLabel1.Name = "alnezaLabel1";
			this.alnezaLabel1.Size = new System.Drawing.Size(31, 13);
			this.alnezaLabel1.TabIndex = 3;
			this.alnezaLabel1.Text = "Найти";
			// 
			// ixsafenLabel1
			// 
			this.ixsafenLabel1.Location = new System.Drawing.Point(10, 40);
			this.ixsafenLabel1.Name = "ixsafenLabel1";
			this.ixsafenLabel1.Size = new System.Drawing.Size(48, 13);
			this.ixsafenLabel1.TabIndex = 3;
			this.ixsafenLabel1.Text = "Заменить";
			// 
			// cbReplaceWith
			// 
			this.cbReplaceWith.Location = new System.Drawing.Point(83, 37);
			this.cbReplaceWith.Name = "cbReplaceWith";
			this.cbReplaceWith.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbReplaceWith.Size = new System.Drawing.Size(225, 20);
			this.cbReplaceWith.TabIndex = 9;
			// 
			// bReplace
			// 
			this.bReplace.Location = new System.Drawing.Point(314, 43);
			this.bReplace.Name = "bReplace";
			this.bReplace.Size = new System.Drawing.Size(90, 25);
			this.bReplace.TabIndex = 6;
			this.bReplace.Text = "Заменить";
			this.bReplace.Click += new System.EventHandler(this.bReplace_Click);
			// 
			// IxsafenFindForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(419, 199);
			this.Controls.Add(this.alnezaPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "IxsafenFindForm";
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
			((System.ComponentModel.ISupportInitialize)(this.cbReplaceWith.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
