namespace Calculation.Configurator.Controls
{
	partial class PropertyPermissionsListControl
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
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.bPaste = new Calculation.BaseControls.IxsafenButton();
			this.bCopy = new Calculation.BaseControls.IxsafenButton();
			this.bRemove = new Calculation.BaseControls.IxsafenButton();
			this.bAdd = new Calculation.BaseControls.IxsafenButton();
			this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
			this.propertyTextBox = new Calculation.BaseControls.PropertyTextBox();
			this.propertyCheckBox7 = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBox1 = new Calculation.BaseControls.PropertyCheckBox();
			this.ixsafenListBox3 = new Calculation.BaseControls.IxsafenListBox();
			this.propertyCheckBox2 = new Calculation.BaseControls.PropertyCheckBox();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
			this.ixsafenPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).BeginInit();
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
			// bPaste
			// 
			this.bPaste.Image = global::Calculation.Controls.Properties.Resources.paste16;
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
			this.bCopy.Image = global::Calculation.Controls.Properties.Resources.copy16;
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
			this.bRemove.Image = global::Calculation.Controls.Properties.Resources.bRemove_Values_Image;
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
			this.bAdd.Image = global::Calculation.Controls.Properties.Resources.bAdd_Values_Image;
			this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.bAdd.Location = new System.Drawing.Point(3, 0);
			this.bAdd.Name = "bAdd";
			this.bAdd.Size = new System.Drawing.Size(22, 22);
			this.bAdd.TabIndex = 6;
			this.bAdd.Text = "ixsafenButton1";
			this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
			// 
			// ixsafenPanel2
			// 
			this.ixsafenPanel2.Controls.Add(this.propertyCheckBox2);
			this.ixsafenPanel2.Controls.Add(this.ixsafenPanel1);
			this.ixsafenPanel2.Controls.Add(this.propertyTextBox);
			this.ixsafenPanel2.Controls.Add(this.propertyCheckBox7);
			this.ixsafenPanel2.Controls.Add(this.propertyCheckBox1);
			this.ixsafenPanel2.Controls.Add(this.ixsafenListBox3);
			this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel2.Name = "ixsafenPanel2";
			this.ixsafenPanel2.Size = new System.Drawing.Size(432, 121);
			this.ixsafenPanel2.TabIndex = 2;
			// 
			// propertyTextBox
			// 
			this.propertyTextBox.BackColor = System.Drawing.Color.Transparent;
			this.propertyTextBox.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Position3;
			this.propertyTextBox.Location = new System.Drawing.Point(208, 91);
			this.propertyTextBox.Name = "propertyTextBox";
			this.propertyTextBox.PropName = "User";
			this.propertyTextBox.Size = new System.Drawing.Size(203, 20);
			this.propertyTextBox.TabIndex = 11;
			this.propertyTextBox.Changed += new System.EventHandler(this.propertyTextBox_Changed);
			// 
			// propertyCheckBox7
			// 
			this.propertyCheckBox7.Location = new System.Drawing.Point(208, 31);
			this.propertyCheckBox7.Name = "propertyCheckBox7";
			this.propertyCheckBox7.PropCaption = null;
			this.propertyCheckBox7.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBox7.PropName = "View";
			this.propertyCheckBox7.Size = new System.Drawing.Size(203, 19);
			this.propertyCheckBox7.TabIndex = 8;
			// 
			// propertyCheckBox1
			// 
			this.propertyCheckBox1.Location = new System.Drawing.Point(208, 6);
			this.propertyCheckBox1.Name = "propertyCheckBox1";
			this.propertyCheckBox1.PropCaption = null;
			this.propertyCheckBox1.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBox1.PropName = "Edit";
			this.propertyCheckBox1.Size = new System.Drawing.Size(203, 19);
			this.propertyCheckBox1.TabIndex = 4;
			// 
			// ixsafenListBox3
			// 
			this.ixsafenListBox3.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left);
			this.ixsafenListBox3.Location = new System.Drawing.Point(0, 26);
			this.ixsafenListBox3.Name = "ixsafenListBox3";
			this.ixsafenListBox3.Size = new System.Drawing.Size(202, 85);
			this.ixsafenListBox3.TabIndex = 1;
			this.ixsafenListBox3.SelectedIndexChanged += new System.EventHandler(this.ixsafenListBox3_SelectedIndexChanged);
			// 
			// propertyCheckBox2
			// 
			this.propertyCheckBox2.Location = new System.Drawing.Point(208, 56);
			this.propertyCheckBox2.Name = "propertyCheckBox2";
			this.propertyCheckBox2.PropCaption = null;
			this.propertyCheckBox2.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBox2.PropName = "ManualEdit";
			this.propertyCheckBox2.Size = new System.Drawing.Size(203, 19);
			this.propertyCheckBox2.TabIndex = 12;
			// 
			// PropertyPermissionsListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ixsafenPanel2);
			this.Name = "PropertyPermissionsListControl";
			this.Size = new System.Drawing.Size(432, 121);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
			this.ixsafenPanel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox7.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Calculation.Controls.IxsafenPanel ixsafenPanel1;
		private Calculation.Controls.IxsafenPanel ixsafenPanel2;
		private BaseControls.IxsafenButton bRemove;
		private BaseControls.IxsafenButton bAdd;
		private BaseControls.IxsafenListBox ixsafenListBox3;
		private BaseControls.PropertyCheckBox propertyCheckBox7;
		private BaseControls.PropertyCheckBox propertyCheckBox1;
		private BaseControls.PropertyTextBox propertyTextBox;
		private BaseControls.IxsafenButton bPaste;
		private BaseControls.IxsafenButton bCopy;
		private BaseControls.PropertyCheckBox propertyCheckBox2;
	}
}
