using System.Collections.Generic;
using Calculation.BaseControls;
using Calculation.Controls.Filters;

namespace Calculation.Controls
{
    partial class ShowApplicabilitiesDialogControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowApplicabilitiesDialogControl));
            this.ixsafenNavigator1 = new IxsafenNavigator();
            this.ixsafenTabPageObjects = new IxsafenTabPage();
            this.GridObjects = new IxsafenDataGridView();
            this.ixsafenTabPageLinks = new IxsafenTabPage();
            this.GridLinks = new IxsafenDataGridView();
            this.ixsafenTabPageApplicabilities = new IxsafenTabPage();
            this.GridAppls = new IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.ixsafenTabPageObjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridObjects)).BeginInit();
            this.ixsafenTabPageLinks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridLinks)).BeginInit();
            this.ixsafenTabPageApplicabilities.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridAppls)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenNavigator1.Location = new System.Drawing.Point(8, 23);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedIndex = 0;
            this.ixsafenNavigator1.SelectedPage = this.ixsafenTabPageObjects;
            this.ixsafenNavigator1.SelectedTabPage = this.ixsafenTabPageObjects;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(790, 397);
            this.ixsafenNavigator1.TabIndex = 2;
            this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ixsafenTabPageObjects,
            this.ixsafenTabPageLinks,
            this.ixsafenTabPageApplicabilities});
            // 
            // ixsafenTabPageObjects
            // 
            this.ixsafenTabPageObjects.Controls.Add(this.GridObjects);
            this.ixsafenTabPageObjects.Name = "ixsafenTabPageObjects";
            this.ixsafenTabPageObjects.Size = new System.Drawing.Size(784, 369);
            this.ixsafenTabPageObjects.Text = "Объекты";
            this.ixsafenTabPageObjects.ToolTipTitle = "";
            this.ixsafenTabPageObjects.UniqueName = null;
            // 
            // GridObjects
            // 
            this.GridObjects.AddMode = false;
            this.GridObjects.ButtonFilters = ((List<IGridButtonFilter>)(resources.GetObject("GridObjects.ButtonFilters")));
            this.GridObjects.CanFilterRows = true;
            this.GridObjects.Chapter = null;
            this.GridObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridObjects.EnableEditing = false;
            this.GridObjects.Location = new System.Drawing.Point(0, 0);
            this.GridObjects.MultiSelect = true;
            this.GridObjects.Name = "GridObjects";
            this.GridObjects.NeedCreateGridRowSource = true;
            this.GridObjects.OpenCardForAllSelected = false;
            this.GridObjects.OpenCardModal = true;
            this.GridObjects.PlainGrid = false;
            this.GridObjects.ShowActualVersions = false;
            this.GridObjects.ShowBaseVersions = false;
            this.GridObjects.ShowCheckBoxes = false;
            this.GridObjects.ShowCreateDialog = true;
            this.GridObjects.ShowHaveParent = false;
            this.GridObjects.ShowNonActualVersions = true;
            this.GridObjects.ShowStatus = true;
            this.GridObjects.ShowToolbar = true;
            this.GridObjects.Size = new System.Drawing.Size(784, 369);
            this.GridObjects.TabIndex = 0;
            this.GridObjects.UseCachedObject = false;
            this.GridObjects.UseCachedRows = false;
            this.GridObjects.VisibleCommands = VisibleDataControlCommandEnum.All;
            this.GridObjects.GetAllRowTagEvent += new CellTagEventHandler(this.GridObjects_GetAllRowTagEvent);
            // 
            // ixsafenTabPageLinks
            // 
            this.ixsafenTabPageLinks.Controls.Add(this.GridLinks);
            this.ixsafenTabPageLinks.Name = "ixsafenTabPageLinks";
            this.ixsafenTabPageLinks.Size = new System.Drawing.Size(784, 369);
            this.ixsafenTabPageLinks.Text = "Связи";
            this.ixsafenTabPageLinks.ToolTipTitle = "";
            this.ixsafenTabPageLinks.UniqueName = null;
            // 
            // GridLinks
            // 
            this.GridLinks.AddMode = false;
            this.GridLinks.ButtonFilters = ((List<IGridButtonFilter>)(resources.GetObject("GridLinks.ButtonFilters")));
            this.GridLinks.CanFilterRows = true;
            this.GridLinks.Chapter = null;
            this.GridLinks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridLinks.EnableEditing = false;
            this.GridLinks.Location = new System.Drawing.Point(0, 0);
            this.GridLinks.MultiSelect = true;
            this.GridLinks.Name = "GridLinks";
            this.GridLinks.NeedCreateGridRowSource = true;
            this.GridLinks.OpenCardForAllSelected = false;
            this.GridLinks.OpenCardModal = true;
            this.GridLinks.PlainGrid = false;
            this.GridLinks.ShowActualVersions = false;
            this.GridLinks.ShowBaseVersions = false;
            this.GridLinks.ShowCheckBoxes = false;
            this.GridLinks.ShowCreateDialog = true;
            this.GridLinks.ShowHaveParent = false;
            this.GridLinks.ShowNonActualVersions = true;
            this.GridLinks.ShowStatus = true;
            this.GridLinks.ShowToolbar = true;
            this.GridLinks.Size = new System.Drawing.Size(784, 369);
            this.GridLinks.TabIndex = 1;
            this.GridLinks.UseCachedObject = false;
            this.GridLinks.UseCachedRows = false;
            this.GridLinks.VisibleCommands = VisibleDataControlCommandEnum.All;
            this.GridLinks.GetAllRowTagEvent += new CellTagEventHandler(this.GridLinks_GetAllRowTagEvent);
            // 
            // ixsafenTabPageApplicabilities
            // 
            this.ixsafenTabPageApplicabilities.Controls.Add(this.GridAppls);
            this.ixsafenTabPageApplicabilities.Name = "ixsafenTabPageApplicabilities";
            this.ixsafenTabPageApplicabilities.Size = new System.Drawing.Size(784, 369);
            this.ixsafenTabPageApplicabilities.Text = "Входимость";
            this.ixsafenTabPageApplicabilities.ToolTipTitle = "";
            this.ixsafenTabPageApplicabilities.UniqueName = null;
            // 
            // GridAppls
            // 
            this.GridAppls.AddMode = false;
            this.GridAppls.ButtonFilters = ((List<IGridButtonFilter>)(resources.GetObject("GridAppls.ButtonFilters")));
            this.GridAppls.CanFilterRows = true;
            this.GridAppls.Chapter = null;
            this.GridAppls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridAppls.EnableEditing = false;
            this.GridAppls.Location = new System.Drawing.Point(0, 0);
            this.GridAppls.MultiSelect = true;
            this.GridAppls.Name = "GridAppls";
            this.GridAppls.NeedCreateGridRowSource = true;
            this.GridAppls.OpenCardForAllSelected = false;
            this.GridAppls.OpenCardModal = true;
            this.GridAppls.PlainGrid = false;
            this.GridAppls.ShowActualVersions = false;
            this.GridAppls.ShowBaseVersions = true;
            this.GridAppls.ShowCheckBoxes = true;
            this.GridAppls.ShowCreateDialog = true;
            this.GridAppls.ShowHaveParent = false;
            this.GridAppls.ShowNonActualVersions = true;
            this.GridAppls.ShowStatus = true;
            this.GridAppls.ShowToolbar = true;
            this.GridAppls.Size = new System.Drawing.Size(784, 369);
            this.GridAppls.TabIndex = 5;
            this.GridAppls.UseCachedObject = false;
            this.GridAppls.UseCachedRows = false;
            this.GridAppls.VisibleCommands = ((VisibleDataControlCommandEnum)((VisibleDataControlCommandEnum.OpenCard | VisibleDataControlCommandEnum.Find)
            | VisibleDataControlCommandEnum.SelectAll));
            // 
            // ShowApplicabilitiesDialogControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenNavigator1);
            this.Name = "ShowApplicabilitiesDialogControl";
            this.Size = new System.Drawing.Size(806, 443);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.ixsafenTabPageObjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridObjects)).EndInit();
            this.ixsafenTabPageLinks.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridLinks)).EndInit();
            this.ixsafenTabPageApplicabilities.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridAppls)).EndInit();
            this.ResumeLayout(false);

        }

        private IxsafenNavigator ixsafenNavigator1;
        private IxsafenTabPage ixsafenTabPageObjects;
        public IxsafenDataGridView GridObjects;
        private IxsafenTabPage ixsafenTabPageLinks;
        public IxsafenDataGridView GridLinks;
        private IxsafenTabPage ixsafenTabPageApplicabilities;
        private IxsafenDataGridView GridAppls;
    }
}
