namespace Calculation.Configurator.Controls
{
    partial class StringsList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenMemoEdit1 = new Calculation.BaseControls.IxsafenMemoEdit();
            this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenMemoEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).BeginInit();
            this.ixsafenPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.ixsafenMemoEdit1);
            this.ixsafenPanel2.Controls.Add(this.ixsafenPanel3);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(324, 95);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // ixsafenMemoEdit1
            // 
            this.ixsafenMemoEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenMemoEdit1.Location = new System.Drawing.Point(0, 14);
            this.ixsafenMemoEdit1.Name = "ixsafenMemoEdit1";
            this.ixsafenMemoEdit1.Size = new System.Drawing.Size(324, 81);
            this.ixsafenMemoEdit1.TabIndex = 1;
            this.ixsafenMemoEdit1.TextChanged += new System.EventHandler(this.ixsafenMemoEdit1_TextChanged_1);
            // 
            // ixsafenPanel3
            // 
            this.ixsafenPanel3.Controls.Add(this.ixsafenLabel1);
            this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenPanel3.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel3.Name = "ixsafenPanel3";
            this.ixsafenPanel3.Size = new System.Drawing.Size(324, 14);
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
            // StringsList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.MinimumSize = new System.Drawing.Size(200, 95);
            this.Name = "StringsList";
            this.Size = new System.Drawing.Size(324, 95);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenMemoEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).EndInit();
            this.ixsafenPanel3.ResumeLayout(false);
            this.ixsafenPanel3.PerformLayout();
            this.ResumeLayout(false);

        }

        private Calculation.BaseControls.IxsafenListBox ixsafenListBox1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox2;
        private Calculation.Controls.IxsafenPanel ixsafenPanel3;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        private Calculation.BaseControls.IxsafenMemoEdit ixsafenMemoEdit1;
    }
}
