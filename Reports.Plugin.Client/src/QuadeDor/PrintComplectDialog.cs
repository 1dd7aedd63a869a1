/*
 * Shows a document set as a tree of checkable document and page nodes, and lets the user choose a
 * printer, a copy count and which pages to print. The constructor builds the tree from the set and
 * then assigns the print document, whose settings setter pushes the PrinterSettings into the
 * controls through UpdateControls. The control handlers write user changes back into that same
 * settings object and call UpdateControls again, while the ControlsUpdating flag stops those
 * programmatic control changes from re-entering the handlers. Checked page nodes are mirrored in
 * the print document's SelectedPrintPages, and OnClosed rebuilds that list from the tree. Printer
 * properties are edited by passing the settings' DEVMODE to the winspool DocumentProperties call.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using Calculation.BaseControls;
using QuadeDor.Items;
using System.Collections.Generic;

namespace QuadeDor
{
    public partial class PrintComplectDialog : BaseControls.IxsafenForm
    {
        DPrintDocument doc;
        /// <summary>
        /// Assigning a document swaps Settings to the document's PrinterSettings, or to a new
        /// PrinterSettings for null, and that swap refreshes every control.
        /// </summary>
        public DPrintDocument PrintDocument
        {
            get { return doc; }
            set
            {
                doc = value;
                
                if (doc != null)
                {
                    Settings = doc.PrinterSettings;
                }
                else
                    Settings = new PrinterSettings();

            }
        }

        /// <summary>
        /// Settings object obtained from the print document; every handler changes it in place
        /// rather than replacing it.
        /// </summary>
        PrinterSettings settings;
        QuadeDor.Items.DocumentItem complect;
        private const int DM_OUT_BUFFER = 14;
        /// <summary>
        /// Flat list of every page leaf node, appended to by CreateDocLevel; the print-range logic
        /// walks this list instead of the tree.
        /// </summary>
        private List<IxsafenTreeNode> pageNodes = new List<IxsafenTreeNode>();
        /// <summary>
        /// True while UpdateControls is writing to controls, so their change events return early
        /// instead of writing back into settings.
        /// </summary>
        private bool ControlsUpdating = false;

        /// <summary>
        /// The setter runs UpdateControls, so it may only be set after InitializeComponent has
        /// created the controls and the tree has filled pageNodes.
        /// </summary>
        private PrinterSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// The setter rebuilds the tree, which also appends the page nodes to pageNodes.
        /// </summary>
        private QuadeDor.Items.DocumentItem Complect
        {
            get
            {
                return complect;
            }
            set
            {
                complect = value;
                CreateTree();
            }
        }

        public PrintComplectDialog()
        {
            
        }

        /// <summary>
        /// The order matters: controls must exist before the tree is built, and the tree must exist
        /// before PrintDocument triggers UpdateControls. Clearing SelectedPrintPages first means a
        /// Selection range starts with no page checked.
        /// </summary>
        public PrintComplectDialog(DPrintDocument printDocument, QuadeDor.Items.DocumentItem complect)
        {
            if (complect == null) throw new ArgumentNullException("complect");
            InitializeComponent();
            Complect = complect;
            printDocument.SelectedPrintPages.Clear();
            PrintDocument = printDocument;

            //Тут создаётся image list для nodes of tree.
            stateImageList.Images.Add((Image)new DocumentItem().Image.Clone());
            // The page image goes at index 1 after the document image at index 0, matching the
            // ImageIndex values set in CreateDocLevel.
            stateImageList.Images.Add((Image)new PageItem().Image.Clone());

            // Three 16x16 check-box glyphs are rendered in turn: unchecked at index 0, checked at
            // 1 and mixed at 2.
            Bitmap bmap = new Bitmap(16, 16);
            Graphics graph = Graphics.FromImage(bmap);
            CheckBoxRenderer.DrawCheckBox(graph, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
            graph.Dispose();
            checkImageList.Images.Add(bmap);

            bmap = new Bitmap(16, 16);
            graph = Graphics.FromImage(bmap);
            CheckBoxRenderer.DrawCheckBox(graph, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
            graph.Dispose();
            checkImageList.Images.Add(bmap);

            bmap = new Bitmap(16, 16);
            graph = Graphics.FromImage(bmap);
            CheckBoxRenderer.DrawCheckBox(graph, new Point(0, 0), System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
            graph.Dispose();
            checkImageList.Images.Add(bmap);
        }

        private void CreateTree()
        {  

            customTreeView.Nodes.Clear();

            // The flat page list from GetAllPages is passed down only so that each page label can
            // show the page's position in the whole set.
            List<DocumentItem> childDocs = complect.GetDocuments();
            QuadeDor.Items.BaseItemsList pageItems = complect.GetAllPages();
            foreach (QuadeDor.Items.DocumentItem doc in childDocs)
            {
                CreateDocLevel(doc, pageItems, customTreeView.Nodes);
            }
        }

     
        /// <summary>
        /// Recursive: adds the document node, then its sub-documents, then its own pages, so
        /// sub-documents appear above a document's pages. Page labels are the name plus a 1-based
        /// position in the flat list; for example, the third page of the set is shown as "Name(3)".
        /// </summary>
        private void CreateDocLevel(DocumentItem doc, QuadeDor.Items.BaseItemsList pages, IxsafenTreeNodeList parentList)
        {
            IxsafenTreeNode node = new IxsafenTreeNode(doc.Name);
            parentList.Add(node);

            node.ImageIndex = 0;
            node.Image = doc.Image;

            node.Tag = doc; 
            List<DocumentItem> childDocs = doc.GetDocuments();
            foreach (QuadeDor.Items.DocumentItem childDoc in childDocs)
            {
                CreateDocLevel(childDoc, pages, node.Nodes);
            }
            List<PageItem> childPages = doc.GetPages();

            for(int i = 0; i < childPages.Count; i++)
            {
                
                QuadeDor.Items.PageItem childPage = childPages[i];
                IxsafenTreeNode child = new IxsafenTreeNode(string.Format("{0}({1})", childPage.Name,
                    pages.IndexOf(childPage) + 1));
                node.Nodes.Add(child);
                child.Image = childPage.Image;
                child.ImageIndex = 1;
                child.Tag = childPage;
                pageNodes.Add(child);
            }
            // Nodes are expanded as they are built, so the whole tree is open when the dialog
            // first appears.
            node.ExpandAll();
        }
         
        /// <summary>
        /// Copies settings into the controls inside try/finally, so ControlsUpdating is cleared
        /// even if a control throws.
        /// </summary>
        private void UpdateControls()
        {
            ControlsUpdating = true;
            
            try
            {
                nFirst.Minimum = settings.MinimumPage;
                nFirst.Maximum = settings.MaximumPage;
                // The end spinner's minimum is the current start page, so the end of the range
                // cannot be set below its start.
                nLast.Minimum = settings.FromPage;
                nLast.Maximum = settings.MaximumPage;

                // AllPages checks every page node, SomePages checks only those in the From..To
                // range, and Selection restores the checks from SelectedPrintPages. Any other
                // range value leaves the checks unchanged.
                switch (settings.PrintRange)
                {
                    //Печать всего, выбираем все ноды
                    case PrintRange.AllPages:
                        rbAll.Checked = true;
                        foreach (IxsafenTreeNode child in pageNodes)
                        {
                            child.CheckState = CheckState.Checked;
                        }
                        break;

                    case PrintRange.SomePages:
                        rbSome.Checked = true;
                        // Raises ToPage to FromPage before the range test, so an inverted range
                        // still checks exactly one page rather than none.
                        if (settings.ToPage < settings.FromPage)
                            settings.ToPage = settings.FromPage;

                        foreach (IxsafenTreeNode child in pageNodes)
                        {
                            PageItem page = child.Tag as PageItem;
                            // ComplectPageNumber is 0-based and the settings pages are 1-based;
                            // with From 2 and To 4, pages numbered 1 to 3 are checked.
                            if(page != null && page.ComplectPageNumber + 1 >= Settings.FromPage && page.ComplectPageNumber + 1 <= Settings.ToPage)
                            {
                                child.CheckState = CheckState.Checked;
                            }
                            else
                                child.CheckState = CheckState.Unchecked;
                        }
                        break;

                    case PrintRange.Selection:
                        rbSelected.Checked = true;

                        foreach (IxsafenTreeNode child in pageNodes)
                        {
                            PageItem page = child.Tag as PageItem;
                            child.Checked = PrintDocument.SelectedPrintPages.Contains(page);
                        }
                        
                        break;
                }

                // Values are set only after the Minimum and Maximum bounds above, so they are
                // compared with the current limits.
                nFirst.Value = settings.FromPage;
                nLast.Value = settings.ToPage;

                nCopies.Maximum = settings.MaximumCopies;
                if (rbAll.Checked || rbSelected.Checked)
                {


                    nFirst.Enabled = false;
                    nLast.Enabled = false;
                }
                else
                {
                    nFirst.Enabled = true;
                    nLast.Enabled = true;
                }

                // Lowers the stored copy count to the printer's maximum before showing it, keeping
                // settings and the spinner in agreement.
                if (settings.Copies > settings.MaximumCopies)
                    settings.Copies = (short)settings.MaximumCopies;
                nCopies.Value = settings.Copies;

                customTreeView.Refresh();

                // The installed printers are listed only on the first call; later calls only
                // reselect the current printer name.
                if (cbPrinter.Items.Count == 0)
                {
                    PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;
                    cbPrinter.Items.Clear();
                    foreach (string printer in printers)
                        cbPrinter.Items.Add(printer); 
                }

                cbPrinter.SelectedItem = settings.PrinterName;
            }
            finally
            {
                ControlsUpdating = false;
            }
        }

        private void bPrint_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Values of zero or less are ignored, so the stored copy count keeps its last positive
        /// value.
        /// </summary>
        private void nCopies_ValueChanged(object sender, EventArgs e)
        {
            if (ControlsUpdating) return;
            if (nCopies.Value > 0)
                settings.Copies = (short) nCopies.Value; 
        }

        /// <summary>
        /// Rebuilds SelectedPrintPages from the tree checks; for any range other than Selection the
        /// list is left empty. The Contains check prevents duplicate entries.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            PrintDocument.SelectedPrintPages.Clear();
            if (settings.PrintRange == PrintRange.Selection)
            {
                foreach (IxsafenTreeNode child in pageNodes)
                {
                    PageItem page = child.Tag as PageItem;
                    if(page != null && child.Checked && !PrintDocument.SelectedPrintPages.Contains(page))
                        PrintDocument.SelectedPrintPages.Add(page);
                }
            }
        }

        /// <summary>
        /// Shared by all three radio buttons, so it also runs for the button being unchecked; each
        /// run sets PrintRange from whichever button is now checked. Switching to Selection turns
        /// the tree's current checks, such as all pages after "All", into the selection.
        /// </summary>
        private void rbSome_CheckedChanged(object sender, EventArgs e)
        {
            if (ControlsUpdating) return;

            if (rbAll.Checked)
            {
                settings.PrintRange = PrintRange.AllPages;
                
            }
            if (rbSome.Checked)
            {
                settings.PrintRange = PrintRange.SomePages;
            }
            if (rbSelected.Checked)
            {
                settings.PrintRange = PrintRange.Selection;
                PrintDocument.SelectedPrintPages.Clear();
                foreach (IxsafenTreeNode child in pageNodes)
                {
                    PageItem page = child.Tag as PageItem;
                    if (child.Checked)
                    {
                        PrintDocument.SelectedPrintPages.Add(page);
                    }
                }
            }

            if (rbAll.Checked || rbSelected.Checked)
            {
                nFirst.Enabled = false;
                nLast.Enabled = false;
            }
            else
            {
                nFirst.Enabled = true;
                nLast.Enabled = true;
            }            
            UpdateControls();
        }

     

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern Boolean GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        extern static bool GlobalFree(IntPtr hMem);

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        /// <summary>
        /// The first DocumentProperties call, with mode 0, returns the size of the DEVMODE buffer,
        /// and a negative result means failure. The second call writes the edited DEVMODE into a
        /// buffer of that size, which is then applied to both the printer and the default page
        /// settings before both memory blocks are freed.
        /// </summary>
        public static void OpenPrinterPropertiesDialog(PrinterSettings printerSettings, IntPtr pHandle)
        {
            IntPtr hDevMode = printerSettings.GetHdevmode();
            IntPtr pDevMode = GlobalLock(hDevMode);
            int Flags = 0;
            int iRetCode = DocumentProperties(pHandle, IntPtr.Zero,
                printerSettings.PrinterName, pDevMode, pDevMode, Flags);
            if (iRetCode < 0)
            {
                GlobalUnlock(hDevMode);
                GlobalFree(hDevMode);
                return;
            }
            IntPtr hNewDevMode = System.Runtime.InteropServices.Marshal.AllocHGlobal(iRetCode);
            Flags = DM_OUT_BUFFER;
            DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, hNewDevMode, pDevMode, Flags);
            GlobalUnlock(hDevMode);
            printerSettings.SetHdevmode(hNewDevMode);
            printerSettings.DefaultPageSettings.SetHdevmode(hNewDevMode);
            GlobalFree(hDevMode);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(hNewDevMode);
        }

        /// <summary>
        /// The controls are refreshed afterwards so that values changed in the driver dialog, such
        /// as copies, become visible.
        /// </summary>
        private void bOptions_Click(object sender, EventArgs e)
        {
            OpenPrinterPropertiesDialog(settings, Handle);
            UpdateControls();
        }

        /// <summary>
        /// After a printer is chosen, its status, port, driver and comment are read from
        /// PrinterInfo2 on a printer handle that is closed at once; UpdateControls then reloads
        /// limits that depend on the printer.
        /// </summary>
        private void cbPrinter_SelectedIndexChanged(object sender, EventArgs e)
        {
            settings.PrinterName = cbPrinter.Text;
            var ph = new Reports.Plugin.QuadeDor.Printing.SafePrinterHandle(settings.PrinterName);
            lStatus.Text = ph.PrinterInfo2.Status.ToString();
            lPortName.Text = ph.PrinterInfo2.PortName;
            lDriverName.Text = ph.PrinterInfo2.DriverName;
            lComment.Text = ph.PrinterInfo2.Comment;
            
            ph.Close();

            UpdateControls();
        }

        /// <summary>
        /// Shared by both range spinners; the sender tells them apart. Edits are stored only while
        /// the range is SomePages, and the refresh then rechecks the tree nodes for the new range.
        /// </summary>
        private void nFirst_ValueChanged(object sender, EventArgs e)
        {
            if (ControlsUpdating) return;
            if (settings.PrintRange == PrintRange.SomePages)
            {
                if (sender == nLast)
                    settings.ToPage = (int)nLast.Value;
                if (sender == nFirst)
                    settings.FromPage = (int)nFirst.Value;
                UpdateControls();
            }
         }

        /// <summary>
        /// Expand with true collapses the node and all its descendants; bExpand_Click passes false
        /// to open them.
        /// </summary>
        private void bCollapse_Click(object sender, EventArgs e)
        {
            foreach (IxsafenTreeNode node in customTreeView.Nodes)
                Expand(node, true);
        }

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
        /// Recursive: sets every node in the subtree to the given state, assigning Checked only
        /// where it differs.
        /// </summary>
        private void SelectAll(IxsafenTreeNode node, bool select)
        {
            if (node == null)
                return;
            if (node.Checked != select)
            {
                if (select) node.Checked = true;
                else node.Checked = false;
                
            }
            foreach (IxsafenTreeNode child in node.Nodes)
            {
                SelectAll(child, select);
            }

        }

        private void Expand(IxsafenTreeNode node, bool collapse)
        {
            if (node == null)
                return;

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


        /// <summary>
        /// Keeps SelectedPrintPages in step with user checks on page nodes, adding without
        /// duplicates and removing only entries that are present. Any user check then selects the
        /// Selection radio button; if that button was not already checked, its handler rebuilds the
        /// list from all checked nodes.
        /// </summary>
        private void customTreeView_AfterCheck(object sender, IxsafenTreeViewEventArgs e)
        {
            if(!ControlsUpdating)
            {
                if (e.Node.Tag is PageItem)
                {
                    PageItem page = e.Node.Tag as PageItem;
                    if (e.Node.Checked && !PrintDocument.SelectedPrintPages.Contains(page))
                        PrintDocument.SelectedPrintPages.Add(page);
                    if (!e.Node.Checked && PrintDocument.SelectedPrintPages.Contains(page))
                        PrintDocument.SelectedPrintPages.Remove(page);
                }

                rbSelected.Checked = true;
            }
        }

      
    }
}
