namespace Calculation
{
    partial class ConfigSettingsForm
    {
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton ixsafenButton1;
        private Calculation.Controls.IxsafenPropertyGrid ixsafenPropertyGrid1;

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
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenPropertyGrid1 = new Calculation.Controls.IxsafenPropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ixsafenButton1);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 335);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(368, 37);
            this.ixsafenPanel1.TabIndex = 0;
            // 
            // ixsafenButton1
            // 
            this.ixsafenButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ixsafenButton1.Location = new System.Drawing.Point(270, 6);
            this.ixsafenButton1.Name = "ixsafenButton1";
            this.ixsafenButton1.Size = new System.Drawing.Size(90, 25);
            this.ixsafenButton1.TabIndex = 0;
            this.ixsafenButton1.Values.Text = "Закрыть";
            // 
            // ixsafenPropertyGrid1
            // 
            this.ixsafenPropertyGrid1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ixsafenPropertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPropertyGrid1.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ixsafenPropertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPropertyGrid1.Name = "ixsafenPropertyGrid1";
            this.ixsafenPropertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.ixsafenPropertyGrid1.Size = new System.Drawing.Size(368, 335);
            this.ixsafenPropertyGrid1.SpliterSet = false;
            this.ixsafenPropertyGrid1.TabIndex = 1;
            // 
            // ConfigSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ixsafenButton1;
            this.ClientSize = new System.Drawing.Size(368, 372);
            this.Controls.Add(this.ixsafenPropertyGrid1);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "ConfigSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки конфигурации";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
