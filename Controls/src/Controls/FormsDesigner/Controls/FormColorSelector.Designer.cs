namespace Calculation.Controls.FormsDesigner.Controls
{
    partial class FormColorSelector
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormColorSelector()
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
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.colorSelector1 = new Calculation.BaseControls.ColorSelector();
            ((System.ComponentModel.ISupportInitialize)(this.colorSelector1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // colorSelector1
            // 
            this.colorSelector1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorSelector1.EditValue = System.Drawing.Color.Empty;
            this.colorSelector1.Location = new System.Drawing.Point(0, 0);
            this.colorSelector1.Name = "colorSelector1";
            this.colorSelector1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorSelector1.Size = new System.Drawing.Size(319, 20);
            this.colorSelector1.TabIndex = 1;
            this.colorSelector1.ColorChanged += new System.EventHandler(this.colorSelector1_ColorChanged);
            // 
            // FormColorSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.colorSelector1);
            this.Name = "FormColorSelector";
            this.Size = new System.Drawing.Size(319, 20);
            ((System.ComponentModel.ISupportInitialize)(this.colorSelector1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ColorDialog colorDialog1;
        private BaseControls.ColorSelector colorSelector1;
    }
}
