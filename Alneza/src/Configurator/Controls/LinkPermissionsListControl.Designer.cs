using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Configurator.Controls
{
    partial class LinkPermissionsListControl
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
            this.components = new System.ComponentModel.Container();
            this.ixsafenPanel1 = new global::Calculation.Controls.IxsafenPanel();
            this.ixsafenPanel2 = new global::Calculation.Controls.IxsafenPanel();
            this.propertyCheckBox8 = new global::Calculation.BaseControls.PropertyCheckBox();
            this.bPaste = new global::Calculation.BaseControls.IxsafenButton();
            this.bCopy = new global::Calculation.BaseControls.IxsafenButton();
            this.bRemove = new global::Calculation.BaseControls.IxsafenButton();
            this.bAdd = new global::Calculation.BaseControls.IxsafenButton();
            this.propertyTextBox = new global::Calculation.BaseControls.PropertyTextBox();
            this.propertyCheckBox7 = new global::Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox2 = new global::Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox1 = new global::Calculation.BaseControls.PropertyCheckBox();
            this.ixsafenListBox3 = new global::Calculation.BaseControls.IxsafenListBox();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox8.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).BeginInit();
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
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox7);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox2);
            this.ixsafenPanel2.Controls.Add(this.propertyCheckBox1);
            this.ixsafenPanel2.Controls.Add(this.ixsafenListBox3);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(528, 138);
            this.ixsafenPanel2.TabIndex = 2;
            // 
            // propertyCheckBox8
            // 
            this.propertyCheckBox8.Location = new System.Drawing.Point(208, 56);
            this.propertyCheckBox8.Name = "propertyCheckBox8";
            this.propertyCheckBox8.PropCaption = null;
            this.propertyCheckBox8.Properties.Caption = "propertyCheckBox8";
            this.propertyCheckBox8.PropName = "Select";
            this.propertyCheckBox8.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox8.TabIndex = 12;
            // 
            // bPaste
            // 
            this.bPaste.Image = global::Calculation.Properties.Resources.paste16;
            this.bPaste.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bPaste.Location = new System.Drawing.Point(69, 0);
            this.bPaste.Name = "bPaste";
            this.bPaste.Size = new System.Drawing.Size(22, 22);
            this.bPaste.TabIndex = 8;
            this.bPaste.Text = "Вставить";
            this.bPaste.Click += new System.EventHandler(this.bPaste_Click);
            // 
            // bCopy
            // 
            this.bCopy.Image = global::Calculation.Properties.Resources.copy16;
            this.bCopy.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bCopy.Location = new System.Drawing.Point(47, 0);
            this.bCopy.Name = "bCopy";
            this.bCopy.Size = new System.Drawing.Size(22, 22);
            this.bCopy.TabIndex = 7;
            this.bCopy.Text = "Копировать";
            this.bCopy.Click += new System.EventHandler(this.bCopy_Click);
            // 
            // bRemove
            // 
            this.bRemove.Image = global::Calculation.Properties.Resources.bRemove_Values_Image;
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
            this.bAdd.Image = global::Calculation.Properties.Resources.bAdd_Values_Image;
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(3, 0);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 6;
            this.bAdd.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // propertyTextBox
            // 
            this.propertyTextBox.BackColor = System.Drawing.Color.Transparent;
            this.propertyTextBox.LabelPosition = global::Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.HorizontalTop;
            this.propertyTextBox.Location = new System.Drawing.Point(208, 106);
            this.propertyTextBox.Name = "propertyTextBox";
            this.propertyTextBox.PropName = "User";
            this.propertyTextBox.Size = new System.Drawing.Size(298, 20);
            this.propertyTextBox.TabIndex = 11;
            // 
            // propertyCheckBox7
            // 
            this.propertyCheckBox7.Location = new System.Drawing.Point(208, 81);
            this.propertyCheckBox7.Name = "propertyCheckBox7";
            this.propertyCheckBox7.PropCaption = null;
            this.propertyCheckBox7.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox7.PropName = "View";
            this.propertyCheckBox7.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBox7.TabIndex = 8;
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
            this.ixsafenListBox3.Size = new System.Drawing.Size(202, 108);
            this.ixsafenListBox3.TabIndex = 1;
            this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
            // 
            // LinkPermissionsListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenPanel2);
            this.Name = "LinkPermissionsListControl";
            this.Size = new System.Drawing.Size(528, 138);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox8.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.BaseControls.IxsafenListBox ixsafenListBox1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox2;
        private Calculation.BaseControls.IxsafenButton bRemove;
        private Calculation.BaseControls.IxsafenButton bAdd;
        private Calculation.BaseControls.IxsafenListBox ixsafenListBox3;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox7;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox2;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox1;
        private Calculation.BaseControls.PropertyTextBox propertyTextBox;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox8;
        private BaseControls.IxsafenButton bPaste;
        private BaseControls.IxsafenButton bCopy;
    }
}
