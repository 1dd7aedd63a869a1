namespace Calculation.Controls.FormsDesigner.Controls
{
    partial class FormAutoCompleteTextBox
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormAutoCompleteTextBox()
        {
            InitializeComponent();
        }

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
            this.autoCompleteTextBox = new Calculation.BaseControls.AutoCompleteTextBox();
            this.SuspendLayout();
            // 
            // autoCompleteTextBox
            // 
            this.autoCompleteTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.autoCompleteTextBox.Location = new System.Drawing.Point(0, 0);
            this.autoCompleteTextBox.Name = "autoCompleteTextBox";
            this.autoCompleteTextBox.Size = new System.Drawing.Size(310, 20);
            this.autoCompleteTextBox.TabIndex = 0;
            this.autoCompleteTextBox.Values = null;
            this.autoCompleteTextBox.TextChanged += new System.EventHandler(this.richTextBox_TextChanged);
            this.autoCompleteTextBox.Validated += new System.EventHandler(this.richTextBox_Validated);
            // 
            // FormAutoCompleteTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.autoCompleteTextBox);
            this.Name = "FormAutoCompleteTextBox";
            this.Size = new System.Drawing.Size(310, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Calculation.BaseControls.AutoCompleteTextBox autoCompleteTextBox;

        #endregion
    }
}
