namespace Calculation
{
    partial class ConfiguratorForm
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
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer2 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.okCancelBar = new Calculation.BaseControls.OKCancelBar();
            this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
            this.tbContext = new Calculation.Controls.IxsafenTabPage();
            this.alnezaSplitContainer3 = new Calculation.Controls.IxsafenSplitContainer();
            this.lbContext = new Calculation.BaseControls.IxsafenListBox();
            this.chapterContextPropertiesControl = new Calculation.Configurator.Controls.ChapterContextPropertiesControl();
            this.tabChapters = new Calculation.Controls.IxsafenTabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.configTree = new Calculation.Controls.ConfigTree();
            this.ixsafenNavigator2 = new Calculation.Controls.IxsafenNavigator();
            this.ixsafenTabPage1 = new Calculation.Controls.IxsafenTabPage();
            this.chapterPropertiesControl1 = new ChapterPropertiesControl();
            this.ixsafenTabPage2 = new Calculation.Controls.IxsafenTabPage();
            this.pgChapterProps = new Calculation.Controls.IxsafenPropertyGrid();
            this.tabProps = new Calculation.Controls.IxsafenTabPage();
            this.alnezaSplitContainer2 = new Calculation.Controls.IxsafenSplitContainer();
            this.listProps = new Calculation.BaseControls.IxsafenListBox();
            this.propTemplateCommonControl1 = new Calculation.Controls.Converters.PropTemplateCommonControl();
            this.tabLinks = new Calculation.Controls.IxsafenTabPage();
            this.alnezaSplitContainer1 = new Calculation.Controls.IxsafenSplitContainer();
            this.lbLinks = new Calculation.BaseControls.IxsafenListBox();
            this.pgLinks = new Calculation.BaseControls.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.tbContext.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer3)).BeginInit();
            this.alnezaSplitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbContext)).BeginInit();
            this.tabChapters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator2)).BeginInit();
            this.ixsafenNavigator2.SuspendLayout();
            this.ixsafenTabPage1.SuspendLayout();
            this.ixsafenTabPage2.SuspendLayout();
            this.tabProps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer2)).BeginInit();
            this.alnezaSplitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listProps)).BeginInit();
            this.tabLinks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer1)).BeginInit();
            this.alnezaSplitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbLinks)).BeginInit();
            this.SuspendLayout();
            // 
            // okCancelBar
            // 
            this.okCancelBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar.Location = new System.Drawing.Point(0, 615);
            this.okCancelBar.Name = "okCancelBar";
            this.okCancelBar.SetDefaultButtons = true;
            this.okCancelBar.ShowAdd = false;
            this.okCancelBar.ShowApply = false;
            this.okCancelBar.Size = new System.Drawing.Size(856, 49);
            this.okCancelBar.TabIndex = 0;
            this.okCancelBar.YPos = -1;
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedIndex = 0;
            this.ixsafenNavigator1.SelectedPage = this.tabChapters;
            this.ixsafenNavigator1.SelectedTabPage = this.tabChapters;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(968, 737);
            this.ixsafenNavigator1.TabIndex = 1;
            this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabChapters,
            this.tabProps,
            this.tabLinks,
            this.tbContext});
            this.ixsafenNavigator1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator1_SelectedPageChanged);
            // 
            // tbContext
            // 
            this.tbContext.Controls.Add(this.alnezaSplitContainer3);
            this.tbContext.MinimumSize = new System.Drawing.Size(50, 50);
            this.tbContext.Name = "tbContext";
            this.tbContext.Size = new System.Drawing.Size(962, 709);
            this.tbContext.Text = "Области применения";
            this.tbContext.ToolTipTitle = "";
            this.tbContext.UniqueName = "F7401B89C6D94C19F7401B89C6D94C19";
            // 
            // alnezaSplitContainer3
            // 
            this.alnezaSplitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaSplitContainer3.Location = new System.Drawing.Point(0, 0);
            this.alnezaSplitContainer3.Name = "alnezaSplitContainer3";
            // 
            // alnezaSplitContainer3.Panel1
            // 
            this.alnezaSplitContainer3.Panel1.Controls.Add(this.lbContext);
            // 
            // alnezaSplitContainer3.Panel2
            // 
            this.alnezaSplitContainer3.Panel2.Controls.Add(this.chapterContextPropertiesControl);
            this.alnezaSplitContainer3.Size = new System.Drawing.Size(962, 709);
            this.alnezaSplitContainer3.SplitterPosition = 319;
            this.alnezaSplitContainer3.TabIndex = 3;
            // 
            // lbContext
            // 
            this.lbContext.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbContext.Location = new System.Drawing.Point(0, 0);
            this.lbContext.Name = "lbContext";
            this.lbContext.Size = new System.Drawing.Size(319, 709);
            this.lbContext.TabIndex = 0;
            this.lbContext.SelectedIndexChanged += new System.EventHandler(this.LbContextSelectedIndexChanged);
            this.lbContext.Enter += new System.EventHandler(this.configTree_Enter);
            this.lbContext.Leave += new System.EventHandler(this.configTree_Leave);
            // 
            // chapterContextPropertiesControl
            // 
            this.chapterContextPropertiesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chapterContextPropertiesControl.Location = new System.Drawing.Point(0, 0);
            this.chapterContextPropertiesControl.Name = "chapterContextPropertiesControl";
            this.chapterContextPropertiesControl.SelectedChapter = null;
            this.chapterContextPropertiesControl.Size = new System.Drawing.Size(638, 709);
            this.chapterContextPropertiesControl.TabIndex = 0;
            // 
            // tabChapters
            // 
            this.tabChapters.Controls.Add(this.splitContainer1);
            this.tabChapters.MinimumSize = new System.Drawing.Size(50, 50);
            this.tabChapters.Name = "tabChapters";
            this.tabChapters.Size = new System.Drawing.Size(962, 709);
            this.tabChapters.Text = "Разделы";
            this.tabChapters.ToolTipTitle = "";
            this.tabChapters.UniqueName = "0F0C7B60AF6448850F0C7B60AF644885";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.configTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.ixsafenNavigator2);
            this.splitContainer1.Size = new System.Drawing.Size(962, 709);
            this.splitContainer1.SplitterDistance = 226;
            this.splitContainer1.TabIndex = 2;
            // 
            // configTree
            // 
            this.configTree.AllowDrop = true;
            this.configTree.AutoScroll = true;
            this.configTree.AvailableChapters = null;
            this.configTree.Config = null;
            this.configTree.CreateSubchapters = true;
            this.configTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.configTree.EnableDragDrop = true;
            this.configTree.HotTracking = true;
            this.configTree.ImageIndex = 0;
            this.configTree.ImageKey = "";
            this.configTree.Indent = 19;
            this.configTree.LineColor = System.Drawing.Color.Black;
            this.configTree.Location = new System.Drawing.Point(0, 0);
            this.configTree.MultiSelect = true;
            this.configTree.Name = "configTree";
            this.configTree.NotAvailableChapters = null;
            this.configTree.SelectedChapter = null;
            this.configTree.ShowChapterName = false;
            this.configTree.ShowCheckBoxes = false;
            this.configTree.ShowLines = true;
            this.configTree.ShowNodeToolTips = true;
            this.configTree.ShowPlusMinus = true;
            this.configTree.Size = new System.Drawing.Size(226, 709);
            this.configTree.TabIndex = 0;
            this.configTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.projectTree_AfterSelect_1);
            this.configTree.Enter += new System.EventHandler(this.configTree_Enter);
            this.configTree.Leave += new System.EventHandler(this.configTree_Leave);
            // 
            // ixsafenNavigator2
            // 
            this.ixsafenNavigator2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator2.Name = "ixsafenNavigator2";
            this.ixsafenNavigator2.SelectedIndex = 0;
            this.ixsafenNavigator2.SelectedPage = this.ixsafenTabPage1;
            this.ixsafenNavigator2.SelectedTabPage = this.ixsafenTabPage1;
            this.ixsafenNavigator2.Size = new System.Drawing.Size(732, 709);
            this.ixsafenNavigator2.TabIndex = 0;
            this.ixsafenNavigator2.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ixsafenTabPage1,
            this.ixsafenTabPage2});
            // 
            // ixsafenTabPage1
            // 
            this.ixsafenTabPage1.Controls.Add(this.chapterPropertiesControl1);
            this.ixsafenTabPage1.Name = "ixsafenTabPage1";
            this.ixsafenTabPage1.Size = new System.Drawing.Size(726, 681);
            this.ixsafenTabPage1.Text = "  ";
            this.ixsafenTabPage1.ToolTipTitle = "";
            this.ixsafenTabPage1.UniqueName = null;
            // 
            // chapterPropertiesControl1
            // 
            this.chapterPropertiesControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chapterPropertiesControl1.Location = new System.Drawing.Point(0, 0);
            this.chapterPropertiesControl1.Name = "chapterPropertiesControl1";
            this.chapterPropertiesControl1.SelectedChapter = null;
            this.chapterPropertiesControl1.Size = new System.Drawing.Size(726, 681);
            this.chapterPropertiesControl1.TabIndex = 0;
            this.chapterPropertiesControl1.Changed += new System.EventHandler(this.chapterPropertiesControl1_Changed);
            // 
            // ixsafenTabPage2
            // 
            this.ixsafenTabPage2.Controls.Add(this.pgChapterProps);
            this.ixsafenTabPage2.Name = "ixsafenTabPage2";
            this.ixsafenTabPage2.Size = new System.Drawing.Size(726, 681);
            this.ixsafenTabPage2.ToolTipTitle = "";
            this.ixsafenTabPage2.UniqueName = null;
            // 
            // pgChapterProps
            // 
            this.pgChapterProps.BackColor = System.Drawing.SystemColors.Control;
            this.pgChapterProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgChapterProps.Location = new System.Drawing.Point(0, 0);
            this.pgChapterProps.Name = "pgChapterProps";
            this.pgChapterProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgChapterProps.Renderer = toolStripSystemRenderer1;
            this.pgChapterProps.Size = new System.Drawing.Size(726, 681);
            this.pgChapterProps.SpliterSet = false;
            this.pgChapterProps.TabIndex = 2;
            // 
            // tabProps
            // 
            this.tabProps.Controls.Add(this.alnezaSplitContainer2);
            this.tabProps.MinimumSize = new System.Drawing.Size(50, 50);
            this.tabProps.Name = "tabProps";
            this.tabProps.Size = new System.Drawing.Size(962, 709);
            this.tabProps.Text = "Свойства";
            this.tabProps.ToolTipTitle = "";
            this.tabProps.UniqueName = "07A90CBD5C564FD907A90CBD5C564FD9";
            // 
            // alnezaSplitContainer2
            // 
            this.alnezaSplitContainer2.Cursor = System.Windows.Forms.Cursors.Default;
            this.alnezaSplitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaSplitContainer2.Location = new System.Drawing.Point(0, 0);
            this.alnezaSplitContainer2.Name = "alnezaSplitContainer2";
            // 
            // alnezaSplitContainer2.Panel1
            // 
            this.alnezaSplitContainer2.Panel1.Controls.Add(this.listProps);
            // 
            // alnezaSplitContainer2.Panel2
            // 
            this.alnezaSplitContainer2.Panel2.Controls.Add(this.propTemplateCommonControl1);
            this.alnezaSplitContainer2.Size = new System.Drawing.Size(962, 709);
            this.alnezaSplitContainer2.SplitterPosition = 266;
            this.alnezaSplitContainer2.TabIndex = 1;
            // 
            // listProps
            // 
            this.listProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listProps.Location = new System.Drawing.Point(0, 0);
            this.listProps.Name = "listProps";
            this.listProps.Size = new System.Drawing.Size(266, 709);
            this.listProps.TabIndex = 0;
            this.listProps.SelectedIndexChanged += new System.EventHandler(this.listProps_SelectedIndexChanged);
            this.listProps.Enter += new System.EventHandler(this.configTree_Enter);
            this.listProps.Leave += new System.EventHandler(this.configTree_Leave);
            // 
            // propTemplateCommonControl1
            // 
            this.propTemplateCommonControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propTemplateCommonControl1.Location = new System.Drawing.Point(0, 0);
            this.propTemplateCommonControl1.Name = "propTemplateCommonControl1";
            this.propTemplateCommonControl1.Size = new System.Drawing.Size(691, 709);
            this.propTemplateCommonControl1.TabIndex = 0;
            // 
            // tabLinks
            // 
            this.tabLinks.Controls.Add(this.alnezaSplitContainer1);
            this.tabLinks.MinimumSize = new System.Drawing.Size(50, 50);
            this.tabLinks.Name = "tabLinks";
            this.tabLinks.Size = new System.Drawing.Size(962, 709);
            this.tabLinks.Text = "Связи";
            this.tabLinks.ToolTipTitle = "";
            this.tabLinks.UniqueName = "CBB5998580A74C2ACBB5998580A74C2A";
            // 
            // alnezaSplitContainer1
            // 
            this.alnezaSplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaSplitContainer1.Location = new System.Drawing.Point(0, 0);
            this.alnezaSplitContainer1.Name = "alnezaSplitContainer1";
            // 
            // alnezaSplitContainer1.Panel1
            // 
            this.alnezaSplitContainer1.Panel1.Controls.Add(this.lbLinks);
            // 
            // alnezaSplitContainer1.Panel2
            // 
            this.alnezaSplitContainer1.Panel2.Controls.Add(this.pgLinks);
            this.alnezaSplitContainer1.Size = new System.Drawing.Size(962, 709);
            this.alnezaSplitContainer1.SplitterPosition = 319;
            this.alnezaSplitContainer1.TabIndex = 2;
            // 
            // lbLinks
            // 
            this.lbLinks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLinks.Location = new System.Drawing.Point(0, 0);
            this.lbLinks.Name = "lbLinks";
            this.lbLinks.Size = new System.Drawing.Size(319, 709);
            this.lbLinks.TabIndex = 0;
            this.lbLinks.SelectedIndexChanged += new System.EventHandler(this.lbLinks_SelectedIndexChanged);
            this.lbLinks.Enter += new System.EventHandler(this.configTree_Enter);
            this.lbLinks.Leave += new System.EventHandler(this.configTree_Leave);
            // 
            // pgLinks
            // 
            this.pgLinks.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.pgLinks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgLinks.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.pgLinks.Location = new System.Drawing.Point(0, 0);
            this.pgLinks.Name = "pgLinks";
            this.pgLinks.Renderer = toolStripSystemRenderer2;
            this.pgLinks.Size = new System.Drawing.Size(638, 709);
            this.pgLinks.SpliterSet = false;
            this.pgLinks.TabIndex = 0;
            this.pgLinks.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgLinks_PropertyValueChanged);
            // 
            // ConfiguratorForm
            // 
            this.Controls.Add(this.ixsafenNavigator1);
            this.DoubleBuffered = true;
            this.Name = "ConfiguratorForm";
            this.Size = new System.Drawing.Size(968, 737);
            this.TabText = "Конфигуратор";
            this.Controls.SetChildIndex(this.ixsafenNavigator1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.tbContext.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer3)).EndInit();
            this.alnezaSplitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbContext)).EndInit();
            this.tabChapters.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator2)).EndInit();
            this.ixsafenNavigator2.ResumeLayout(false);
            this.ixsafenTabPage1.ResumeLayout(false);
            this.ixsafenTabPage2.ResumeLayout(false);
            this.tabProps.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer2)).EndInit();
            this.alnezaSplitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listProps)).EndInit();
            this.tabLinks.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaSplitContainer1)).EndInit();
            this.alnezaSplitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbLinks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Calculation.BaseControls.OKCancelBar okCancelBar;
        private Controls.IxsafenNavigator ixsafenNavigator1;
        private Controls.IxsafenTabPage tabChapters;
        private Controls.IxsafenTabPage tabProps;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Controls.ConfigTree configTree;
        private BaseControls.IxsafenListBox listProps;
        private Controls.IxsafenSplitContainer alnezaSplitContainer2;
        private Calculation.Controls.IxsafenSplitContainer alnezaSplitContainer3;
        private Controls.IxsafenTabPage tbContext;
        private BaseControls.IxsafenListBox lbContext;
        private Controls.Converters.PropTemplateCommonControl propTemplateCommonControl1;
        private Controls.IxsafenTabPage tabLinks;
        private Controls.IxsafenSplitContainer alnezaSplitContainer1;
        private BaseControls.IxsafenListBox lbLinks;
        private BaseControls.BasePropertyGrid pgLinks;
        private Controls.IxsafenNavigator ixsafenNavigator2;
        private Controls.IxsafenTabPage ixsafenTabPage1;
        private Controls.IxsafenTabPage ixsafenTabPage2;
        private Controls.IxsafenPropertyGrid pgChapterProps;
        private ChapterPropertiesControl chapterPropertiesControl1;
        private Configurator.Controls.ChapterContextPropertiesControl chapterContextPropertiesControl;
     }
}
