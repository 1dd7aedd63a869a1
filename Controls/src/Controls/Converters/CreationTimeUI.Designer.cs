namespace Calculation.Controls.Converters
{
    partial class CreationTimeUI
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
            this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // alnezaButton1
            // 
            this.alnezaButton1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.alnezaButton1.Location = new System.Drawing.Point(113, 29);
            this.alnezaButton1.Name = "alnezaButton1";
            this.alnezaButton1.Size = new System.Drawing.Size(90, 25);
            this.alnezaButton1.TabIndex = 1;
            this.alnezaButton1.Values.Text = "Закрыть";
            this.alnezaButton1.Click += new System.EventHandler(this.alnezaButton1_Click);
            // 
            // dateTimePicker
            // 
            this.dateTimePicker.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dateTimePicker.CustomFormat = "dd' 'MMMM' 'yyyy ','HH':'mm";
            this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker.Location = new System.Drawing.Point(3, 3);
            this.dateTimePicker.Name = "dateTimePicker";
            this.dateTimePicker.Size = new System.Drawing.Size(200, 20);
            this.dateTimePicker.TabIndex = 2;
            // 
            // CreationTimeUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dateTimePicker);
            this.Controls.Add(this.alnezaButton1);
            this.Name = "CreationTimeUI";
            this.Size = new System.Drawing.Size(208, 59);
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.BaseControls.IxsafenButton alnezaButton1;

        private System.Windows.Forms.DateTimePicker dateTimePicker;
    }
}
