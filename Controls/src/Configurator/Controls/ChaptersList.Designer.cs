namespace Calculation.Configurator.Controls
{
	partial class ChaptersList
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.bDown = new Calculation.BaseControls.IxsafenButton();
			this.bUp = new Calculation.BaseControls.IxsafenButton();
			this.bRemove = new Calculation.BaseControls.IxsafenButton();
			this.bAdd = new Calculation.BaseControls.IxsafenButton();
			this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenListBox3 = new Calculation.BaseControls.IxsafenListBox();
			this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
			this.ixsafenPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).BeginInit();
			this.ixsafenPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Controls.Add(this.bDown);
			this.ixsafenPanel1.Controls.Add(this.bUp);
			this.ixsafenPanel1.Controls.Add(this.bRemove);
			this.ixsafenPanel1.Controls.Add(this.bAdd);
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.ixsafenPanel1.Location = new System.Drawing.Point(296, 0);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(28, 95);
			this.ixsafenPanel1.TabIndex = 1;
			// 
			// bDown
			// 
			this.bDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bDown.Image = global::Calculation.Controls.Properties.Resources.down;
			this.bDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.bDown.Location = new System.Drawing.Point(3, 69);
			this.bDown.Name = "bDown";
			this.bDown.Size = new System.Drawing.Size(22, 22);
			this.bDown.TabIndex = 5;
			this.bDown.Text = "ixsafenButton1";
			this.bDown.Click += new System.EventHandler(this.bDown_Click);
			// 
			// bUp
			// 
			this.bUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bUp.Image = global::Calculation.Controls.Properties.Resources.up;
			this.bUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.bUp.Location = new System.Drawing.Point(3, 47);
			this.bUp.Name = "bUp";
			this.bUp.Size = new System.Drawing.Size(22, 22);
			this.bUp.TabIndex = 5;
			this.bUp.Text = "ixsafenButton1";
			this.bUp.Click += new System.EventHandler(this.bUp_Click);
			// 
			// bRemove
			// 
			this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bRemove.Image = global::Calculation.Controls.Properties.Resources.bRemove_Values_Image;
			this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.bRemove.Location = new System.Drawing.Point(3, 25);
			this.bRemove.Name = "bRemove";
			this.bRemove.Size = new System.Drawing.Size(22, 22);
			this.bRemove.TabIndex = 5;
			this.bRemove.Text = "ixsafenButton1";
			this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
			// 
			// bAdd
			// 
			this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAdd.Image = global::Calculation.Controls.Properties.Resources.bAdd_Values_Image;
			this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.bAdd.Location = new System.Drawing.Point(3, 3);
			this.bAdd.Name = "bAdd";
			this.bAdd.Size = new System.Drawing.Size(22, 22);
			this.bAdd.TabIndex = 6;
			this.bAdd.Text = "ixsafenButton1";
			this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
			// 
			// ixsafenPanel2
			// 
			this.ixsafenPanel2.Controls.Add(this.ixsafenListBox3);
			this.ixsafenPanel2.Controls.Add(this.ixsafenPanel3);
			this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel2.Name = "ixsafenPanel2";
			this.ixsafenPanel2.Size = new System.Drawing.Size(296, 95);
			this.ixsafenPanel2.TabIndex = 2;
			// 
			// ixsafenListBox3
			// 
			this.ixsafenListBox3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenListBox3.Location = new System.Drawing.Point(0, 14);
			this.ixsafenListBox3.Name = "ixsafenListBox3";
			this.ixsafenListBox3.Size = new System.Drawing.Size(296, 81);
			this.ixsafenListBox3.TabIndex = 1;
			this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
			// 
			// ixsafenPanel3
			// 
			this.ixsafenPanel3.Controls.Add(this.ixsafenLabel1);
			this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.ixsafenPanel3.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel3.Name = "ixsafenPanel3";
			this.ixsafenPanel3.Size = new System.Drawing.Size(296, 14);
			this.ixsafenPanel3.TabIndex = 0;
			// 
			// ixsafenLabel1
			// 
			this.ixsafenLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenLabel1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenLabel1.Name = "ixsafenLabel1";
			this.ixsafenLabel1.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
			this.ixsafenLabel1.Size = new System.Drawing.Size(52, 13);
			this.ixsafenLabel1.TabIndex = 0;
			this.ixsafenLabel1.Text = "ixsafenLabel1";
			// 
			// ChaptersList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ixsafenPanel2);
			this.Controls.Add(this.ixsafenPanel1);
			this.MinimumSize = new System.Drawing.Size(200, 95);
			this.Name = "ChaptersList";
			this.Size = new System.Drawing.Size(324, 95);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
			this.ixsafenPanel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).EndInit();
			this.ixsafenPanel3.ResumeLayout(false);
			this.ixsafenPanel3.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private Calculation.BaseControls.IxsafenListBox ixsafenListBox1;
		private Calculation.Controls.IxsafenPanel ixsafenPanel1;
		private Calculation.Controls.IxsafenPanel ixsafenPanel2;
		private Calculation.BaseControls.IxsafenListBox ixsafenListBox2;
		private Calculation.BaseControls.IxsafenButton bDown;
		private Calculation.BaseControls.IxsafenButton bUp;
		private Calculation.BaseControls.IxsafenButton bRemove;
		private Calculation.BaseControls.IxsafenButton bAdd;
		private Calculation.BaseControls.IxsafenListBox ixsafenListBox3;
		private Calculation.Controls.IxsafenPanel ixsafenPanel3;
		private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
	}
}
