namespace QuadeDor
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using Calculation.Interfaces;
    using QuadeDor.Designer;
    using Service;
    using System.ComponentModel;
    using QuadeDor.Items;
    using DevExpress.XtraBars;
    using Calculation.BaseControls;
    using Calculation.Controls;
    partial class PreviewControl
    {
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ToolStripSystemRenderer renderer = new ToolStripSystemRenderer();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewControl));
            this.alnezaPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.propertyGrid = new Calculation.BaseControls.BasePropertyGrid();
            this.ixsafenSplitter2 = new Calculation.BaseControls.IxsafenSplitter();
            this.structureTree = new QuadeDor.Designer.StructureTree();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.alnezaGroupPanel1 = new Calculation.BaseControls.IxsafenGroupControl();
            this.ixsafenSplitter1 = new Calculation.BaseControls.IxsafenSplitter();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bPrev = new DevExpress.XtraBars.BarButtonItem();
            this.bNext = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.ExcelButton = new DevExpress.XtraBars.BarButtonItem();
            this.PdfButton = new DevExpress.XtraBars.BarButtonItem();
            this.WMFButton = new DevExpress.XtraBars.BarButtonItem();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.zoomItem = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemZoomTrackBar2 = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemZoomTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
            this.ixsafenNavigator = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).BeginInit();
            this.alnezaPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaGroupPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator)).BeginInit();
            this.ixsafenNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // alnezaPanel1
            // 
            this.alnezaPanel1.Controls.Add(this.ixsafenPanel2);
            this.alnezaPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.alnezaPanel1.Location = new System.Drawing.Point(769, 39);
            this.alnezaPanel1.Name = "alnezaPanel1";
            this.alnezaPanel1.Size = new System.Drawing.Size(270, 374);
            this.alnezaPanel1.TabIndex = 6;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.propertyGrid);
            this.ixsafenPanel2.Controls.Add(this.ixsafenSplitter2);
            this.ixsafenPanel2.Controls.Add(this.structureTree);
            this.ixsafenPanel2.Controls.Add(this.splitter1);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(270, 374);
            this.ixsafenPanel2.TabIndex = 5;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.propertyGrid.Location = new System.Drawing.Point(3, 271);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Renderer = renderer;
            this.propertyGrid.Size = new System.Drawing.Size(267, 103);
            this.propertyGrid.SpliterSet = false;
            this.propertyGrid.TabIndex = 2;
            // 
            // ixsafenSplitter2
            // 
            this.ixsafenSplitter2.AnimationDelay = 20;
            this.ixsafenSplitter2.AnimationStep = 20;
            this.ixsafenSplitter2.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.ixsafenSplitter2.ControlToHide = this.structureTree;
            this.ixsafenSplitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenSplitter2.ExpandParentForm = false;
            this.ixsafenSplitter2.Location = new System.Drawing.Point(3, 263);
            this.ixsafenSplitter2.Name = "ixsafenSplitter2";
            this.ixsafenSplitter2.TabIndex = 1;
            this.ixsafenSplitter2.TabStop = false;
            this.ixsafenSplitter2.UseAnimations = false;
            this.ixsafenSplitter2.VisualStyle = Calculation.BaseControls.VisualStyles.Mozilla;
            // 
            // structureTree
            // 
            this.structureTree.AutoScroll = true;
            this.structureTree.Dock = System.Windows.Forms.DockStyle.Top;
            this.structureTree.EnableDragDrop = true;
            this.structureTree.HotTracking = true;
            this.structureTree.ImageIndex = 0;
            this.structureTree.ImageKey = "";
            this.structureTree.Indent = 19;
            this.structureTree.LineColor = System.Drawing.Color.Black;
            this.structureTree.Location = new System.Drawing.Point(3, 0);
            this.structureTree.MultiSelect = true;
            this.structureTree.Name = "structureTree";
            this.structureTree.ShowCheckBoxes = false;
            this.structureTree.ShowLines = true;
            this.structureTree.ShowNodeToolTips = true;
            this.structureTree.ShowPlusMinus = true;
            this.structureTree.Size = new System.Drawing.Size(267, 263);
            this.structureTree.TabIndex = 0;
            this.structureTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.structureTree_AfterSelect);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 374);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Отчеты|*.drep";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Отчеты|*.drep";
            // 
            // alnezaGroupPanel1
            // 
            this.alnezaGroupPanel1.Location = new System.Drawing.Point(0, 0);
            this.alnezaGroupPanel1.Name = "alnezaGroupPanel1";
            this.alnezaGroupPanel1.Size = new System.Drawing.Size(200, 100);
            this.alnezaGroupPanel1.TabIndex = 0;
            // 
            // ixsafenSplitter1
            // 
            this.ixsafenSplitter1.AnimationDelay = 20;
            this.ixsafenSplitter1.AnimationStep = 20;
            this.ixsafenSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.ixsafenSplitter1.ControlToHide = this.alnezaPanel1;
            this.ixsafenSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.ixsafenSplitter1.ExpandParentForm = false;
            this.ixsafenSplitter1.Location = new System.Drawing.Point(761, 39);
            this.ixsafenSplitter1.Name = "ixsafenSplitter1";
            this.ixsafenSplitter1.TabIndex = 8;
            this.ixsafenSplitter1.TabStop = false;
            this.ixsafenSplitter1.UseAnimations = false;
            this.ixsafenSplitter1.VisualStyle = Calculation.BaseControls.VisualStyles.Mozilla;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar3});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barStaticItem1,
            this.barEditItem1,
            this.barStaticItem2,
            this.zoomItem,
            this.barSubItem1,
            this.ExcelButton,
            this.PdfButton,
            this.WMFButton,
            this.bPrev,
            this.bNext});
            this.barManager1.MaxItemId = 11;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemZoomTrackBar1,
            this.repositoryItemZoomTrackBar2});
            this.barManager1.StatusBar = this.bar3;
            this.barManager1.TransparentEditors = true;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bPrev),
            new DevExpress.XtraBars.LinkPersistInfo(this.bNext),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // bPrev
            // 
            this.bPrev.Caption = "Назад";
            this.bPrev.Glyph = global::Reports.Plugin.Properties.Resources.back_button24;
            this.bPrev.Id = 8;
            this.bPrev.Name = "bPrev";
            this.bPrev.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bPrev_ItemClick);
            // 
            // bNext
            // 
            this.bNext.Caption = "Вперед";
            this.bNext.Glyph = global::Reports.Plugin.Properties.Resources.forward_button24;
            this.bNext.Id = 9;
            this.bNext.Name = "bNext";
            this.bNext.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bNext_ItemClick);
            // 
            // barSubItem1
            // 
            this.barSubItem1.Glyph = ((System.Drawing.Image)(resources.GetObject("barSubItem1.Glyph")));
            this.barSubItem1.Id = 4;
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.ExcelButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.PdfButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.WMFButton)});
            this.barSubItem1.Name = "barSubItem1";
            this.barSubItem1.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // ExcelButton
            // 
            this.ExcelButton.Caption = "Excel";
            this.ExcelButton.Glyph = ((System.Drawing.Image)(resources.GetObject("ExcelButton.Glyph")));
            this.ExcelButton.Id = 5;
            this.ExcelButton.Name = "ExcelButton";
            this.ExcelButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.ExcelButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExcelButton_ItemClick);
            // 
            // PdfButton
            // 
            this.PdfButton.Caption = "Pdf";
            this.PdfButton.Glyph = ((System.Drawing.Image)(resources.GetObject("PdfButton.Glyph")));
            this.PdfButton.Id = 6;
            this.PdfButton.Name = "PdfButton";
            this.PdfButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.PdfButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PdfButton_ItemClick);
            // 
            // WMFButton
            // 
            this.WMFButton.Caption = "Wmf";
            this.WMFButton.Glyph = ((System.Drawing.Image)(resources.GetObject("WMFButton.Glyph")));
            this.WMFButton.Id = 7;
            this.WMFButton.Name = "WMFButton";
            this.WMFButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.WMFButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.WMFButton_ItemClick);
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem2),
            new DevExpress.XtraBars.LinkPersistInfo(this.zoomItem)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.barStaticItem2.Caption = "barStaticItem2";
            this.barStaticItem2.Id = 2;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.Size = new System.Drawing.Size(32, 0);
            this.barStaticItem2.TextAlignment = System.Drawing.StringAlignment.Far;
            // 
            // zoomItem
            // 
            this.zoomItem.Caption = "Масштаб";
            this.zoomItem.Edit = this.repositoryItemZoomTrackBar2;
            this.zoomItem.EditWidth = 131;
            this.zoomItem.Id = 3;
            this.zoomItem.Name = "zoomItem";
            this.zoomItem.EditValueChanged += new System.EventHandler(this.zoomItem_EditValueChanged);
            // 
            // repositoryItemZoomTrackBar2
            // 
            this.repositoryItemZoomTrackBar2.Maximum = 20;
            this.repositoryItemZoomTrackBar2.Middle = 5;
            this.repositoryItemZoomTrackBar2.Name = "repositoryItemZoomTrackBar2";
            this.repositoryItemZoomTrackBar2.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownRight;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1039, 39);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 413);
            this.barDockControlBottom.Size = new System.Drawing.Size(1039, 26);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 39);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 374);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1039, 39);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 374);
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = "barStaticItem1";
            this.barStaticItem1.Glyph = ((System.Drawing.Image)(resources.GetObject("barStaticItem1.Glyph")));
            this.barStaticItem1.Id = 0;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barEditItem1
            // 
            this.barEditItem1.Caption = "barEditItem1";
            this.barEditItem1.Edit = this.repositoryItemZoomTrackBar1;
            this.barEditItem1.Id = 1;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // repositoryItemZoomTrackBar1
            // 
            this.repositoryItemZoomTrackBar1.Middle = 5;
            this.repositoryItemZoomTrackBar1.Name = "repositoryItemZoomTrackBar1";
            this.repositoryItemZoomTrackBar1.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownRight;
            // 
            // ixsafenNavigator
            // 
            this.ixsafenNavigator.CustomHeaderButtons.AddRange(new DevExpress.XtraTab.Buttons.CustomHeaderButton[] {
            new DevExpress.XtraTab.Buttons.CustomHeaderButton(DevExpress.XtraEditors.Controls.ButtonPredefines.PanDown)});
            this.ixsafenNavigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Bottom;
            this.ixsafenNavigator.Location = new System.Drawing.Point(0, 39);
            this.ixsafenNavigator.Name = "ixsafenNavigator";
            this.barManager1.SetPopupContextMenu(this.ixsafenNavigator, this.popupMenu);
            this.ixsafenNavigator.SelectedTabPage = this.xtraTabPage1;
            this.ixsafenNavigator.Size = new System.Drawing.Size(761, 374);
            this.ixsafenNavigator.TabIndex = 13;
            this.ixsafenNavigator.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1});
            this.ixsafenNavigator.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator_SelectedPageChanged);
            this.ixsafenNavigator.CustomHeaderButtonClick += new DevExpress.XtraTab.ViewInfo.CustomHeaderButtonEventHandler(this.ixsafenNavigator_CustomHeaderButtonClick);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(755, 346);
            this.xtraTabPage1.Text = "xtraTabPage1";
            // 
            // popupMenu
            // 
            this.popupMenu.Manager = this.barManager1;
            this.popupMenu.Name = "popupMenu";
            // 
            // PreviewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenNavigator);
            this.Controls.Add(this.ixsafenSplitter1);
            this.Controls.Add(this.alnezaPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "PreviewControl";
            this.Size = new System.Drawing.Size(1039, 439);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaPanel1)).EndInit();
            this.alnezaPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaGroupPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator)).EndInit();
            this.ixsafenNavigator.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Calculation.Controls.IxsafenPanel alnezaPanel1;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private Calculation.BaseControls.IxsafenGroupControl alnezaGroupPanel1;
        private System.Windows.Forms.Splitter splitter1;
        private Calculation.BaseControls.BasePropertyGrid propertyGrid;
        private Calculation.BaseControls.IxsafenSplitter ixsafenSplitter2;
        private QuadeDor.Designer.StructureTree structureTree;
        private Calculation.BaseControls.IxsafenSplitter ixsafenSplitter1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem ExcelButton;
        private DevExpress.XtraBars.BarButtonItem PdfButton;
        private DevExpress.XtraBars.BarButtonItem WMFButton;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarEditItem zoomItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar repositoryItemZoomTrackBar2;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarEditItem barEditItem1;
        private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar repositoryItemZoomTrackBar1;
        private DevExpress.XtraTab.XtraTabControl ixsafenNavigator;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraBars.PopupMenu popupMenu;
    }
}
