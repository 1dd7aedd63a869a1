/*
 * Edits application options on a copy. The constructor clones Options.Instance, adds one tree node
 * per branch and selects the first node; selecting a node shows that branch in the property grid.
 * Save replaces Options.Instance with a clone of the edited options and writes them to XML.
 * Through Execute, Save runs in OnClosed and again after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Service;

namespace Calculation.Dialogs
{
    public class OptionsDialog : OKCancelDialog
    {
        private Options options;

        private IxsafenPropertyGrid ixsafenPropertyGrid;
        private Calculation.BaseControls.CustomTreeView customTreeView;
        private System.ComponentModel.IContainer components = null;

        public OptionsDialog()
        {
			InitializeComponent();

            options = (Options)Options.Instance.Clone();

            foreach (KeyValuePair<string, object> kvp in options.Branchs)
            {
                // Branches holding database options are left out when there is no connector or it
                // is not connected.
                if ((kvp.Value as IOptions).IsDBOptions)
					if ((DatabaseHelper.Connector == null) || (!DatabaseHelper.Connector.Connected))
						continue;
				IxsafenTreeNode r = new IxsafenTreeNode(kvp.Value.ToString(), OptionsImageIndex.Global);
                r.Tag = kvp.Value;
                customTreeView.Nodes.Add(r);
            }

            customTreeView.RebuildTree();
            customTreeView.Refresh();
            // At least one branch must have produced a node, since the first node is selected by
            // index.
            customTreeView.SelectedNode = customTreeView.Nodes[0];
        }

        public bool Execute()
        {
            if (this.ShowDialog() == DialogResult.OK)
            {
                Save();
                return true;
            }
            else return false;
        }

        protected override void OnClosed(EventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
                Save();
            base.OnClosed(e);
        }


        private void customTreeView_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            // The node's Tag is the branch object stored in the constructor, so the grid edits
            // that branch of the copied options.
            ixsafenPropertyGrid.SelectedObject = customTreeView.SelectedNode.Tag;
        }

		public bool Save()
		{
			// The edited options stay with the dialog while a clone of them is published, and the
			// result of writing the edited options to XML is returned.
			Options.Instance = (Options)options.Clone();
			return options.SaveToXml();
		}

		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
				{
					components.Dispose();
				}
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
            this.customTreeView = new Calculation.BaseControls.CustomTreeView();
            this.ixsafenPropertyGrid = new Calculation.Controls.IxsafenPropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenPropertyGrid);
            this.panel1.Controls.Add(this.customTreeView);
            this.panel1.Size = new System.Drawing.Size(722, 476);
            // 
            // okCancelBar
            // 
            this.okCancelBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.okCancelBar.Location = new System.Drawing.Point(0, 476);
            this.okCancelBar.Size = new System.Drawing.Size(722, 49);
            // 
            // customTreeView
            // 
            this.customTreeView.AutoScroll = true;
            this.customTreeView.BackColor = System.Drawing.Color.White;
            this.customTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.customTreeView.Dock = System.Windows.Forms.DockStyle.Left;
            this.customTreeView.EnableDragDrop = true;
            this.customTreeView.HotTracking = true;
            this.customTreeView.ImageIndex = -1;
            this.customTreeView.ImageKey = "";
            this.customTreeView.ImageList = null;
            this.customTreeView.Indent = 19;
            this.customTreeView.LineColor = System.Drawing.Color.Black;
            this.customTreeView.Location = new System.Drawing.Point(0, 0);
			this.customTreeView.MultiSelect = true;
			this.customTreeView.Name = "customTreeView";
            this.customTreeView.SelectedNode = null;
            this.customTreeView.ShowCheckBoxes = false;
            this.customTreeView.ShowLines = true;
            this.customTreeView.ShowNodeToolTips = true;
            this.customTreeView.ShowPlusMinus = true;
            this.customTreeView.Size = new System.Drawing.Size(236, 476);
            this.customTreeView.TabIndex = 0;
            this.customTreeView.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.customTreeView_AfterSelect);
            // 
            // ixsafenPropertyGrid
            // 
            this.ixsafenPropertyGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ixsafenPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPropertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ixsafenPropertyGrid.Location = new System.Drawing.Point(236, 0);
            this.ixsafenPropertyGrid.Name = "ixsafenPropertyGrid";
            this.ixsafenPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.ixsafenPropertyGrid.Size = new System.Drawing.Size(486, 476);
            this.ixsafenPropertyGrid.SpliterSet = false;
            this.ixsafenPropertyGrid.TabIndex = 1;
            // 
            // OptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(722, 525);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.Text = "Настройки";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
