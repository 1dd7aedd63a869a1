namespace Calculation.Controls.FormsDesigner.Controls
{
    partial class FormInfoButton
    {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormInfoButton()
        {
            InitializeComponent();
        }

        public FormInfoButton(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        #region DevExpress.Utils.Controls.IXtraResizableControl Members

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return false; }
        }

        System.Drawing.Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get
            {
                return new System.Drawing.Size(1000, 1000);
            }
        }

        System.Drawing.Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get
            {
                return new System.Drawing.Size(32,32);
            }
        }

        event System.EventHandler DevExpress.Utils.Controls.IXtraResizableControl.Changed
        {
            add { }
            remove { }
        }
        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormInfoButton));
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1.Image = ((System.Drawing.Image)(resources.GetObject("simpleButton1.Image")));
            this.simpleButton1.Location = new System.Drawing.Point(0, 0);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(32, 32);
            this.simpleButton1.TabIndex = 1;
            this.simpleButton1.Click += new System.EventHandler(this.ixsafenButton1_Click);
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton simpleButton1;

    }
}
