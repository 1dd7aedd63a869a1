namespace Calculation.Configurator.Controls
{
    partial class LinkListControl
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
            this.components = new System.ComponentModel.Container();
            this.ixsafenPanel1 = new global::Calculation.Controls.IxsafenPanel();
            this.bRemove = new global::Calculation.BaseControls.IxsafenButton();
            this.bAdd = new global::Calculation.BaseControls.IxsafenButton();
            this.ixsafenPanel2 = new global::Calculation.Controls.IxsafenPanel();
            this.ixsafenListBox3 = new global::Calculation.BaseControls.IxsafenListBox();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.bRemove);
            this.ixsafenPanel1.Controls.Add(this.bAdd);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(376, 24);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // bRemove
            // 
            this.bRemove.Image = global::Calculation.Properties.Resources.bRemove_Values_Image;
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bRemove.Location = new System.Drawing.Point(22, 0);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 5;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.Image = global::Calculation.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(0, 0);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.ixsafenListBox3);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 24);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(376, 346);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // ixsafenListBox3
            // 
            this.ixsafenListBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenListBox3.Location = new System.Drawing.Point(0, 0);
            this.ixsafenListBox3.Name = "ixsafenListBox3";
            this.ixsafenListBox3.Size = new System.Drawing.Size(376, 346);
            this.ixsafenListBox3.TabIndex = 1;
            this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
            // 
            // LinkListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "LinkListControl";
            this.Size = new System.Drawing.Size(376, 370);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.BaseControls.IxsafenListBox ixsafenListBox1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox2;
        private Calculation.BaseControls.IxsafenButton bRemove;
        private Calculation.BaseControls.IxsafenButton bAdd;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox3;
    }
}
