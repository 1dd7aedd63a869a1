namespace Calculation.Configurator.Controls
{
    partial class ChaptersListControl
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
            if (disposing && (components != null))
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
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenListBox3 = new Calculation.BaseControls.IxsafenListBox();
            this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).BeginInit();
            this.ixsafenPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.bRemove);
            this.ixsafenPanel1.Controls.Add(this.bAdd);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.ixsafenPanel1.Location = new System.Drawing.Point(348, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(28, 370);
            this.ixsafenPanel1.TabIndex = 2;
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Image = global::Calculation.Properties.Resources.bRemove_Values_Image;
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
            this.bAdd.Image = global::Calculation.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(3, 3);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // ixsafenListBox3
            // 
            this.ixsafenListBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenListBox3.Location = new System.Drawing.Point(0, 14);
            this.ixsafenListBox3.Name = "ixsafenListBox3";
            this.ixsafenListBox3.Size = new System.Drawing.Size(348, 356);
            this.ixsafenListBox3.TabIndex = 3;
            this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
            // 
            // ixsafenPanel3
            // 
            this.ixsafenPanel3.Controls.Add(this.ixsafenLabel1);
            this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenPanel3.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel3.Name = "ixsafenPanel3";
            this.ixsafenPanel3.Size = new System.Drawing.Size(348, 14);
            this.ixsafenPanel3.TabIndex = 4;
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
            // ChaptersListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenListBox3);
            this.Controls.Add(this.ixsafenPanel3);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "ChaptersListControl";
            this.Size = new System.Drawing.Size(376, 370);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).EndInit();
            this.ixsafenPanel3.ResumeLayout(false);
            this.ixsafenPanel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton bAdd;
        private Calculation.BaseControls.IxsafenButton bRemove;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox3;
        private Calculation.Controls.IxsafenPanel ixsafenPanel3;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
    }
}
