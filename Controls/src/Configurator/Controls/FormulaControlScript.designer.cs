namespace Calculation.Configurator.Controls
{
    partial class FormulaControlScript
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormulaControlScript));
            this.ixsafenTextBox1 = new Calculation.BaseControls.IxsafenTextBox();
            this.bCard = new Calculation.BaseControls.IxsafenButton();
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
            this.SuspendLayout();
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenTextBox1.Location = new System.Drawing.Point(53, 0);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.Size = new System.Drawing.Size(345, 20);
            this.ixsafenTextBox1.TabIndex = 0;
            this.ixsafenTextBox1.Text = "ixsafenTextBox1";
            // 
            // bCard
            // 
            this.bCard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCard.Image = global::Calculation.Controls.Properties.Resources.bCard_Values_Image;
            this.bCard.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bCard.Location = new System.Drawing.Point(441, 0);
            this.bCard.Name = "bCard";
            this.bCard.Size = new System.Drawing.Size(22, 22);
            this.bCard.TabIndex = 1;
            this.bCard.Text = "ixsafenButton1";
            this.bCard.Click += new System.EventHandler(this.bCard_Click);
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.Image = global::Calculation.Controls.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(463, 0);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 1;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Image = global::Calculation.Controls.Properties.Resources.bRemove_Values_Image;
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bRemove.Location = new System.Drawing.Point(485, 0);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 1;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(0, 2);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(47, 13);
            this.ixsafenLabel1.TabIndex = 3;
            this.ixsafenLabel1.Text = "ixsafenLabel1";
            // 
            // ixsafenButton1
            // 
            this.ixsafenButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenButton1.Image = ((System.Drawing.Image)(resources.GetObject("ixsafenButton1.Image")));
            this.ixsafenButton1.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.ixsafenButton1.Location = new System.Drawing.Point(420, 0);
            this.ixsafenButton1.Name = "ixsafenButton1";
            this.ixsafenButton1.Size = new System.Drawing.Size(22, 22);
            this.ixsafenButton1.TabIndex = 4;
            this.ixsafenButton1.Text = "ixsafenButton1";
            this.ixsafenButton1.Click += new System.EventHandler(this.ixsafenButton1_Click);
            // 
            // FormulaControlScript
            // 
            this.Controls.Add(this.ixsafenButton1);
            this.Controls.Add(this.ixsafenLabel1);
            this.Controls.Add(this.bRemove);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.bCard);
            this.Controls.Add(this.ixsafenTextBox1);
            this.Name = "FormulaControlScript";
            this.Size = new System.Drawing.Size(509, 22);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private BaseControls.IxsafenTextBox ixsafenTextBox1;
        private BaseControls.IxsafenButton bCard;
        private BaseControls.IxsafenButton bAdd;
        private BaseControls.IxsafenButton bRemove;
        private BaseControls.IxsafenLabel ixsafenLabel1;
        private BaseControls.IxsafenButton ixsafenButton1;



    }
}
