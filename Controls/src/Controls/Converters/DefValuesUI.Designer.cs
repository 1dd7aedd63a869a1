namespace Calculation.Controls.Converters
{
    partial class DefValuesUI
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
            this.alnezaButton1 = new Calculation.BaseControls.IxsafenButton();
            this.alnezaTextBox1 = new Calculation.BaseControls.IxsafenMemoEdit();
            this.SuspendLayout();
            // 
            // alnezaButton1
            // 
            this.alnezaButton1.Location = new System.Drawing.Point(280, 215);
            this.alnezaButton1.Name = "alnezaButton1";
            this.alnezaButton1.Size = new System.Drawing.Size(90, 25);
            this.alnezaButton1.TabIndex = 1;
            this.alnezaButton1.Text = "Закрыть";
            this.alnezaButton1.Values.ExtraText = "";
            this.alnezaButton1.Values.Image = null;
            this.alnezaButton1.Values.Text = "Закрыть";
            this.alnezaButton1.Click += new System.EventHandler(this.alnezaButton1_Click);
            // 
            // alnezaTextBox1
            // 
            this.alnezaTextBox1.Location = new System.Drawing.Point(6, 3);
            this.alnezaTextBox1.Name = "alnezaTextBox1";
            this.alnezaTextBox1.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.alnezaTextBox1.Size = new System.Drawing.Size(367, 206);
            this.alnezaTextBox1.TabIndex = 2;
            this.alnezaTextBox1.Text = "ixsafenTextBox1";
            this.alnezaTextBox1.Properties.WordWrap = false;
            // 
            // DefValuesUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.alnezaTextBox1);
            this.Controls.Add(this.alnezaButton1);
            this.Name = "ScriptUI";
            this.Size = new System.Drawing.Size(380, 248);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Calculation.BaseControls.IxsafenButton alnezaButton1;

        private Calculation.BaseControls.IxsafenMemoEdit alnezaTextBox1;
    }
}
