namespace QuadeDor
{
	partial class PrintComplectDialog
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new Calculation.BaseControls.IxsafenLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.nLast = new Calculation.BaseControls.IxsafenNumericUpDown();
			this.nFirst = new Calculation.BaseControls.IxsafenNumericUpDown();
			this.label3 = new Calculation.BaseControls.IxsafenLabel();
			this.label2 = new Calculation.BaseControls.IxsafenLabel();
			this.rbSelected = new System.Windows.Forms.RadioButton();
			this.rbSome = new System.Windows.Forms.RadioButton();
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.label4 = new Calculation.BaseControls.IxsafenLabel();
			this.nCopies = new Calculation.BaseControls.IxsafenNumericUpDown();
			this.label5 = new Calculation.BaseControls.IxsafenLabel();
			this.label6 = new Calculation.BaseControls.IxsafenLabel();
			this.cbPrinter = new Calculation.BaseControls.IxsafenComboBox();
			this.label7 = new Calculation.BaseControls.IxsafenLabel();
			this.bOptions = new Calculation.BaseControls.IxsafenButton();
			this.bPrint = new Calculation.BaseControls.IxsafenButton();
			this.bCancel = new Calculation.BaseControls.IxsafenButton();
			this.label8 = new Calculation.BaseControls.IxsafenLabel();
			this.label9 = new Calculation.BaseControls.IxsafenLabel();
			this.label10 = new Calculation.BaseControls.IxsafenLabel();
			this.label11 = new Calculation.BaseControls.IxsafenLabel();
			this.lPortName = new Calculation.BaseControls.IxsafenLabel();
			this.lComment = new Calculation.BaseControls.IxsafenLabel();
			this.lDriverName = new Calculation.BaseControls.IxsafenLabel();
			this.lStatus = new Calculation.BaseControls.IxsafenLabel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.bCollapse = new System.Windows.Forms.ToolStripMenuItem();
			this.bExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.bSelect = new System.Windows.Forms.ToolStripMenuItem();
			this.bDeselect = new System.Windows.Forms.ToolStripMenuItem();
			this.stateImageList = new System.Windows.Forms.ImageList(this.components);
			this.checkImageList = new System.Windows.Forms.ImageList(this.components);
			this.treeList1 = new System.Windows.Forms.TreeView();
			this.customTreeView = new Calculation.BaseControls.CustomTreeView();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nLast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nLast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nCopies.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nCopies)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbPrinter.Properties)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 389);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Страниц для печати";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.nLast);
			this.groupBox1.Controls.Add(this.nFirst);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.rbSelected);
			this.groupBox1.Controls.Add(this.rbSome);
			this.groupBox1.Controls.Add(this.rbAll);
			this.groupBox1.Location = new System.Drawing.Point(510, 159);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(248, 99);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Диапазон печати";
			// 
			// nLast
			// 
			this.nLast.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.nLast.Location = new System.Drawing.Point(162, 42);
			this.nLast.Name = "nLast";
			this.nLast.Size = new System.Drawing.Size(40, 20);
			this.nLast.TabIndex = 5;
			this.nLast.ValueChanged += new System.EventHandler(this.nFirst_ValueChanged);
			// 
			// nFirst
			// 
			this.nFirst.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.nFirst.Location = new System.Drawing.Point(100, 42);
			this.nFirst.Name = "nFirst";
			this.nFirst.Size = new System.Drawing.Size(40, 20);
			this.nFirst.TabIndex = 4;
			this.nFirst.ValueChanged += new System.EventHandler(this.nFirst_ValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(142, 44);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(12, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "по";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(88, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(5, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "с";
			// 
			// rbSelected
			// 
			this.rbSelected.AutoSize = true;
			this.rbSelected.Location = new System.Drawing.Point(6, 65);
			this.rbSelected.Name = "rbSelected";
			this.rbSelected.Size = new System.Drawing.Size(81, 17);
			this.rbSelected.TabIndex = 1;
			this.rbSelected.TabStop = true;
			this.rbSelected.Text = "Выборочно";
			this.rbSelected.UseVisualStyleBackColor = true;
			this.rbSelected.CheckedChanged += new System.EventHandler(this.rbSome_CheckedChanged);
			// 
			// rbSome
			// 
			this.rbSome.AutoSize = true;
			this.rbSome.Location = new System.Drawing.Point(6, 42);
			this.rbSome.Name = "rbSome";
			this.rbSome.Size = new System.Drawing.Size(76, 17);
			this.rbSome.TabIndex = 1;
			this.rbSome.TabStop = true;
			this.rbSome.Text = "Страницы";
			this.rbSome.UseVisualStyleBackColor = true;
			this.rbSome.CheckedChanged += new System.EventHandler(this.rbSome_CheckedChanged);
			// 
			// rbAll
			// 
			this.rbAll.AutoSize = true;
			this.rbAll.Location = new System.Drawing.Point(6, 19);
			this.rbAll.Name = "rbAll";
			this.rbAll.Size = new System.Drawing.Size(42, 17);
			this.rbAll.TabIndex = 0;
			this.rbAll.TabStop = true;
			this.rbAll.Text = "Все";
			this.rbAll.UseVisualStyleBackColor = true;
			this.rbAll.CheckedChanged += new System.EventHandler(this.rbSome_CheckedChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(507, 284);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(63, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Число копий";
			// 
			// nCopies
			// 
			this.nCopies.EditValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nCopies.Location = new System.Drawing.Point(582, 282);
			this.nCopies.Name = "nCopies";
			this.nCopies.Properties.MaxValue = new decimal(new int[] {
			1410065408,
			2,
			0,
			0});
			this.nCopies.Properties.MinValue = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nCopies.Size = new System.Drawing.Size(54, 20);
			this.nCopies.TabIndex = 4;
			this.nCopies.ValueChanged += new System.EventHandler(this.nCopies_ValueChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(9, 143);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(58, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Документы";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(507, 143);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(37, 13);
			this.label6.TabIndex = 6;
			this.label6.Text = "Печать";
			// 
			// cbPrinter
			// 
			this.cbPrinter.Location = new System.Drawing.Point(12, 21);
			this.cbPrinter.Name = "cbPrinter";
			this.cbPrinter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbPrinter.Size = new System.Drawing.Size(620, 20);
			this.cbPrinter.TabIndex = 7;
			this.cbPrinter.SelectedIndexChanged += new System.EventHandler(this.cbPrinter_SelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(9, 5);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(43, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "Принтер";
			// 
			// bOptions
			// 
			this.bOptions.Location = new System.Drawing.Point(638, 17);
			this.bOptions.Name = "bOptions";
			this.bOptions.Size = new System.Drawing.Size(121, 27);
			this.bOptions.TabIndex = 9;
			this.bOptions.Text = "Свойства...";
			this.bOptions.Click += new System.EventHandler(this.bOptions_Click);
			// 
			// bPrint
			// 
			this.bPrint.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bPrint.Location = new System.Drawing.Point(510, 357);
			this.bPrint.Name = "bPrint";
			this.bPrint.Size = new System.Drawing.Size(121, 27);
			this.bPrint.TabIndex = 10;
			this.bPrint.Text = "Печать";
			this.bPrint.Click += new System.EventHandler(this.bPrint_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(637, 357);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(121, 27);
			this.bCancel.TabIndex = 11;
			this.bCancel.Text = "Отмена";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(9, 95);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(31, 13);
			this.label8.TabIndex = 12;
			this.label8.Text = "Место";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(9, 75);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(18, 13);
			this.label9.TabIndex = 12;
			this.label9.Text = "Тип";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(9, 55);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(54, 13);
			this.label10.TabIndex = 12;
			this.label10.Text = "Состояние";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(9, 115);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(71, 13);
			this.label11.TabIndex = 12;
			this.label11.Text = "Комментарий:";
			// 
			// lPortName
			// 
			this.lPortName.Location = new System.Drawing.Point(95, 95);
			this.lPortName.Name = "lPortName";
			this.lPortName.Size = new System.Drawing.Size(28, 13);
			this.lPortName.TabIndex = 12;
			this.lPortName.Text = "label8";
			// 
			// lComment
			// 
			this.lComment.Location = new System.Drawing.Point(95, 115);
			this.lComment.Name = "lComment";
			this.lComment.Size = new System.Drawing.Size(28, 13);
			this.lComment.TabIndex = 12;
			this.lComment.Text = "label8";
			// 
			// lDriverName
			// 
			this.lDriverName.Location = new System.Drawing.Point(95, 75);
			this.lDriverName.Name = "lDriverName";
			this.lDriverName.Size = new System.Drawing.Size(28, 13);
			this.lDriverName.TabIndex = 12;
			this.lDriverName.Text = "label8";
			// 
			// lStatus
			// 
			this.lStatus.Location = new System.Drawing.Point(95, 55);
			this.lStatus.Name = "lStatus";
			this.lStatus.Size = new System.Drawing.Size(28, 13);
			this.lStatus.TabIndex = 12;
			this.lStatus.Text = "label8";
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bCollapse,
			this.bExpand,
			this.bSelect,
			this.bDeselect});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(182, 92);
			// 
			// bCollapse
			// 
			this.bCollapse.Name = "bCollapse";
			this.bCollapse.Size = new System.Drawing.Size(181, 22);
			this.bCollapse.Text = "Свернуть всё";
			this.bCollapse.Click += new System.EventHandler(this.bCollapse_Click);
			// 
			// bExpand
			// 
			this.bExpand.Name = "bExpand";
			this.bExpand.Size = new System.Drawing.Size(181, 22);
			this.bExpand.Text = "Развернуть всё";
			this.bExpand.Click += new System.EventHandler(this.bExpand_Click);
			// 
			// bSelect
			// 
			this.bSelect.Name = "bSelect";
			this.bSelect.Size = new System.Drawing.Size(181, 22);
			this.bSelect.Text = "Отметить всё";
			this.bSelect.Click += new System.EventHandler(this.bSelect_Click);
			// 
			// bDeselect
			// 
			this.bDeselect.Name = "bDeselect";
			this.bDeselect.Size = new System.Drawing.Size(181, 22);
			this.bDeselect.Text = "Убрать все отметки";
			this.bDeselect.Click += new System.EventHandler(this.bDeselect_Click);
			// 
			// stateImageList
			// 
			this.stateImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.stateImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.stateImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// checkImageList
			// 
			this.checkImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.checkImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.checkImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// treeList1
			// 
			this.treeList1.CheckBoxes = true;
			this.treeList1.ContextMenuStrip = this.contextMenuStrip1;
			this.treeList1.ImageIndex = 0;
			this.treeList1.ImageList = this.stateImageList;
			this.treeList1.Location = new System.Drawing.Point(12, 161);
			this.treeList1.Name = "treeList1";
			this.treeList1.SelectedImageIndex = 0;
			this.treeList1.Size = new System.Drawing.Size(255, 69);
			this.treeList1.TabIndex = 13;
			this.treeList1.Visible = false;
			this.treeList1.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeList_AfterCheck);
			this.treeList1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeList_NodeMouseClick);
			// 
			// customTreeView
			// 
			this.customTreeView.AutoScroll = true;
			this.customTreeView.ContextMenuStrip = this.contextMenuStrip1;
            this.customTreeView.EnableDragDrop = true;
			this.customTreeView.HotTracking = true;
			this.customTreeView.ImageIndex = 0;
			this.customTreeView.ImageKey = "";
			this.customTreeView.Indent = 19;
			this.customTreeView.LineColor = System.Drawing.Color.Black;
			this.customTreeView.Location = new System.Drawing.Point(12, 161);
			this.customTreeView.MultiSelect = true;
			this.customTreeView.Name = "customTreeView";
			this.customTreeView.ShowCheckBoxes = true;
			this.customTreeView.ShowLines = true;
			this.customTreeView.ShowNodeToolTips = true;
			this.customTreeView.ShowPlusMinus = true;
			this.customTreeView.Size = new System.Drawing.Size(489, 222);
			this.customTreeView.TabIndex = 15;
			this.customTreeView.AfterCheck += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.customTreeView_AfterCheck);
			// 
			// PrintComplectDialog
			// 
			this.AcceptButton = this.bPrint;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(771, 416);
			this.Controls.Add(this.customTreeView);
			this.Controls.Add(this.treeList1);
			this.Controls.Add(this.lStatus);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.lDriverName);
			this.Controls.Add(this.lComment);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.lPortName);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.bOptions);
			this.Controls.Add(this.bPrint);
			this.Controls.Add(this.cbPrinter);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nCopies);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrintComplectDialog";
			this.Text = "Печать комплекта документов";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nLast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nLast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nCopies.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nCopies)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbPrinter.Properties)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private Calculation.BaseControls.IxsafenLabel label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private Calculation.BaseControls.IxsafenLabel label3;
		private Calculation.BaseControls.IxsafenLabel label2;
		private System.Windows.Forms.RadioButton rbSome;
		private System.Windows.Forms.RadioButton rbAll;
		private Calculation.BaseControls.IxsafenLabel label4;
		private Calculation.BaseControls.IxsafenNumericUpDown nCopies;
		private Calculation.BaseControls.IxsafenLabel label5;
		private Calculation.BaseControls.IxsafenLabel label6;
		private Calculation.BaseControls.IxsafenComboBox cbPrinter;
		private Calculation.BaseControls.IxsafenLabel label7;
		private Calculation.BaseControls.IxsafenButton bOptions;
		private Calculation.BaseControls.IxsafenButton bPrint;
		private Calculation.BaseControls.IxsafenButton bCancel;
		private System.Windows.Forms.RadioButton rbSelected;
		private System.Windows.Forms.ImageList stateImageList;

		private System.Windows.Forms.ImageList checkImageList;
		private Calculation.BaseControls.IxsafenLabel label8;
		private Calculation.BaseControls.IxsafenLabel label9;
		private Calculation.BaseControls.IxsafenLabel label10;
		private Calculation.BaseControls.IxsafenLabel label11;
		private Calculation.BaseControls.IxsafenLabel lPortName;
		private Calculation.BaseControls.IxsafenLabel lComment;
		private Calculation.BaseControls.IxsafenLabel lDriverName;
		private Calculation.BaseControls.IxsafenLabel lStatus;
		private Calculation.BaseControls.IxsafenNumericUpDown nLast;
		private Calculation.BaseControls.IxsafenNumericUpDown nFirst;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem bCollapse;
		private System.Windows.Forms.ToolStripMenuItem bExpand;
		private System.Windows.Forms.ToolStripMenuItem bSelect;
		private System.Windows.Forms.ToolStripMenuItem bDeselect;
		private System.Windows.Forms.TreeView treeList1;
		private Calculation.BaseControls.CustomTreeView customTreeView;
	}
}
