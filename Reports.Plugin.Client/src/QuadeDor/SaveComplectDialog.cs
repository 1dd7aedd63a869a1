/*
 * Shows a dialog where the user picks which pages of a document set to save and where to save
 * them. The constructor builds a tree of documents and pages from the set and collects every page
 * node in pageNodes, which the range logic and the selected-pages and selected-documents lists all
 * read. The four radio buttons and two spinners feed SaveRange, FromPage and ToPage.
 * UpdateControls turns those values into tick states on the page nodes, and ControlsUpdating makes
 * the handlers ignore the changes it causes. On OK, OnClosed copies the ticked pages, their
 * documents and the chosen file or folder name into ExportSettings, while a separate static helper
 * opens a printer's properties dialog through Win32 calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Calculation.BaseControls;
using BaseControls;
using QuadeDor;
using QuadeDor.Items;
using Calculation.Interfaces;

namespace QuadeDor
{
	/// <summary>
	/// Dialog for saving a set of documents. It fills the given ExportSettings only when closed
	/// with OK.
	/// </summary>
	public class SaveComplectDialog : IxsafenForm
	{
		/// <summary>
		/// 1-based inclusive lower bound of the page range across the whole set. In SomePages mode
		/// UpdateControls compares it with ComplectPageNumber + 1.
		/// </summary>
		private int fromPage;
		/// <summary>
		/// 1-based inclusive upper bound of the range. UpdateControls raises it to FromPage when it
		/// is smaller.
		/// </summary>
		private int toPage;
		private ExportSettings exportSettings;
		private DocumentItem document;
		private DocumentItem complect;
		/// <summary>
		/// Starts as AllPages, but the three-argument constructor replaces it with CurrentDoc.
		/// </summary>
		private SaveRange saveRange = QuadeDor.SaveRange.AllPages;
		/// <summary>
		/// Set to true only while UpdateControls runs. The radio, spinner and tree-check handlers
		/// return early while it is set, so programmatic changes do not loop back into
		/// UpdateControls.
		/// </summary>
		private bool ControlsUpdating = false;

		private IxsafenLabel label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private IxsafenLabel label3;
		private IxsafenLabel label2;
		private System.Windows.Forms.RadioButton rbSome;
		private System.Windows.Forms.RadioButton rbAll;
		private IxsafenLabel label5;
		private IxsafenButton bPrint;
		private IxsafenButton bCancel;
		private System.Windows.Forms.RadioButton rbSelected;
		private System.Windows.Forms.ImageList stateImageList;
		private System.Windows.Forms.ImageList checkImageList;
		private IxsafenNumericUpDown nLast;
		private IxsafenNumericUpDown nFirst;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem bCollapse;
		private System.Windows.Forms.ToolStripMenuItem bExpand;
		private System.Windows.Forms.ToolStripMenuItem bSelect;
		private System.Windows.Forms.ToolStripMenuItem bDeselect;
		private System.Windows.Forms.TreeView treeList1;
		/// <summary>
		/// The visible tree. Document nodes carry a DocumentItem in Tag and page nodes carry a
		/// PageItem.
		/// </summary>
		private CustomTreeView customTreeView;
		private IxsafenTextBox tbFileName;
		private IxsafenTextBox tbFolderName;
		private IxsafenLabel ixsafenLabel1;
		private IxsafenLabel ixsafenLabel2;
		private System.Windows.Forms.RadioButton rbCurrentDoc;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent is not called here, so every control field stays null. Only the
		/// three-argument constructor builds a working dialog.
		/// </summary>
		public SaveComplectDialog()
		{
		}

		/// <summary>
		/// doc names the document whose pages CurrentDoc mode ticks, and set receives the selection
		/// when the dialog closes with OK.
		/// </summary>
		public SaveComplectDialog(DocumentItem complect, DocumentItem doc, ExportSettings set)
		{
			if (complect == null) throw new ArgumentNullException("complect");
			// InitializeComponent must run first because the Complect setter fills customTreeView.
			InitializeComponent();
			this.Complect = complect;
			this.Document = doc;
			this.SaveRange = QuadeDor.SaveRange.CurrentDoc;
			ExportSettings = set;
			// Index 0 is the document image and index 1 the page image, matching the ImageIndex
			// values set in CreateDocLevel.
			this.stateImageList.Images.Add(new DocumentItem().Image.Clone() as Image);
			this.stateImageList.Images.Add(new PageItem().Image.Clone() as Image);
			Bitmap bmp;
			Graphics g;
			// Each bitmap is 16x16 to match the ImageSize that InitializeComponent gives
			// checkImageList. Only the Graphics is disposed here because the bitmap goes into the
			// list.
			bmp = new Bitmap(16, 16);
			g = Graphics.FromImage(bmp);
			// The three check images are added in CheckState order: Unchecked (0), Checked (1),
			// Indeterminate (2).
			CheckBoxRenderer.DrawCheckBox(g, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
			g.Dispose();
			checkImageList.Images.Add(bmp);
			bmp = new Bitmap(16, 16);
			g = Graphics.FromImage(bmp);
			CheckBoxRenderer.DrawCheckBox(g, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
			g.Dispose();
			checkImageList.Images.Add(bmp);
			bmp = new Bitmap(16, 16);
			g = Graphics.FromImage(bmp);
			CheckBoxRenderer.DrawCheckBox(g, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
			g.Dispose();
			checkImageList.Images.Add(bmp);
		}

		/// <summary>
		/// Assigned only in the constructor. Each assignment rebuilds the whole tree from the set.
		/// </summary>
		private DocumentItem Complect
		{
			get { return this.complect; }
			set
			{
				complect = value;
				CreateTree();
			}
		}

		/// <summary>
		/// Builds one root node per top-level document of the set. Page nodes are gathered into
		/// pageNodes depth-first, in tree order.
		/// </summary>
		void CreateTree()
		{
			this.customTreeView.Nodes.Clear();
			List<DocumentItem> docs = complect.GetDocuments();
			// The set-wide page list is fetched once and passed down the recursion, so every
			// page's bracketed number is looked up in the same list.
			BaseItemsList pages = complect.GetAllPages();
			foreach (DocumentItem d in docs)
			{
				CreateDocLevel(d, pages, customTreeView.Nodes);
			}            
		}

		private void CreateDocLevel(DocumentItem doc, BaseItemsList pages, IxsafenTreeNodeList parentList)
		{
			IxsafenTreeNode treeNode = new IxsafenTreeNode(doc.Name);
			parentList.Add(treeNode);
			treeNode.ImageIndex = 0;
			treeNode.Image = doc.Image;
			treeNode.Tag = doc;
			// Subdocuments are added before the document's own pages, so child documents list
			// above its pages.
			List<DocumentItem> subdocs = doc.GetDocuments();
			foreach (DocumentItem d in subdocs)
			{
				CreateDocLevel(d, pages, treeNode.Nodes);                
			}
			List<PageItem> docPages = doc.GetPages();
			foreach (PageItem p in docPages)
			{
				// The number in brackets is the page's 1-based position across the whole set. For
				// example, the third page of the set shows "Name(3)". A page missing from the list
				// shows "(0)".
				IxsafenTreeNode pnode = new IxsafenTreeNode(string.Format("{0}({1})", p.Name, pages.IndexOf(p) + 1));
				treeNode.Nodes.Add(pnode);
				pnode.Image = p.Image;
				pnode.ImageIndex = 1;
				pnode.Tag = p;
				this.pageNodes.Add(pnode);
			}
			// Each document level is expanded as it is built, so the dialog opens with the full
			// tree visible.
			treeNode.ExpandAll();
		}

		/// <summary>
		/// Holds one entry per page node, in the depth-first order CreateDocLevel adds them, and
		/// never holds document nodes. Its Count bounds the spinners, and UpdateControls,
		/// SelectedPages and SelectedDocuments all iterate it.
		/// </summary>
		private List<IxsafenTreeNode> pageNodes = new List<IxsafenTreeNode>();

		/// <summary>
		/// Applies SaveRange to the radio buttons, spinners and ticks. ControlsUpdating stops the
		/// handlers from treating these programmatic changes as user input.
		/// </summary>
		private void UpdateControls()
		{
			this.ControlsUpdating = true;
			try
			{
				// The spinner limits follow the number of page nodes. For example, a set of 12
				// pages allows values from 1 to 12 in both spinners.
				this.nFirst.Minimum = 1;
				this.nFirst.Maximum = pageNodes.Count;
				this.nLast.Minimum = 1;
				this.nLast.Maximum = pageNodes.Count;
				switch (this.SaveRange)
				{
					case QuadeDor.SaveRange.AllPages:
						this.rbAll.Checked = true;
						foreach (IxsafenTreeNode node in pageNodes)
						{
							node.CheckState = CheckState.Checked;
						}                        
						break;
					case QuadeDor.SaveRange.SomePages:
						this.rbSome.Checked = true;
						// This keeps the range from being inverted. From 5 with To 3 becomes 5..5.
						if (this.ToPage < this.FromPage)
							this.ToPage = this.FromPage;
						foreach (IxsafenTreeNode node in pageNodes)
						{
							PageItem item = node.Tag as PageItem;
							// ComplectPageNumber is 0-based and the range is 1-based, so
							// ComplectPageNumber 4 falls in the range as page 5.
							if (item != null && item.ComplectPageNumber + 1 >= this.FromPage && item.ComplectPageNumber + 1 <= this.ToPage)
							{
								node.CheckState = CheckState.Checked;
							}
							else
								node.CheckState = CheckState.Unchecked;
						}
						break;
					case QuadeDor.SaveRange.CurrentDoc:
						this.rbCurrentDoc.Checked = true;
						foreach (IxsafenTreeNode node in pageNodes)
						{
							PageItem item = node.Tag as PageItem;
							// Uses Checked rather than CheckState, and ticks exactly the pages
							// whose Document is the dialog's Document while unticking the rest.
							node.Checked = item.Document == this.Document;
						}
						break;
					// Selection keeps whatever ticks the user set.
					case QuadeDor.SaveRange.Selection:
						this.rbSelected.Checked = true;
						break;             
				}
				// The spinners are written after the switch, so they show ToPage as corrected in
				// the SomePages case.
				this.nFirst.Value = this.FromPage;
				this.nLast.Value = this.ToPage;
				// The spinners can be edited only in SomePages and CurrentDoc modes. This mirrors
				// the same test in rbSome_CheckedChanged.
				if (this.rbAll.Checked || this.rbSelected.Checked)
				{
					this.nFirst.Enabled = false;
					this.nLast.Enabled = false;
				}
				else
				{
					this.nFirst.Enabled = true;
					this.nLast.Enabled = true;
				}
				// Repaints the tree so the tick states set above become visible.
				this.customTreeView.Refresh();
			}
			finally
			{
				this.ControlsUpdating = false;
			}
		}
		
		private void bPrint_Click(object sender, EventArgs e)
		{
			// With OK as the result, OnClosed writes the selection into ExportSettings.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Lists each document that has at least one ticked page, once, in tree order.
		/// </summary>
		private List<DocumentItem> SelectedDocuments
		{
			get
			{
				List<DocumentItem> docs = new List<DocumentItem>();
				foreach (IxsafenTreeNode node in this.pageNodes)
				{
					PageItem item = node.Tag as PageItem;
					if (item != null && node.Checked && !docs.Contains(item.Document))
						docs.Add(item.Document);
				}
				return docs;
			}
		}


		/// <summary>
		/// Lists the ticked pages in tree order, each once. For example, ticking the nodes for
		/// pages 2 and 5 gives those two PageItems in that order.
		/// </summary>
		private List<PageItem> SelectedPages
		{
			get
			{
				List<PageItem> pages = new List<PageItem>();
				foreach (IxsafenTreeNode node in this.pageNodes)
				{
					PageItem item = node.Tag as PageItem;
					if (item != null && node.Checked && !pages.Contains(item))
						pages.Add(item);
				}
				return pages;
			}
		} 
		/// <summary>
		/// Setting this does not touch the controls. UpdateControls must run to apply a new value.
		/// </summary>
		public SaveRange SaveRange
		{
			get { return this.saveRange; }
			set { this.saveRange = value; }
		}
		public int FromPage
		{
			get { return this.fromPage; }
			set { this.fromPage = value; }
		}

		public int ToPage
		{
			get { return this.toPage; }
			set { this.toPage = value; }
		}
		public DocumentItem Document
		{
			get { return document; }
			set { document = value; }
		}
		public ExportSettings ExportSettings
		{
			get { return this.exportSettings; }
			set { this.exportSettings = value; }
		}

		protected override void OnClosed(EventArgs e)
		{
			// Both names are written. Picking through either browse button clears the other box.
			if (DialogResult == DialogResult.OK)
			{
				ExportSettings.SelectedPages = SelectedPages;
				ExportSettings.FolderName = this.tbFolderName.Text;
				ExportSettings.FileName = this.tbFileName.Text;
				ExportSettings.SelectedDocuments = SelectedDocuments;
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Shared by all four radio buttons. It fires for the button losing the check as well as
		/// the one gaining it, so it reads which one is checked rather than using sender.
		/// </summary>
		private void rbSome_CheckedChanged(object sender, EventArgs e)
		{
			// Radio changes made by UpdateControls itself are ignored here.
			if (this.ControlsUpdating) return;
			if (this.rbAll.Checked)
			{
				this.SaveRange = QuadeDor.SaveRange.AllPages;
			}
			if (this.rbSome.Checked)
			{
				this.SaveRange = QuadeDor.SaveRange.SomePages;
			}
			if (this.rbSelected.Checked)
			{
				this.SaveRange = QuadeDor.SaveRange.Selection;
			}
			if (this.rbCurrentDoc.Checked)
			{
				this.SaveRange = QuadeDor.SaveRange.CurrentDoc;
			}
			
			if (this.rbAll.Checked || this.rbSelected.Checked)
			{                
				this.nFirst.Enabled = false;
				this.nLast.Enabled = false;
			}
			else
			{                
				this.nFirst.Enabled = true;
				this.nLast.Enabled = true;
			}
			// Re-applies the mode to the ticks. For example, choosing All ticks every page, and
			// choosing Current document ticks only that document's pages.
			UpdateControls();
		}
        
		#region Interop
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

		/// <summary>
		/// The value 14 combines the Win32 DM_IN_BUFFER (8), DM_IN_PROMPT (4) and DM_OUT_BUFFER (2)
		/// flags. Passing it makes DocumentProperties show the printer's properties dialog and
		/// write the result.
		/// </summary>
		private const int DM_OUT_BUFFER = 14;
        
		/// <summary>
		/// Shows the printer's properties for printerSettings and stores the edited DEVMODE back
		/// into it and its default page settings.
		/// </summary>
		public static void OpenPrinterPropertiesDialog(PrinterSettings printerSettings, IntPtr pHandle)
		{
			IntPtr hDevMode = printerSettings.GetHdevmode();
			IntPtr pDevMode = GlobalLock(hDevMode);
			int fMode = 0;
			// With fMode 0, DocumentProperties returns the size in bytes that the DEVMODE buffer
			// needs.
			int sizeNeeded = DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, pDevMode, pDevMode, fMode);
			// A negative result means the size query failed. The copied DEVMODE is released and
			// printerSettings is left unchanged.
			if (sizeNeeded < 0)
			{
				GlobalUnlock(hDevMode);
				GlobalFree(hDevMode);
				return;
			}
			// The buffer is sized by the first call so that the second call can write the complete
			// DEVMODE, including any driver-specific data after the fixed part.
			IntPtr devModeData = Marshal.AllocHGlobal(sizeNeeded);
			fMode = DM_OUT_BUFFER;
			// pDevMode is the input, so the dialog starts from the current settings, and
			// devModeData receives the edited copy.
			DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, devModeData, pDevMode, fMode);
			GlobalUnlock(hDevMode);
			// SetHdevmode copies the buffer, so devModeData can be freed afterwards.
			printerSettings.SetHdevmode(devModeData);
			printerSettings.DefaultPageSettings.SetHdevmode(devModeData);
			// The handle from GetHdevmode belongs to the caller and is released with GlobalFree
			// once unlocked.
			GlobalFree(hDevMode);
			Marshal.FreeHGlobal(devModeData);
		}
        #endregion

		/// <summary>
		/// Shared by both spinners. Edits count only in page-range mode.
		/// </summary>
		private void nFirst_ValueChanged(object sender, EventArgs e)
		{
			if (this.ControlsUpdating) return;

			if (this.SaveRange == QuadeDor.SaveRange.SomePages)
			{
				// The sender shows which spinner changed, so only that bound is updated.
				if(sender == this.nLast)
					this.ToPage = (int)this.nLast.Value;
				if(sender == this.nFirst)
					this.FromPage = (int)this.nFirst.Value;
				// Re-ticks the pages for the new range, raising ToPage to FromPage if the user
				// made it smaller.
				this.UpdateControls();
			}
		}

		/// <summary>
		/// Passes true, which makes Expand collapse every node at every level.
		/// </summary>
		private void bCollapse_Click(object sender, EventArgs e)
		{
			foreach (IxsafenTreeNode node in customTreeView.Nodes)
				Expand(node, true);
		}

		/// <summary>
		/// Passes false, which makes Expand expand every node at every level.
		/// </summary>
		private void bExpand_Click(object sender, EventArgs e)
		{
			foreach (IxsafenTreeNode node in customTreeView.Nodes)
				Expand(node, false);
		}

		private void bSelect_Click(object sender, EventArgs e)
		{
			foreach (IxsafenTreeNode node in customTreeView.Nodes)
				SelectAll(node, true);
		}

		private void bDeselect_Click(object sender, EventArgs e)
		{
			foreach (IxsafenTreeNode node in customTreeView.Nodes)
				SelectAll(node, false);
		}

		/// <summary>
		/// Walks the whole subtree, so document nodes are written as well as page nodes. A null
		/// node ends that branch.
		/// </summary>
		private void SelectAll(IxsafenTreeNode node, bool select)
		{
			if (node == null)return;
			// A node is written only when its state differs.
			if (node.Checked != select) {
				if(select)
					node.Checked = true;
				else
					node.Checked = false;
			}
			foreach (IxsafenTreeNode child in node.Nodes)
			{
				SelectAll(child, select);
			}
		}

		/// <summary>
		/// A true value for collapse collapses the nodes, false expands them. The call recurses
		/// over all descendants.
		/// </summary>
		private void Expand(IxsafenTreeNode node, bool collapse)
		{
			if (node == null)return;
			if (collapse)
			{
				node.Collapse();
			}
			else
			{
				node.Expand();
			}
			foreach (IxsafenTreeNode child in node.Nodes)
			{
				Expand(child, collapse);
			}
		}

		private void treeList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			
		}

		private void treeList_AfterCheck(object sender, TreeViewEventArgs e)
		{
			
		}

		private void customTreeView_AfterCheck(object sender, IxsafenTreeViewEventArgs e)
		{
			// Ticking a node by hand switches the mode to Selection. The resulting UpdateControls
			// keeps the ticks.
			if (!this.ControlsUpdating)
			{
				this.rbSelected.Checked = true;
			}
		}

		private void tbFileName_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			// Only the Pdf save type gets a file filter.
			if (ExportSettings.SaveType == SaveType.Pdf) dlg.Filter = "Pdf файлы|*.pdf";
			// Proposes a file name derived from the set's name.
			dlg.FileName = PreviewControl.GetSaveName(this.Complect.Name);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				this.tbFileName.Text = dlg.FileName;
				// Choosing a file clears the folder box, so only one save target stays filled in.
				this.tbFolderName.Text = "";
			}
		}

		private void tbFolderName_Click(object sender, EventArgs e)
		{
			// Fires on a click anywhere in the folder box, not only on its button.
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				this.tbFileName.Text = "";
				this.tbFolderName.Text = dlg.SelectedPath;
			}
		}

		/// <summary>
		/// components owns the context menu and both image lists, so disposing it releases them
		/// with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Creates and lays out the controls and wires their events. All four radio buttons share
		/// rbSome_CheckedChanged, both spinners share nFirst_ValueChanged, and the tree's
		/// AfterCheck goes to customTreeView_AfterCheck. bPrint and bCancel serve as the Accept and
		/// Cancel buttons with OK and Cancel results, and the tree's context menu holds the
		/// collapse, expand, tick-all and untick-all items.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.bCollapse = new System.Windows.Forms.ToolStripMenuItem();
			this.bExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.bSelect = new System.Windows.Forms.ToolStripMenuItem();
			this.bDeselect = new System.Windows.Forms.ToolStripMenuItem();
			this.stateImageList = new System.Windows.Forms.ImageList(this.components);
			this.checkImageList = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new IxsafenLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.nLast = new IxsafenNumericUpDown();
			this.nFirst = new IxsafenNumericUpDown();
			this.label3 = new IxsafenLabel();
			this.label2 = new IxsafenLabel();
			this.rbSelected = new System.Windows.Forms.RadioButton();
			this.rbSome = new System.Windows.Forms.RadioButton();
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.label5 = new IxsafenLabel();
			this.bPrint = new IxsafenButton();
			this.bCancel = new IxsafenButton();
			this.treeList1 = new System.Windows.Forms.TreeView();
			this.customTreeView = new CustomTreeView();
			this.tbFileName = new IxsafenTextBox();
			this.tbFolderName = new IxsafenTextBox();
			this.ixsafenLabel1 = new IxsafenLabel();
			this.ixsafenLabel2 = new IxsafenLabel();
			this.rbCurrentDoc = new System.Windows.Forms.RadioButton();
			this.contextMenuStrip1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nLast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nLast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbFileName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbFolderName.Properties)).BeginInit();
			this.SuspendLayout();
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
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 389);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(127, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Страниц для сохранения";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.nLast);
			this.groupBox1.Controls.Add(this.nFirst);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.rbSelected);
			this.groupBox1.Controls.Add(this.rbSome);
			this.groupBox1.Controls.Add(this.rbCurrentDoc);
			this.groupBox1.Controls.Add(this.rbAll);
			this.groupBox1.Location = new System.Drawing.Point(510, 159);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(248, 119);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Диапазон сохранения";
			// 
			// nLast
			// 
			this.nLast.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.nLast.Location = new System.Drawing.Point(162, 63);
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
			this.nFirst.Location = new System.Drawing.Point(100, 63);
			this.nFirst.Name = "nFirst";
			this.nFirst.Size = new System.Drawing.Size(40, 20);
			this.nFirst.TabIndex = 4;
			this.nFirst.ValueChanged += new System.EventHandler(this.nFirst_ValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(142, 65);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(12, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "по";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(88, 65);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(5, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "с";
			// 
			// rbSelected
			// 
			this.rbSelected.AutoSize = true;
			this.rbSelected.Location = new System.Drawing.Point(6, 86);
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
			this.rbSome.Location = new System.Drawing.Point(6, 63);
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
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(9, 143);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(58, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Документы";
			// 
			// bPrint
			// 
			this.bPrint.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bPrint.Location = new System.Drawing.Point(510, 357);
			this.bPrint.Name = "bPrint";
			this.bPrint.Size = new System.Drawing.Size(121, 27);
			this.bPrint.TabIndex = 10;
			this.bPrint.Text = "Сохранить";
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
			this.customTreeView.AfterCheck += new IxsafenTreeViewEventHandler(this.customTreeView_AfterCheck);
			// 
			// tbFileName
			// 
			this.tbFileName.Location = new System.Drawing.Point(12, 47);
			this.tbFileName.Name = "tbFileName";
			this.tbFileName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.tbFileName.Size = new System.Drawing.Size(747, 20);
			this.tbFileName.TabIndex = 16;
			this.tbFileName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tbFileName_ButtonClick);
			// 
			// tbFolderName
			// 
			this.tbFolderName.Location = new System.Drawing.Point(12, 97);
			this.tbFolderName.Name = "tbFolderName";
			this.tbFolderName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.tbFolderName.Size = new System.Drawing.Size(746, 20);
			this.tbFolderName.TabIndex = 17;
			this.tbFolderName.Click += new System.EventHandler(this.tbFolderName_Click);
			// 
			// ixsafenLabel1
			// 
			this.ixsafenLabel1.Location = new System.Drawing.Point(9, 28);
			this.ixsafenLabel1.Name = "ixsafenLabel1";
			this.ixsafenLabel1.Size = new System.Drawing.Size(338, 13);
			this.ixsafenLabel1.TabIndex = 18;
			this.ixsafenLabel1.Text = "Выбор имени файла для сохранения всего комплекта в один файл";
			// 
			// ixsafenLabel2
			// 
			this.ixsafenLabel2.Location = new System.Drawing.Point(9, 78);
			this.ixsafenLabel2.Name = "ixsafenLabel2";
			this.ixsafenLabel2.Size = new System.Drawing.Size(352, 13);
			this.ixsafenLabel2.TabIndex = 19;
			this.ixsafenLabel2.Text = "Выбор папки для сохранения каждого документа в отдельный файл";
			// 
			// rbCurrentDoc
			// 
			this.rbCurrentDoc.AutoSize = true;
			this.rbCurrentDoc.Location = new System.Drawing.Point(6, 40);
			this.rbCurrentDoc.Name = "rbCurrentDoc";
			this.rbCurrentDoc.Size = new System.Drawing.Size(122, 17);
			this.rbCurrentDoc.TabIndex = 0;
			this.rbCurrentDoc.TabStop = true;
			this.rbCurrentDoc.Text = "Текущий документ";
			this.rbCurrentDoc.UseVisualStyleBackColor = true;
			this.rbCurrentDoc.CheckedChanged += new System.EventHandler(this.rbSome_CheckedChanged);
			// 
			// SaveComplectDialog
			// 
			this.AcceptButton = this.bPrint;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(771, 416);
			this.Controls.Add(this.ixsafenLabel2);
			this.Controls.Add(this.ixsafenLabel1);
			this.Controls.Add(this.tbFolderName);
			this.Controls.Add(this.tbFileName);
			this.Controls.Add(this.customTreeView);
			this.Controls.Add(this.treeList1);
			this.Controls.Add(this.bPrint);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveComplectDialog";
			this.Text = "Сохранение комплекта документов";
			this.contextMenuStrip1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nLast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nLast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nFirst)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbFileName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbFolderName.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
    }
}
