namespace Calculation.Configurator.Controls
{
    partial class ReportList : System.Windows.Forms.UserControl
    {
        private string formName;
        private object Instance;
        private System.ComponentModel.PropertyDescriptor pd;
        string propName;

        private Calculation.BaseControls.IxsafenListBox ixsafenListBox1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox2;
        private Calculation.BaseControls.IxsafenButton ixsafenButton1;
        private Calculation.BaseControls.IxsafenButton bDown;
        private Calculation.BaseControls.IxsafenButton bUp;
        private Calculation.BaseControls.IxsafenButton bRemove;
        private Calculation.BaseControls.IxsafenButton bAdd;
        private Calculation.BaseControls.IxsafenButton bCard;
        private Calculation.Controls.IxsafenPanel ixsafenPanel3;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        private Calculation.BaseControls.IxsafenEditableListBox ixsafenEditableListBox;

        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportList));
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
            this.bDown = new Calculation.BaseControls.IxsafenButton();
            this.bUp = new Calculation.BaseControls.IxsafenButton();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            this.bCard = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenEditableListBox = new Calculation.BaseControls.IxsafenEditableListBox();
            this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).BeginInit();
            this.ixsafenPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ixsafenButton1);
            this.ixsafenPanel1.Controls.Add(this.bDown);
            this.ixsafenPanel1.Controls.Add(this.bUp);
            this.ixsafenPanel1.Controls.Add(this.bRemove);
            this.ixsafenPanel1.Controls.Add(this.bAdd);
            this.ixsafenPanel1.Controls.Add(this.bCard);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.ixsafenPanel1.Location = new System.Drawing.Point(348, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(28, 370);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // ixsafenButton1
            // 
            this.ixsafenButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenButton1.Image = ((System.Drawing.Image)(resources.GetObject("ixsafenButton1.Image")));
            this.ixsafenButton1.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.ixsafenButton1.Location = new System.Drawing.Point(3, 3);
            this.ixsafenButton1.Name = "ixsafenButton1";
            this.ixsafenButton1.Size = new System.Drawing.Size(22, 22);
            this.ixsafenButton1.TabIndex = 8;
            this.ixsafenButton1.Text = "ixsafenButton1";
            this.ixsafenButton1.Click += new System.EventHandler(this.ixsafenButton1_Click);
            // 
            // bDown
            // 
            this.bDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bDown.Image = global::Calculation.Properties.Resources.down;
            this.bDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.bDown.Location = new System.Drawing.Point(3, 113);
            this.bDown.Name = "bDown";
            this.bDown.Size = new System.Drawing.Size(22, 22);
            this.bDown.TabIndex = 5;
            this.bDown.Text = "ixsafenButton1";
            this.bDown.Click += new System.EventHandler(this.bDown_Click);
            // 
            // bUp
            // 
            this.bUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bUp.Image = global::Calculation.Properties.Resources.up;
            this.bUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.bUp.Location = new System.Drawing.Point(3, 91);
            this.bUp.Name = "bUp";
            this.bUp.Size = new System.Drawing.Size(22, 22);
            this.bUp.TabIndex = 5;
            this.bUp.Text = "ixsafenButton1";
            this.bUp.Click += new System.EventHandler(this.bUp_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Image = global::Calculation.Properties.Resources.bRemove_Values_Image;
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.bRemove.Location = new System.Drawing.Point(3, 69);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 5;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.Image = global::Calculation.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.bAdd.Location = new System.Drawing.Point(3, 47);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bCard
            // 
            this.bCard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCard.Image = global::Calculation.Properties.Resources.bCard_Values_Image;
            this.bCard.ImageLocation = DevExpress.XtraEditors.ImageLocation.BottomCenter;
            this.bCard.Location = new System.Drawing.Point(3, 25);
            this.bCard.Name = "bCard";
            this.bCard.Size = new System.Drawing.Size(22, 22);
            this.bCard.TabIndex = 7;
            this.bCard.Text = "ixsafenButton1";
            this.bCard.Click += new System.EventHandler(this.bCard_Click);
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.ixsafenEditableListBox);
            this.ixsafenPanel2.Controls.Add(this.ixsafenPanel3);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(348, 370);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // ixsafenEditableListBox
            // 
            this.ixsafenEditableListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenEditableListBox.Location = new System.Drawing.Point(0, 14);
            this.ixsafenEditableListBox.Name = "ixsafenEditableListBox";
            this.ixsafenEditableListBox.ReadOnly = true;
            this.ixsafenEditableListBox.Size = new System.Drawing.Size(348, 356);
            this.ixsafenEditableListBox.TabIndex = 1;
            this.ixsafenEditableListBox.SelectedIndexChanged += new System.EventHandler(this.ixsafenEditableListBox_SelectedIndexChanged);
            this.ixsafenEditableListBox.Changed += new System.EventHandler(this.ixsafenEditableListBox_Changed);
            // 
            // ixsafenPanel3
            // 
            this.ixsafenPanel3.Controls.Add(this.ixsafenLabel1);
            this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenPanel3.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel3.Name = "ixsafenPanel3";
            this.ixsafenPanel3.Size = new System.Drawing.Size(348, 14);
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
            // ReportList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "ReportList";
            this.Size = new System.Drawing.Size(376, 370);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).EndInit();
            this.ixsafenPanel3.ResumeLayout(false);
            this.ixsafenPanel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
