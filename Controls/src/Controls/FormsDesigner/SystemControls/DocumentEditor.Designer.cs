namespace Calculation.Controls.FormsDesigner.SystemControls
{
    partial class DocumentEditor
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        public DocumentEditor()
            : base()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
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
            this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formTextBox2 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formTextBox3 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
            this.formRichTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormRichTextBox();
            this.formLabel1 = new Calculation.Controls.FormsDesigner.Controls.FormLabel();
            this.SuspendLayout();
            // 
            // formTextBox1
            // 
            this.formTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox1.EnabledEditor = true;
            this.formTextBox1.Hidded = false;
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
            this.formTextBox1.Location = new System.Drawing.Point(14, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropertyImage = null;
            this.formTextBox1.PropName = "DocCaption";
            this.formTextBox1.SetOnChange = false;
            this.formTextBox1.Size = new System.Drawing.Size(517, 40);
            this.formTextBox1.TabIndex = 0;
            this.formTextBox1.VisibleEditor = true;
            // 
            // formTextBox2
            // 
            this.formTextBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox2.EnabledEditor = true;
            this.formTextBox2.Hidded = false;
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
            this.formTextBox2.Location = new System.Drawing.Point(14, 78);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropertyImage = null;
            this.formTextBox2.PropName = "DocName";
            this.formTextBox2.SetOnChange = false;
            this.formTextBox2.Size = new System.Drawing.Size(517, 40);
            this.formTextBox2.TabIndex = 1;
            this.formTextBox2.VisibleEditor = true;
            // 
            // formTextBox3
            // 
            this.formTextBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formTextBox3.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox3.EnabledEditor = true;
            this.formTextBox3.Hidded = false;
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
            this.formTextBox3.Location = new System.Drawing.Point(14, 147);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropertyImage = null;
            this.formTextBox3.PropName = "Name";
            this.formTextBox3.SetOnChange = false;
            this.formTextBox3.Size = new System.Drawing.Size(517, 40);
            this.formTextBox3.TabIndex = 2;
            this.formTextBox3.VisibleEditor = true;
            // 
            // formRichTextBox1
            // 
            this.formRichTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formRichTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formRichTextBox1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formRichTextBox1.ControlText = "Doc_Comment";
            this.formRichTextBox1.Hidded = false;
            this.formRichTextBox1.Index = 0;
            this.formRichTextBox1.Location = new System.Drawing.Point(14, 216);
            this.formRichTextBox1.Name = "formRichTextBox1";
            this.formRichTextBox1.PropName = "Doc_Comment";
            this.formRichTextBox1.Size = new System.Drawing.Size(517, 82);
            this.formRichTextBox1.TabIndex = 3;
            this.formRichTextBox1.WordWrap = true;
            // 
            // formLabel1
            // 
            this.formLabel1.AutoSize = true;
            this.formLabel1.BackColor = System.Drawing.Color.Transparent;
            this.formLabel1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formLabel1.ControlText = "DocComment";
            this.formLabel1.DataMode = false;
            this.formLabel1.Hidded = false;
            this.formLabel1.Index = 0;
            this.formLabel1.Location = new System.Drawing.Point(14, 194);
            this.formLabel1.Name = "formLabel1";
            this.formLabel1.PropName = "DocComment";
            this.formLabel1.Size = new System.Drawing.Size(517, 16);
            this.formLabel1.TabIndex = 4;
            // 
            // DocumentEditor
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.formLabel1);
            this.Controls.Add(this.formRichTextBox1);
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.MinimumDialogSize = new System.Drawing.Size(572, 308);
            this.Name = "DocumentEditor";
            this.Size = new System.Drawing.Size(572, 308);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox1;
        private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox2;
        private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox3;
        private Calculation.Controls.FormsDesigner.Controls.FormRichTextBox formRichTextBox1;
        private Calculation.Controls.FormsDesigner.Controls.FormLabel formLabel1;
    }
}
