/*
 * A modal dialog that shows a configuration's chapters in a ConfigTree so the user can pick one or
 * several of them. Each constructor builds the controls first, then sets the system flag, and then
 * feeds the tree its chapters and config. OnLoad rebuilds and expands the tree. The static helpers
 * wrap one chapter, adjust the tree's display options and show the dialog modally. They return the
 * selection on OK and null on any other result, and their using blocks dispose the dialog.
 * Double-clicking a node that has a selected chapter closes the dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    public class ChapterSelectorDlg : OKCancelDialog
    {
        public ConfigTree ConfigTree;
        bool systemDialog = false;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// AvailableChapters keeps the null that InitializeComponent gave it, and only Config is
        /// supplied.
        /// </summary>
        public ChapterSelectorDlg(Config config, bool system = false)
        {
            InitializeComponent();
            // This has to come after InitializeComponent, because the SystemDialog setter writes
            // to ConfigTree, which does not exist until then.
            SystemDialog = system;
            ConfigTree.Config = config;
        }

        public ChapterSelectorDlg(BaseChapterList chapters, Config config, bool system = false)
        {
            InitializeComponent();
            SystemDialog = system;
            ConfigTree.AvailableChapters = chapters;
            ConfigTree.Config = config;
        }

        public ChapterSelectorDlg(BaseChapter chapter, bool system = false)
        {
            InitializeComponent();
            SystemDialog = system;
            // The single chapter is wrapped in a one-element list, and the config is taken from
            // the chapter itself, so a null chapter throws here.
            BaseChapterList l = new BaseChapterList();
            l.Add(chapter);
            ConfigTree.AvailableChapters = l;
            ConfigTree.Config = chapter.Config;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This runs during ShowDialog, after any static helper has already set ShowSelections
            // and ShowChildChapterElements.
            ConfigTree.UpdateTree();
            ConfigTree.ExpandAll();
        }

        /// <summary>
        /// Returns the whole selection (MultiSelect is on) on OK, or null otherwise.
        /// </summary>
        public static BaseChapterList ExecuteList(BaseChapter chapter, bool system = false)
        {
            using (ChapterSelectorDlg d = new ChapterSelectorDlg(chapter, system))
            {
                d.SystemDialog = system;
                d.ConfigTree.ExpandAll();
                if (d.ShowDialog() == DialogResult.OK)
                {
                    return d.ConfigTree.SelectedChapters;
                }
                else return null;
            }
        }
        /// <summary>
        /// Hides selections and child chapter elements and returns only the single selected
        /// chapter.
        /// </summary>
        public static BaseChapter SelectChapter(BaseChapter chapter, bool system = false)
        {
            using (ChapterSelectorDlg d = new ChapterSelectorDlg(chapter, system))
            {
                d.SystemDialog = system;
                d.ConfigTree.ShowSelections = false;
                d.ConfigTree.ShowChildChapterElements = false;
                d.ConfigTree.ExpandAll();
                if (d.ShowDialog() == DialogResult.OK)
                {
                    return d.ConfigTree.SelectedChapter;
                }
                else return null;
            }
        }
        /// <summary>
        /// Same as SelectChapter, except that selections stay visible in the tree.
        /// </summary>
        public static BaseChapter SelectChapterWithSelections(BaseChapter chapter, bool system = false)
        {
            using (ChapterSelectorDlg d = new ChapterSelectorDlg(chapter, system))
            {
                d.SystemDialog = system;
                d.ConfigTree.ShowSelections = true;
                d.ConfigTree.ShowChildChapterElements = false;
                d.ConfigTree.ExpandAll();
                if (d.ShowDialog() == DialogResult.OK)
                {
                    return d.ConfigTree.SelectedChapter;
                }
                else return null;
            }
        }
        /// <summary>
        /// Keeps the tree's display options as InitializeComponent left them and returns the single
        /// selected chapter.
        /// </summary>
        public static BaseChapter Execute(BaseChapter chapter, bool system = false)
        {
            using (ChapterSelectorDlg d = new ChapterSelectorDlg(chapter, system))
            {
                d.SystemDialog = system;
                d.ConfigTree.ExpandAll();
                if (d.ShowDialog() == DialogResult.OK)
                {
                    return d.ConfigTree.SelectedChapter;
                }
                else return null;
            }
        }

        /// <summary>
        /// Setting this also switches chapter names on or off in the tree.
        /// </summary>
        public bool SystemDialog
        {
            get { return systemDialog; }
            set
            {
                systemDialog = value;
                ConfigTree.ShowChapterName = value;
            }
        }

        /// <summary>
        /// A double-click with no chapter selected does nothing and leaves the dialog open.
        /// </summary>
        private void ConfigTree_DoubleClick(object sender, EventArgs e)
        {
            if (ConfigTree.SelectedChapter != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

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
            this.ConfigTree = new ConfigTree();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ConfigTree);
            this.panel1.Size = new System.Drawing.Size(292, 371);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 371);
            // 
            // ConfigTree
            // 
            this.ConfigTree.AutoScroll = true;
            this.ConfigTree.AvailableChapters = null;
            this.ConfigTree.BackColor = System.Drawing.Color.White;
            this.ConfigTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ConfigTree.Config = null;
            this.ConfigTree.CreateSubchapters = true;
            this.ConfigTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConfigTree.EnableDragDrop = false;
            this.ConfigTree.HotTracking = true;
            this.ConfigTree.ImageIndex = 0;
            this.ConfigTree.ImageKey = "";
            this.ConfigTree.Indent = 19;
            this.ConfigTree.LineColor = System.Drawing.Color.Black;
            this.ConfigTree.Location = new System.Drawing.Point(0, 0);
            this.ConfigTree.MultiSelect = true;
            this.ConfigTree.Name = "ConfigTree";
            this.ConfigTree.SelectedChapter = null;
            this.ConfigTree.SelectedNode = null;
            this.ConfigTree.ShowChapterName = false;
            this.ConfigTree.ShowCheckBoxes = false;
            this.ConfigTree.ShowLines = true;
            this.ConfigTree.ShowNodeToolTips = true;
            this.ConfigTree.ShowPlusMinus = true;
            this.ConfigTree.Size = new System.Drawing.Size(292, 371);
            this.ConfigTree.TabIndex = 0;
            this.ConfigTree.DoubleClick += new System.EventHandler(this.ConfigTree_DoubleClick);
            // 
            // ChapterSelectorDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 420);
            this.Name = "ChapterSelectorDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выбор раздела";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
