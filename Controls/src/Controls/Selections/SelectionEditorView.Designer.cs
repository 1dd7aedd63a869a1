#if !DNXCORE50
namespace Controls.Selections
{
	partial class SelectionEditorView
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainTree = new Calculation.BaseControls.CustomTreeView();
			this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
			this.panelProps = new Calculation.Controls.IxsafenPanel();
			this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
			this.cbRelation = new Calculation.BaseControls.IxsafenComboBox();
			this.tbProperty = new Calculation.BaseControls.IxsafenTextBox();
			this.alnezaLabel3 = new Calculation.BaseControls.IxsafenLabel();
			this.alnezaLabel2 = new Calculation.BaseControls.IxsafenLabel();
			this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
			((System.ComponentModel.ISupportInitialize)(this.panelProps)).BeginInit();
			this.panelProps.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbRelation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbProperty.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// mainTree
			// 
			this.mainTree.AutoScroll = true;
			this.mainTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTree.EnableDragDrop = true;
			this.mainTree.HotTracking = true;
			this.mainTree.ImageIndex = 0;
			this.mainTree.ImageKey = "";
			this.mainTree.Indent = 19;
			this.mainTree.LineColor = System.Drawing.Color.Black;
			this.mainTree.Location = new System.Drawing.Point(0, 0);
			this.mainTree.MultiSelect = true;
			this.mainTree.Name = "mainTree";
			this.mainTree.ShowCheckBoxes = false;
			this.mainTree.ShowLines = true;
			this.mainTree.ShowNodeToolTips = true;
			this.mainTree.ShowPlusMinus = true;
			this.mainTree.Size = new System.Drawing.Size(373, 173);
			this.mainTree.TabIndex = 6;
			this.mainTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.mainTree_AfterSelect);
			// 
			// collapsibleSplitter1
			// 
			this.collapsibleSplitter1.AnimationDelay = 20;
			this.collapsibleSplitter1.AnimationStep = 20;
			this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
			this.collapsibleSplitter1.ControlToHide = this.panelProps;
			this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.collapsibleSplitter1.ExpandParentForm = false;
			this.collapsibleSplitter1.Location = new System.Drawing.Point(0, 173);
			this.collapsibleSplitter1.Name = "collapsibleSplitter1";
			this.collapsibleSplitter1.TabIndex = 5;
			this.collapsibleSplitter1.TabStop = false;
			this.collapsibleSplitter1.UseAnimations = false;
			this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
			// 
			// panelProps
			// 
			this.panelProps.Controls.Add(this.formTextBox1);
			this.panelProps.Controls.Add(this.cbRelation);
			this.panelProps.Controls.Add(this.tbProperty);
			this.panelProps.Controls.Add(this.alnezaLabel3);
			this.panelProps.Controls.Add(this.alnezaLabel2);
			this.panelProps.Controls.Add(this.alnezaLabel1);
			this.panelProps.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelProps.Location = new System.Drawing.Point(0, 181);
			this.panelProps.Name = "panelProps";
			this.panelProps.Size = new System.Drawing.Size(373, 248);
			this.panelProps.TabIndex = 4;
			// 
			// formTextBox1
			// 
			this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
			this.formTextBox1.EnabledEditor = true;
			this.formTextBox1.Hidded = false;
			this.formTextBox1.Index = 0;
			this.formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Top;
			this.formTextBox1.Location = new System.Drawing.Point(13, 141);
			this.formTextBox1.Name = "formTextBox1";
			this.formTextBox1.PropertyImage = null;
			this.formTextBox1.PropName = null;
			this.formTextBox1.SetOnChange = false;
			this.formTextBox1.Size = new System.Drawing.Size(250, 40);
			this.formTextBox1.TabIndex = 3;
			this.formTextBox1.VisibleEditor = true;
			// 
			// cbRelation
			// 
			this.cbRelation.Location = new System.Drawing.Point(13, 89);
			this.cbRelation.Name = "cbRelation";
			this.cbRelation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbRelation.Size = new System.Drawing.Size(250, 20);
			this.cbRelation.TabIndex = 2;
			this.cbRelation.SelectedIndexChanged += new System.EventHandler(this.cbRelation_SelectedIndexChanged);
			// 
			// tbProperty
			// 
			this.tbProperty.Location = new System.Drawing.Point(13, 31);
			this.tbProperty.Name = "tbProperty";
			this.tbProperty.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.tbProperty.Properties.ReadOnly = true;
			this.tbProperty.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tbProperty_Properties_ButtonClick);
			this.tbProperty.Size = new System.Drawing.Size(250, 20);
			this.tbProperty.TabIndex = 1;
			// 
			// alnezaLabel3
			// 
			this.alnezaLabel3.Location = new System.Drawing.Point(13, 116);
			this.alnezaLabel3.Name = "alnezaLabel3";
			this.alnezaLabel3.Size = new System.Drawing.Size(48, 13);
			this.alnezaLabel3.TabIndex = 0;
			this.alnezaLabel3.Text = "Значение";
			// 
			// alnezaLabel2
			// 
			this.alnezaLabel2.Location = new System.Drawing.Point(13, 63);
			this.alnezaLabel2.Name = "alnezaLabel2";
			this.alnezaLabel2.Size = new System.Drawing.Size(42, 13);
			this.alnezaLabel2.TabIndex = 0;
			this.alnezaLabel2.Text = "Условие";
			// 
			// alnezaLabel1
			// 
			this.alnezaLabel1.Location = new System.Drawing.Point(13, 6);
			this.alnezaLabel1.Name = "alnezaLabel1";
			this.alnezaLabel1.Size = new System.Drawing.Size(48, 13);
			this.alnezaLabel1.TabIndex = 0;
			this.alnezaLabel1.Text = "Свойство";
			// 
			// SelectionEditorView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainTree);
			this.Controls.Add(this.collapsibleSplitter1);
			this.Controls.Add(this.panelProps);
			this.Name = "SelectionEditorView";
			this.Size = new System.Drawing.Size(373, 429);
			((System.ComponentModel.ISupportInitialize)(this.panelProps)).EndInit();
			this.panelProps.ResumeLayout(false);
			this.panelProps.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbRelation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbProperty.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private Calculation.BaseControls.CustomTreeView mainTree;
		private Calculation.Controls.CollapsibleSplitter collapsibleSplitter1;
		private Calculation.Controls.IxsafenPanel panelProps;
		private Calculation.BaseControls.IxsafenTextBox tbProperty;
		private Calculation.BaseControls.IxsafenLabel alnezaLabel1;
		private Calculation.BaseControls.IxsafenComboBox cbRelation;
		private Calculation.BaseControls.IxsafenLabel alnezaLabel3;
		private Calculation.BaseControls.IxsafenLabel alnezaLabel2;
		private Calculation.Controls.FormsDesigner.Controls.FormTextBox formTextBox1;
	}
}
#endif
