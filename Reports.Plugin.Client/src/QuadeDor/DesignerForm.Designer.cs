namespace QuadeDor
{
    partial class DesignerForm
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
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignerForm));
            this.alnezaPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenNavigator = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.propertyGrid = new Calculation.BaseControls.BasePropertyGrid();
            this.ixsafenSplitter2 = new Calculation.BaseControls.IxsafenSplitter();
            this.structureTree = new QuadeDor.Designer.StructureTree();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.toolBarMain = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.zoomItem = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemZoomTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
            this.toolbarFormat = new DevExpress.XtraBars.Bar();
            this.itemAlignText = new DevExpress.XtraBars.BarButtonItem();
            this.itemColor = new DevExpress.XtraBars.BarButtonItem();
            this.barEditColor = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemColorEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.itemSelectFont = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemFontEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemFontEdit();
            this.itemSelectFontSize = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.barItems = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.itemAlign = new DevExpress.XtraBars.BarButtonItem();
            this.repositoryItemColorEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).BeginInit();
            this.alnezaPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator)).BeginInit();
            this.ixsafenNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFontEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // alnezaPanel1
            // 
            this.alnezaPanel1.Controls.Add(this.ixsafenNavigator);
            this.alnezaPanel1.Controls.Add(this.collapsibleSplitter1);
            this.alnezaPanel1.Controls.Add(this.panelControl1);
            this.alnezaPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaPanel1.Location = new System.Drawing.Point(29, 31);
            this.alnezaPanel1.Name = "alnezaPanel1";
            this.alnezaPanel1.Size = new System.Drawing.Size(990, 574);
            this.alnezaPanel1.TabIndex = 8;
            // 
            // ixsafenNavigator
            // 
            this.ixsafenNavigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Bottom;
            this.ixsafenNavigator.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator.Name = "ixsafenNavigator";
            this.barManager1.SetPopupContextMenu(this.ixsafenNavigator, this.popupMenu);
            this.ixsafenNavigator.SelectedTabPage = this.xtraTabPage1;
            this.ixsafenNavigator.Size = new System.Drawing.Size(686, 574);
            this.ixsafenNavigator.TabIndex = 2;
            this.ixsafenNavigator.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1});
            this.ixsafenNavigator.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator_SelectedPageChanged);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(680, 546);
            this.xtraTabPage1.Text = "xtraTabPage1";
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.panelControl1;
            this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(686, 0);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 1;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Windows2000;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.propertyGrid);
            this.panelControl1.Controls.Add(this.ixsafenSplitter2);
            this.panelControl1.Controls.Add(this.structureTree);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelControl1.Location = new System.Drawing.Point(694, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(296, 574);
            this.panelControl1.TabIndex = 0;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.propertyGrid.Location = new System.Drawing.Point(2, 273);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Renderer = toolStripSystemRenderer1;
            this.propertyGrid.Size = new System.Drawing.Size(292, 299);
            this.propertyGrid.SpliterSet = false;
            this.propertyGrid.TabIndex = 5;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // ixsafenSplitter2
            // 
            this.ixsafenSplitter2.AnimationDelay = 20;
            this.ixsafenSplitter2.AnimationStep = 20;
            this.ixsafenSplitter2.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.ixsafenSplitter2.ControlToHide = this.structureTree;
            this.ixsafenSplitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenSplitter2.ExpandParentForm = false;
            this.ixsafenSplitter2.Location = new System.Drawing.Point(2, 265);
            this.ixsafenSplitter2.Name = "ixsafenSplitter2";
            this.ixsafenSplitter2.TabIndex = 4;
            this.ixsafenSplitter2.TabStop = false;
            this.ixsafenSplitter2.UseAnimations = false;
            this.ixsafenSplitter2.VisualStyle = Calculation.BaseControls.VisualStyles.Windows2000;
            // 
            // structureTree
            // 
            this.structureTree.AllowDrop = true;
            this.structureTree.AutoScroll = true;
            this.structureTree.Dock = System.Windows.Forms.DockStyle.Top;
            this.structureTree.EnableDragDrop = true;
            this.structureTree.HotTracking = true;
            this.structureTree.ImageIndex = 0;
            this.structureTree.ImageKey = "";
            this.structureTree.Indent = 19;
            this.structureTree.LineColor = System.Drawing.Color.Black;
            this.structureTree.Location = new System.Drawing.Point(2, 2);
            this.structureTree.MultiSelect = true;
            this.structureTree.Name = "structureTree";
            this.barManager1.SetPopupContextMenu(this.structureTree, this.popupMenu);
            this.structureTree.ShowCheckBoxes = false;
            this.structureTree.ShowLines = true;
            this.structureTree.ShowNodeToolTips = true;
            this.structureTree.ShowPlusMinus = true;
            this.structureTree.Size = new System.Drawing.Size(292, 263);
            this.structureTree.TabIndex = 3;
            this.structureTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.structureTree_AfterSelect);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Отчеты|*.drep";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Отчеты|*.drep| Excel 2003 files|*.xls| Excel 2007 files|*.xlsx";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(23, 19);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(23, 19);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(23, 19);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(23, 19);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(23, 19);
            this.toolStripMenuItem5.Text = "toolStripMenuItem5";
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBarMain,
            this.bar3,
            this.toolbarFormat,
            this.barItems});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barButtonItem2,
            this.itemSelectFont,
            this.itemSelectFontSize,
            this.itemAlign,
            this.itemColor,
            this.barStaticItem1,
            this.zoomItem,
            this.itemAlignText,
            this.barEditColor});
            this.barManager1.MaxItemId = 15;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemFontEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemColorEdit1,
            this.repositoryItemZoomTrackBar1,
            this.repositoryItemColorEdit2});
            this.barManager1.StatusBar = this.bar3;
            this.barManager1.TransparentEditors = true;
            this.popupMenu.Manager = this.barManager1;
            this.popupMenu.Name = "popupMenu";
            this.popupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.popupMenu_BeforePopup);
            // 
            // toolBarMain
            // 
            this.toolBarMain.BarName = "Tools";
            this.toolBarMain.DockCol = 0;
            this.toolBarMain.DockRow = 0;
            this.toolBarMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolBarMain.OptionsBar.AllowQuickCustomization = false;
            this.toolBarMain.OptionsBar.DisableCustomization = true;
            this.toolBarMain.Text = "Tools";
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.zoomItem)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem1.Id = 10;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.Size = new System.Drawing.Size(23, 0);
            this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // zoomItem
            // 
            this.zoomItem.Caption = "Масштаб";
            this.zoomItem.Edit = this.repositoryItemZoomTrackBar1;
            this.zoomItem.EditWidth = 122;
            this.zoomItem.Id = 11;
            this.zoomItem.Name = "zoomItem";
            this.zoomItem.EditValueChanged += new System.EventHandler(this.barEditItem1_EditValueChanged);
            // 
            // repositoryItemZoomTrackBar1
            // 
            this.repositoryItemZoomTrackBar1.Maximum = 20;
            this.repositoryItemZoomTrackBar1.Middle = 5;
            this.repositoryItemZoomTrackBar1.Name = "repositoryItemZoomTrackBar1";
            this.repositoryItemZoomTrackBar1.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownRight;
            // 
            // toolbarFormat
            // 
            this.toolbarFormat.BarName = "Custom 5";
            this.toolbarFormat.DockCol = 1;
            this.toolbarFormat.DockRow = 0;
            this.toolbarFormat.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolbarFormat.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.itemAlignText),
            new DevExpress.XtraBars.LinkPersistInfo(this.itemColor),
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditColor),
            new DevExpress.XtraBars.LinkPersistInfo(this.itemSelectFont),
            new DevExpress.XtraBars.LinkPersistInfo(this.itemSelectFontSize)});
            this.toolbarFormat.Offset = 24;
            this.toolbarFormat.OptionsBar.AllowQuickCustomization = false;
            this.toolbarFormat.Text = "Custom 5";
            // 
            // itemAlignText
            // 
            this.itemAlignText.ActAsDropDown = true;
            this.itemAlignText.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.itemAlignText.Caption = "Выравнивание текста";
            this.itemAlignText.Glyph = ((System.Drawing.Image)(resources.GetObject("itemAlignText.Glyph")));
            this.itemAlignText.Id = 12;
            this.itemAlignText.Name = "itemAlignText";
            // 
            // itemColor
            // 
            this.itemColor.ActAsDropDown = true;
            this.itemColor.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.itemColor.Caption = "Цвет текста";
            this.itemColor.Glyph = ((System.Drawing.Image)(resources.GetObject("itemColor.Glyph")));
            this.itemColor.Id = 9;
            this.itemColor.Name = "itemColor";
            this.itemColor.Visibility = DevExpress.XtraBars.BarItemVisibility.OnlyInCustomizing;
            // 
            // barEditColor
            // 
            this.barEditColor.Caption = "Цвет текста";
            this.barEditColor.Edit = this.repositoryItemColorEdit2;
            this.barEditColor.Id = 14;
            this.barEditColor.Name = "barEditColor";
            this.barEditColor.EditValueChanged += new System.EventHandler(this.barEditColor_EditValueChanged);
            // 
            // repositoryItemColorEdit2
            // 
            this.repositoryItemColorEdit2.AutoHeight = false;
            this.repositoryItemColorEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemColorEdit2.Name = "repositoryItemColorEdit2";
            // 
            // itemSelectFont
            // 
            this.itemSelectFont.Caption = "Шрифт";
            this.itemSelectFont.Edit = this.repositoryItemFontEdit1;
            this.itemSelectFont.EditWidth = 114;
            this.itemSelectFont.Id = 5;
            this.itemSelectFont.Name = "itemSelectFont";
            this.itemSelectFont.EditValueChanged += new System.EventHandler(this.itemSelectFont_EditValueChanged);
            // 
            // repositoryItemFontEdit1
            // 
            this.repositoryItemFontEdit1.AutoHeight = false;
            this.repositoryItemFontEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemFontEdit1.Name = "repositoryItemFontEdit1";
            // 
            // itemSelectFontSize
            // 
            this.itemSelectFontSize.Caption = "Размер шрифта";
            this.itemSelectFontSize.Edit = this.repositoryItemComboBox1;
            this.itemSelectFontSize.Id = 6;
            this.itemSelectFontSize.Name = "itemSelectFontSize";
            this.itemSelectFontSize.EditValueChanged += new System.EventHandler(this.itemSelectFontSize_EditValueChanged);
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72"});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // barItems
            // 
            this.barItems.BarName = "Custom 6";
            this.barItems.DockCol = 0;
            this.barItems.DockRow = 0;
            this.barItems.DockStyle = DevExpress.XtraBars.BarDockStyle.Left;
            this.barItems.FloatLocation = new System.Drawing.Point(317, 190);
            this.barItems.OptionsBar.AllowQuickCustomization = false;
            this.barItems.OptionsBar.DisableCustomization = true;
            this.barItems.OptionsBar.DrawDragBorder = false;
            this.barItems.OptionsBar.UseWholeRow = true;
            this.barItems.Text = "Custom 6";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1019, 31);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 605);
            this.barDockControlBottom.Size = new System.Drawing.Size(1019, 26);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 31);
            this.barDockControlLeft.Size = new System.Drawing.Size(29, 574);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1019, 31);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 574);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 1;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "barButtonItem2";
            this.barButtonItem2.Id = 2;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // itemAlign
            // 
            this.itemAlign.Caption = "barButtonItem3";
            this.itemAlign.Glyph = ((System.Drawing.Image)(resources.GetObject("itemAlign.Glyph")));
            this.itemAlign.Id = 8;
            this.itemAlign.Name = "itemAlign";
            // 
            // repositoryItemColorEdit1
            // 
            this.repositoryItemColorEdit1.AutoHeight = false;
            this.repositoryItemColorEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemColorEdit1.Name = "repositoryItemColorEdit1";
            // 
            // DesignerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Controls.Add(this.alnezaPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "DesignerForm";
            this.Size = new System.Drawing.Size(1019, 631);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).EndInit();
            this.alnezaPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator)).EndInit();
            this.ixsafenNavigator.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFontEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemColorEdit1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Calculation.Controls.IxsafenPanel alnezaPanel1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar toolBarMain;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.Bar toolbarFormat;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarEditItem itemSelectFont;
        private DevExpress.XtraEditors.Repository.RepositoryItemFontEdit repositoryItemFontEdit1;
        private DevExpress.XtraBars.BarEditItem itemSelectFontSize;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraBars.BarButtonItem itemAlign;
        private DevExpress.XtraBars.BarButtonItem itemColor;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarEditItem zoomItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar repositoryItemZoomTrackBar1;
        private DevExpress.XtraBars.Bar barItems;
        private DevExpress.XtraBars.BarButtonItem itemAlignText;
        private Calculation.Controls.CollapsibleSplitter collapsibleSplitter1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private Calculation.BaseControls.BasePropertyGrid propertyGrid;
        private Calculation.BaseControls.IxsafenSplitter ixsafenSplitter2;
        private QuadeDor.Designer.StructureTree structureTree;
        private DevExpress.XtraTab.XtraTabControl ixsafenNavigator;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraBars.PopupMenu popupMenu;
        private DevExpress.XtraBars.BarEditItem barEditColor;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit2;

        public DevExpress.XtraBars.BarManager BarManager { get => barManager1; set => barManager1 = value; }
    }
}
