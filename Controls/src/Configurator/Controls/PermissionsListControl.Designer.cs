namespace Calculation.Configurator.Controls
{
    partial class PermissionsListControl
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
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.propertyCheckBox8 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyTextBox = new Calculation.BaseControls.PropertyTextBox();
            this.propertyCheckBox5 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox6 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox7 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox3 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox2 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox1 = new Calculation.BaseControls.PropertyCheckBox();
            this.ixsafenListBox3 = new Calculation.BaseControls.IxsafenListBox();
            this.bPaste = new Calculation.BaseControls.IxsafenButton();
            this.bCopy = new Calculation.BaseControls.IxsafenButton();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox8.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox5.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox6.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.bPaste);
            this.ixsafenPanel1.Controls.Add(this.bCopy);
            this.ixsafenPanel1.Controls.Add(this.bRemove);
            this.ixsafenPanel1.Controls.Add(this.bAdd);
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(202, 24);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox8);
            this.ixsafenPanel2.Controls.Add(this.ixsafenPanel1);
            this.ixsafenPanel2.Controls.Add(this.propertyTextBox);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox5);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox6);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox7);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox3);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox2);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox1);
            this.ixsafenPanel2.Controls.Add(this.ixsafenListBox3);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(633, 142);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // propertyCheckBox8
            // 
            this.propertyCheckBox8.Location = new System.Drawing.Point(208, 80);
            this.propertyCheckBox8.Name = "propertyCheckBox8";
            this.propertyCheckBox8.PropCaption = null;
            this.propertyCheckBox8.Properties.Caption = "propertyCheckBox8";
            this.propertyCheckBox8.PropName = "Select";
            this.propertyCheckBox8.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox8.TabIndex = 12;
            // 
            // propertyTextBox
            // 
            this.propertyTextBox.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox.Location = new System.Drawing.Point(208, 105);
            this.propertyTextBox.Name = "propertyTextBox";
            this.propertyTextBox.PropName = "User";
            this.propertyTextBox.Size = new System.Drawing.Size(298, 20);
            this.propertyTextBox.TabIndex = 11;
            this.propertyTextBox.Changed += new System.EventHandler(this.propertyTextBox_Changed);
            // 
            // propertyCheckBox5
            // 
            this.propertyCheckBox5.Location = new System.Drawing.Point(403, 55);
            this.propertyCheckBox5.Name = "propertyCheckBox5";
            this.propertyCheckBox5.PropCaption = null;
            this.propertyCheckBox5.Properties.Caption = "propertyCheckBox5";
            this.propertyCheckBox5.PropName = "Commit";
            this.propertyCheckBox5.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox5.TabIndex = 10;
            // 
            // propertyCheckBox6
            // 
            this.propertyCheckBox6.Location = new System.Drawing.Point(403, 6);
            this.propertyCheckBox6.Name = "propertyCheckBox6";
            this.propertyCheckBox6.PropCaption = null;
            this.propertyCheckBox6.Properties.Caption = "propertyCheckBox6";
            this.propertyCheckBox6.PropName = "Locking";
            this.propertyCheckBox6.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox6.TabIndex = 9;
            // 
            // propertyCheckBox7
            // 
            this.propertyCheckBox7.Location = new System.Drawing.Point(403, 31);
            this.propertyCheckBox7.Name = "propertyCheckBox7";
            this.propertyCheckBox7.PropCaption = null;
            this.propertyCheckBox7.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox7.PropName = "View";
            this.propertyCheckBox7.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox7.TabIndex = 8;
            // 
            // propertyCheckBox3
            // 
            this.propertyCheckBox3.Location = new System.Drawing.Point(208, 55);
            this.propertyCheckBox3.Name = "propertyCheckBox3";
            this.propertyCheckBox3.PropCaption = null;
            this.propertyCheckBox3.Properties.Caption = "propertyCheckBox3";
            this.propertyCheckBox3.PropName = "EditPermissions";
            this.propertyCheckBox3.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox3.TabIndex = 7;
            // 
            // propertyCheckBox2
            // 
            this.propertyCheckBox2.Location = new System.Drawing.Point(208, 6);
            this.propertyCheckBox2.Name = "propertyCheckBox2";
            this.propertyCheckBox2.PropCaption = null;
            this.propertyCheckBox2.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox2.PropName = "Delete";
            this.propertyCheckBox2.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox2.TabIndex = 5;
            // 
            // propertyCheckBox1
            // 
            this.propertyCheckBox1.Location = new System.Drawing.Point(208, 31);
            this.propertyCheckBox1.Name = "propertyCheckBox1";
            this.propertyCheckBox1.PropCaption = null;
            this.propertyCheckBox1.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox1.PropName = "Edit";
            this.propertyCheckBox1.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox1.TabIndex = 4;
            // 
            // ixsafenListBox3
            // 
            this.ixsafenListBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.ixsafenListBox3.Location = new System.Drawing.Point(0, 26);
            this.ixsafenListBox3.Name = "ixsafenListBox3";
            this.ixsafenListBox3.Size = new System.Drawing.Size(202, 112);
            this.ixsafenListBox3.TabIndex = 1;
            this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
            // 
            // bPaste
            // 
            this.bPaste.Image = Calculation.Controls.Properties.Resources.paste16;
            this.bPaste.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bPaste.Location = new System.Drawing.Point(69, 0);
            this.bPaste.Name = "bPaste";
            this.bPaste.Size = new System.Drawing.Size(22, 22);
            this.bPaste.TabIndex = 10;
            this.bPaste.Text = "Вставить";
            this.bPaste.Click += new System.EventHandler(this.bPaste_Click);
            // 
            // bCopy
            // 
            this.bCopy.Image = Calculation.Controls.Properties.Resources.copy16;
            this.bCopy.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bCopy.Location = new System.Drawing.Point(47, 0);
            this.bCopy.Name = "bCopy";
            this.bCopy.Size = new System.Drawing.Size(22, 22);
            this.bCopy.TabIndex = 9;
            this.bCopy.Text = "Копировать";
            this.bCopy.Click += new System.EventHandler(this.bCopy_Click);
            // 
            // bRemove
            // 
            this.bRemove.Image = Calculation.Controls.Properties.Resources.bRemove_Values_Image;
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bRemove.Location = new System.Drawing.Point(25, 0);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 5;
            this.bRemove.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.Image = Calculation.Controls.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(3, 0);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // PermissionsListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.Name = "PermissionsListControl";
            this.Size = new System.Drawing.Size(633, 142);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox8.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox5.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox6.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
            this.ResumeLayout(false);

        }

        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenButton bRemove;
        private Calculation.BaseControls.IxsafenButton bAdd;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox3;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox5;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox6;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox7;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox3;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox2;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox1;
        private Calculation.BaseControls.PropertyTextBox propertyTextBox;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox8;
        private Calculation.BaseControls.IxsafenButton bPaste;
        private Calculation.BaseControls.IxsafenButton bCopy;
    }
}
