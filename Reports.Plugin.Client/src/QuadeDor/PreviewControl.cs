/*
 * Report viewer control: it shows each document of a report in its own tab page, with a structure
 * tree and a property grid on the right and a zoom slider in the status bar. Setting Document
 * rebuilds the tabs. Switching tabs updates ActiveDocumentControl and ActiveDocument, which
 * re-links the selection, page counter and zoom to the new page. Toolbar commands go through a
 * CommandHelper that calls back into Execute and Status by command name. The Excel, Pdf and Wmf
 * buttons are wired directly to their own click handlers. Zoom is kept as a slider step from 0 to
 * 20, and GetZoomValue and ZoomLevel translate between a step and the document converter's zoom
 * factor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Designer;
using Service;
using Calculation.Interfaces;
using Calculation.BaseControls;
using QuadeDor.Items;
using DevExpress.XtraBars;
using System.Drawing.Printing;
using ReportsPlugin.PrintDialog;
using System.IO;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Controls.CommonControls;
using Calculation.Editors;
using System.Linq;

namespace QuadeDor
{
    public partial class PreviewControl : UserControl, ICommandManager, IViewer, ICaptionControl
    {
        /// <summary>
        /// Builds the toolbar commands and calls back into Execute and Status. Refresh and the
        /// navigation handlers call its UpdateStatus to recompute enabled and checked states.
        /// </summary>
        private CommandHelper ch;
        /// <summary>
        /// The report shown by the control; its documents become the tab pages.
        /// </summary>
        private DocumentItem document;
        private Document documentObject;

        /// <summary>
        /// Document of the selected tab, or null; the ActiveDocument setter is the only place that
        /// changes it.
        /// </summary>
        private DocumentItem activeDocument = null;
        /// <summary>
        /// Control of the selected tab as seen by the ActiveDocument setter. Its SelectionChanged
        /// handler is attached while it is active and removed before it is replaced.
        /// </summary>
        private QuadeDor.Designer.DocumentItemControl activeControl;

        /// <summary>
        /// Set only in ixsafenNavigator_SelectedPageChanged, just before ActiveDocument. Selected,
        /// Execute, Status and the navigation buttons read it through ActiveDocumentControl.
        /// </summary>
        private DocumentItemControl activeDocumentControl;
        

        public PreviewControl()
        {
            // Everything below needs the runtime services and resources, so it is skipped in the
            // designer. This leaves Image null there.
            InitializeComponent();
            if (!DesignMode)
            {

                DoubleBuffered = true;
                string path = "Reports.Plugin.Resources.";
                image = ImageHelper.LoadImage(GetType(), path + "CreateReport16.png");

                // Toolbar order after this block: bPrev, bNext, Open, Save, the export sub-menu,
                // Preview, Print, then Report_ShowRealNumber.
                ch = new CommandHelper(this, null, null, barManager1);
                bar1.BeginUpdate();
                // The designer-made link list is dropped so the toolbar can be rebuilt in the
                // fixed order that the index-based BeginGroup calls below expect.
                bar1.LinksPersistInfo.Clear();
                bar1.ItemLinks.Insert(0, bPrev);
                bar1.ItemLinks.Insert(1, bNext);

                ch.AddCommand("Open", "Открыть",
                    ImageHelper.LoadImage(GetType(),
                        path + "Open.png"),
                    true, false, null, false,
                    null, true, bar1, this);
                // Index 2 is expected to be the Open link, right after bPrev and bNext. Inserting
                // or moving a command above it shifts this index.
                bar1.LinksPersistInfo[2].BeginGroup = true;
                ch.AddCommand("Save", "Сохранить",
                    ImageHelper.LoadImage(GetType(), path + "disk_blue.png"),
                    false, null, false, null, true, bar1, this);
                bar1.ItemLinks.Add(barSubItem1);
                ch.AddCommand("Preview", "Просмотр", ImageHelper.LoadImage(GetType(),
                        path + "Preview.png"), true, false, null, false,
                    null, true, bar1, this);
                // Index 5 is expected to be the Preview link, after Open, Save and the export
                // sub-menu.
                bar1.LinksPersistInfo[5].BeginGroup = true;
                ch.AddCommand("Print", "Печать",
                    ImageHelper.LoadImage(GetType(), path + "printer.png"),
                    false, null, false, null,
                    true, bar1, this);

                ch.AddCommand("Report_ShowRealNumber", "Отображать неокругленные значения", ImageHelper.LoadImage(GetType(),
                        path + "Preview.png"), true, false, null, false,
                    null, true, bar1, this);

                // ControlToHide is the right-hand panel holding the structure tree and property
                // grid, so that panel is only shown in debug mode.
                ixsafenSplitter1.ControlToHide.Visible = ApplicationOptions.DebugMode;
                ((zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar)).EditValueChanging += DesignerForm_EditValueChanging;

                // NextDoc and PrevDoc are created without a bar, so they show no button of their
                // own. Their Status cases copy the enabled state onto bNext and bPrev.
                ch.AddCommand("NextDoc", "Открыть",
                    ImageHelper.LoadImage(GetType(),
                        path + "Open.png"),
                    true, false, null, false,
                    null, false, null, this);
                ch.AddCommand("PrevDoc", "Открыть",
                    ImageHelper.LoadImage(GetType(),
                        path + "Open.png"),
                    true, false, null, false,
                    null, false, null, this);
                bar1.EndUpdate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentItem Document
        {
            get { return document; }
            // The value must not be null, since RefreshRefs is called on it before the pages are
            // rebuilt.
            set
            {
                document = value;
                document.RefreshRefs();
                UpdatePages();
                Refresh();
                
            }
        }

        public Document DocumentObject
        {
            get
            {
                return documentObject;
            }

            set
            {
                documentObject = value;
            }
        }

        /// <summary>
        /// Rebuilds all tab pages from Document. Every non-null entry of GetAllDocuments becomes a
        /// page. If there are none, Document itself becomes the only page, so the tab control never
        /// ends up empty.
        /// </summary>
        public void UpdatePages()
        {
            BaseItemsList list = new BaseItemsList();
            var documents = Document.GetAllDocuments();
            for (var i = 0; i < documents.Count; i++)
            {
                var docItem = documents[i];
                if (docItem != null)
                {
                    list.Add(docItem);
                }
            }
            if (list.Count == 0)
                list.Add(Document);
            // The old pages are copied out before Clear so that each can still be disposed with
            // its DocumentItemControl after it has left the tab control.
            var oldPages = ixsafenNavigator.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().ToArray();
            ixsafenNavigator.TabPages.Clear();
            foreach (var oldPage in oldPages)
                oldPage.Dispose();
            ixsafenNavigator.BeginUpdate();
            try
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var docItem = list[i] as DocumentItem;
                    // The DocumentItemControl must stay the first control of its tab page, because
                    // ActiveDocument and ixsafenNavigator_SelectedPageChanged read it back through
                    // Controls[0].
                    DevExpress.XtraTab.XtraTabPage tabPage = new DevExpress.XtraTab.XtraTabPage();
                    var docControl = new QuadeDor.Designer.DocumentItemControl();
                    // The back reference lets the document control reach this viewer, for example
                    // through ForwardMouseWheel.
                    docControl.PreviewControl = this;
                    tabPage.Controls.Add(docControl);
                    docControl.Dock = DockStyle.Fill;
                    docControl.Document = docItem;
                    ixsafenNavigator.TabPages.Add(tabPage);
                    // The tab caption is also the text shown in the header drop-down list built in
                    // ixsafenNavigator_CustomHeaderButtonClick.
                    tabPage.Text = docItem.Name;
                }
            }
            finally
            {
                ixsafenNavigator.EndUpdate();
            }
        }
        /// <summary>
        /// Hides Control.ActiveControl; it returns the document control of the active tab rather
        /// than the focused child.
        /// </summary>
        public DocumentItemControl ActiveControl
        {
            get
            {
                return activeControl;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentItem ActiveDocument
        {
            get { return activeDocument; }
            // Switches the viewer to a document. It moves the selection handler, tree page, page
            // counter, scroll and zoom slider onto the selected tab's control.
            set
            {
                // Unsubscribe from the previous control first so that selection changes on a page
                // that is no longer shown do not update the tree and grid.
                if (activeControl != null)
                    activeControl.SelectionChanged -= activeControl_SelectionChanged;
                activeDocument = value;
                structureTree.Page = activeDocument;
                if (activeDocument == null)
                    activeControl = null;
                else
                    activeControl = (ixsafenNavigator.SelectedTabPage).Controls[0] as DocumentItemControl;
                if (activeControl != null)
                {
                    // The counter starts at page 1 of Items.Count; activeControl_SelectionChanged
                    // later moves it to the selected page.
                    SetPageNumbers(activeDocument.Items.Count, 1);
                    activeControl.SelectionChanged += activeControl_SelectionChanged;
                    activeControl.SetScroll();
                    // Setting the slider raises zoomItem_EditValueChanged, which snaps the zoom to
                    // the slider step. For example, zoom 1.25 gives step 10, and ZoomLevel(10) is
                    // 1.2, so the converter zoom becomes 1.2.
                    zoomItem.EditValue = GetZoomValue(activeDocument.Converter.Zoom);
                }
                Refresh();
            }
        }

        /// <summary>
        /// Every refresh also recomputes the command states, so toolbar buttons follow changes of
        /// document or selection.
        /// </summary>
        public override void Refresh()
        {
            ch.UpdateStatus();
            base.Refresh();
        }

        private void SetPageNumbers(int total, int current)
        {
            
            // Shows the current page and the total in the status bar, for example page 3 of 12.
            barStaticItem2.Caption = string.Format("Страница {0} из {1}", current, total);
        }

        /// <summary>
        /// Mirrors the first selected item of the document control into the page counter, structure
        /// tree and property grid. The selection is passed to the tree and grid even when it is
        /// empty.
        /// </summary>
        void activeControl_SelectionChanged(object sender, EventArgs e)
        {
            if (activeControl != null)
            {
                BaseItem item = null;
                if (activeControl.Selected.Count > 0)
                    item = activeControl.Selected[0];
                PageItem page = null;
                if (item != null)
                {
                    // An element gives its owning page and a page gives itself. Any other item
                    // leaves page null, and the counter is left unchanged.
                    if (item is PageElementItem)
                        page = (item as PageElementItem).Page;
                    if (item is PageItem)
                        page = item as PageItem;
                }
                if (page != null)
                {
                    // Index is zero-based, so the page at index 0 is shown as page 1.
                    SetPageNumbers(activeDocument.Items.Count, page.Index + 1);
                }
                structureTree.Selected = activeControl.Selected;
                structureTree.ScrollToNode(structureTree.SelectedNode);
                propertyGrid.SelectedObjects = activeControl.Selected.ToArray();
            }
        }
        /// <summary>
        /// Selection made in the tree goes to the property grid and is pushed back to the document
        /// control through the Selected setter.
        /// </summary>
        private void structureTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            propertyGrid.SelectedObjects = structureTree.Selected.ToArray();
            Selected = structureTree.Selected;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseItemsList Selected
        {
            get
            {
                return ActiveDocumentControl.Selected;
            }
            set
            {
                ActiveDocumentControl.SetSelected(value, true);
            }
        }

        public bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        /// <summary>
        /// Runs a command by name. It returns true when the name was handled and false otherwise,
        /// so other commands can be left to other handlers.
        /// </summary>
        public bool Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "Find":
                    {
                        // The find form is modeless and works on the find and replace manager of
                        // the current tab's control.
                        var form = new global::Reports.Plugin.QuadeDor.Viewer.FindForm();
                        form.FindReplaceManager = ActiveDocumentControl.FindReplaceManager;
                        form.Show();
                        return true;
                    }
                case "Save":
                    {
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // The whole report is saved wrapped in a RootItem, and Open expects
                            // the same wrapper when it reads a file back.
                            RootItem item = new RootItem(Document);
                            SerializeHelper.Save(saveFileDialog.FileName, typeof(RootItem), item);
                        }
                        return true;
                    }
                case "Open":
                    {
                        if (openFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            var root = SerializeHelper.Load(openFileDialog.FileName, typeof(RootItem)) as RootItem;
                            // Going through the Document setter rebuilds every tab page for the
                            // loaded report.
                            Document = root.Item as DocumentItem;
                        }
                        return true;
                    }
                case "Preview":
                    {
                        CoolPrintPreview.CoolPrintPreviewDialog dialog = new CoolPrintPreview.CoolPrintPreviewDialog();
                        dialog.Document = new DPrintDocument(Document);
                        dialog.ShowDialog();
                        // The print document and the dialog are disposed right after the modal
                        // preview closes.
                        dialog.Document.Dispose();
                        dialog.Dispose();
                        return true;
                    }
                case "Copy":
                    {
                        // Only the first selected item is considered, and only a SimpleTextItem
                        // with non-empty text reaches the clipboard.
                        BaseItem item = null;
                        if (activeControl.Selected.Count > 0)
                            item = activeControl.Selected[0];
                        if (item is SimpleTextItem)
                        {
                            var text = (item as SimpleTextItem).Text;
                            if (!string.IsNullOrEmpty(text))
                                Clipboard.SetText(text);
                        }

                        return true;
                    }
                case "Print":
                    {
                        DPrintDocument doc = new DPrintDocument(Document);
                        // A complect report gets the multi-document print dialog; any other report
                        // gets the single-document dialog. In both cases printing starts only on
                        // OK.
                        if (Document.IsComplect)
                        {
                            PrintComplectDialog form = new PrintComplectDialog(doc, Document);
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                doc.Print();
                            }
                            form.Dispose();
                        }
                        else
                        {
                            PrintDocumentDialog form = new PrintDocumentDialog(doc);
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                doc.Print();
                            }
                            form.Dispose();
                        }
                        doc.Dispose();
                        return true;
                    }
                case "Report_ShowRealNumber":
                    {
                        // Status sets Checked from IsShowRealNumber, so negating it flips the
                        // current setting. The data is then refreshed so values are shown in the
                        // new form.
                        ActiveDocumentControl.IsShowRealNumber = !sender.Checked;
                        ActiveDocumentControl.Document.RefreshData();
                        ActiveDocumentControl.Refresh();
                        return true;
                    }

            }
            return false;
        }

        /// <summary>
        /// Sets Enabled, Visible and for some commands Checked by command name. It returns true
        /// only for names it knows.
        /// </summary>
        public bool Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "NextDoc":
                    {
                        // Null when no tab has been selected yet, so the button stays disabled
                        // until a page exists.
                        sender.Enabled = ActiveDocumentControl != null && ActiveDocumentControl.CanGoNext();
                        // The designer-made bNext button has no command of its own, so its enabled
                        // state is copied from here.
                        bNext.Enabled = sender.Enabled;
                        sender.Visible = true;
                        return true;
                    }
                case "PrevDoc":
                    {
                        sender.Enabled = ActiveDocumentControl != null && ActiveDocumentControl.CanGoPrev();
                        bPrev.Enabled = sender.Enabled;
                        sender.Visible = true;
                        return true;
                    }
                case "Find":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;
                        return true;
                    }
                case "Print":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;
                        return true;
                    }
                case "Preview":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;
                        return true;
                    }
                case "Copy":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;

                        return true;
                    }
                // Undo and Redo are hidden because the viewer does not edit the report.
                case "Undo":
                    {
                        sender.Enabled = false;
                        sender.Visible = false;

                        return true;
                    }
                case "Redo":
                    {
                        sender.Enabled = false;
                        sender.Visible = false;

                        return true;
                    }
                case "SaveAs":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;

                        return true;
                    }
                case "Save":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;

                        return true;
                    }
                case "Report_ShowRealNumber":
                    {
                        sender.Enabled = true;
                        sender.Visible = true;
                        sender.Checked = ActiveDocumentControl != null && ActiveDocumentControl.IsShowRealNumber;
                        return true;
                    }
                
            }
            return false;
        }

        /// <summary>
        /// Lets a child control pass its wheel events here so that Ctrl+wheel zooms wherever the
        /// pointer is.
        /// </summary>
        internal void ForwardMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Only plain Ctrl counts, since ModifierKeys must equal Keys.Control; Ctrl+Shift with
            // the wheel does not zoom.
            if (ModifierKeys == Keys.Control)
            {
                var val = (int)zoomItem.EditValue;
                if (e.Delta > 0)
                {
                    val++;
                    // The strict comparison stops one step short of Maximum. With Maximum at 20,
                    // step 19 becomes 20, and since 20 < 20 is false the slider stays at 19.
                    if (val < (zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar).Maximum)
                        zoomItem.EditValue = val;
                }
                else
                {
                    val--;
                    // Likewise the wheel never moves the slider down to Minimum itself.
                    if (val > (zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar).Minimum)
                        zoomItem.EditValue = val;
                }
            }
            // The event is always passed on so normal wheel scrolling still happens.
            base.OnMouseWheel(e);
        }

        string ICaptionControl.GetCaption()
        {
            // The caption is the report name, not the name of the active tab.
            return Document.Name;
        }

        public QuadeDor.Designer.DocumentItemControl ActiveDocumentControl
        {
            get
            {
                return activeDocumentControl;
                
            }
        }

        /// <summary>
        /// Exports only the active tab's document. The suggested file name is that document's name
        /// made safe by GetSaveName.
        /// </summary>
        private void ExcelButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFileDialog excelSaveFileDialog = new SaveFileDialog();
            excelSaveFileDialog.Filter = "Excel файлы|*.xlsx";
            excelSaveFileDialog.FileName = GetSaveName(ActiveDocument.Name);
            if (excelSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var expSettings = new ExportSettings();
                expSettings.FileName = excelSaveFileDialog.FileName;
                ActiveDocument.Export(expSettings, ExportFormat.Xls);
            }
        }

        /// <summary>
        /// Replaces each character that is invalid in a path or a file name with an underscore. For
        /// example, "Report 1/2" becomes "Report 1_2".
        /// </summary>
        public static string GetSaveName(string n)
        {
            foreach (var c in System.IO.Path.GetInvalidPathChars())
            {
                n = n.Replace(c, '_');
            }
            foreach (var c in System.IO.Path.GetInvalidFileNameChars())
            {
                n = n.Replace(c, '_');
            }
            return n;
        }

        /// <summary>
        /// A plain report exports only the active document's pages. A complect report lets
        /// SaveComplectDialog fill the settings and then exports the whole Document.
        /// </summary>
        private void PdfButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!Document.IsComplect)
            {
                SaveFileDialog pdfSaveFileDialog = new SaveFileDialog();
                pdfSaveFileDialog.Filter = "Pdf файлы|*.pdf";
                pdfSaveFileDialog.FileName = GetSaveName(ActiveDocument.Name);
                if (pdfSaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var expSettings = new ExportSettings();

                    expSettings.FileName = pdfSaveFileDialog.FileName;
                    // Makes sure the exported file ends with ".pdf", for example "report" becomes
                    // "report.pdf".
                    if (!expSettings.FileName.EndsWith(".pdf"))
                        expSettings.FileName += ".pdf";

                    expSettings.SelectedPages = ActiveDocument.GetPages();
                    ActiveDocument.Export(expSettings, ExportFormat.Pdf);
                }
            }
            else
            {
                ExportSettings expSettings = new ExportSettings();
                SaveComplectDialog form = new SaveComplectDialog(Document, ActiveDocument, expSettings);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Document.Export(expSettings, ExportFormat.Pdf);
                }
                form.Dispose();
            }
        }

        /// <summary>
        /// Exports the active tab's document as a metafile under the chosen name.
        /// </summary>
        private void WMFButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFileDialog wmfSaveFileDialog = new SaveFileDialog();
            wmfSaveFileDialog.FileName = GetSaveName(ActiveDocument.Name);
            wmfSaveFileDialog.Filter = "WMF файлы|*.wmf";
            if (wmfSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var expSettings = new ExportSettings();
                expSettings.FileName = wmfSaveFileDialog.FileName;
                ActiveDocument.Export(expSettings, ExportFormat.Wmf);
            }
        }

        /// <summary>
        /// Turns a zoom factor into a slider step from 0 to 20. Thresholds are tested from the
        /// largest down, so the step is the largest one whose factor is not above the zoom. For
        /// example, 0.95 gives 7 and 5.0 gives 20.
        /// </summary>
        private int GetZoomValue(float documentZoom)
        {
            if (documentZoom >= 4.0f)
                return 20;
            if (documentZoom >= 3.5f)
                return 19;
            if (documentZoom >= 3.0f)
                return 18;
            if (documentZoom >= 2.6f)
                return 17;
            if (documentZoom >= 2.3f)
                return 16;
            if (documentZoom >= 2.0f)
                return 15;
            if (documentZoom >= 1.8f)
                return 14;
            if (documentZoom >= 1.6f)
                return 13;
            if (documentZoom >= 1.4f)
                return 12;
            if (documentZoom >= 1.3f)
                return 11;
            if (documentZoom >= 1.2f)
                return 10;
            if (documentZoom >= 1.1f)
                return 9;
            if (documentZoom >= 1.0f)
                return 8;
            if (documentZoom >= 0.8f)
                return 7;
            if (documentZoom >= 0.7f)
                return 6;
            if (documentZoom >= 0.6f)
                return 5;
            if (documentZoom >= 0.5f)
                return 4;
            if (documentZoom >= 0.4f)
                return 3;
            if (documentZoom >= 0.3f)
                return 2;
            if (documentZoom >= 0.2f)
                return 1;
            if (documentZoom >= 0.1f)
                return 0;
            // Zooms below 0.1, and NaN since every comparison with it fails, fall back to step 10,
            // which ZoomLevel turns into 1.2.
            return 10;
        }

        /// <summary>
        /// Inverse of GetZoomValue: each step from 0 to 20 gives its factor, and that factor maps
        /// back to the same step. The steps are uneven, with 0.1 apart up to 0.8, then 1.0, and
        /// wider gaps above 1.4. Any value outside 0 to 20 gives 1.0.
        /// </summary>
        private float ZoomLevel(int value)
        {
            switch (value)
            {
                case 0:
                    return 0.1f;
                case 1:
                    return 0.2f;
                case 2:
                    return 0.3f;
                case 3:
                    return 0.4f;
                case 4:
                    return 0.5f;
                case 5:
                    return 0.6f;
                case 6:
                    return 0.7f;
                case 7:
                    return 0.8f;
                case 8:
                    return 1.0f;
                case 9:
                    return 1.1f;
                case 10:
                    return 1.2f;
                case 11:
                    return 1.3f;
                case 12:
                    return 1.4f;
                case 13:
                    return 1.6f;
                case 14:
                    return 1.8f;
                case 15:
                    return 2.0f;
                case 16:
                    return 2.3f;
                case 17:
                    return 2.6f;
                case 18:
                    return 3.0f;
                case 19:
                    return 3.5f;
                case 20:
                    return 4.0f;
            }

            return 1;
        }
        /// <summary>
        /// Applies the new step while the slider is still being dragged, then relays out, rescrolls
        /// and redraws the active page.
        /// </summary>
        private void DesignerForm_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            ActiveDocument.Converter.Zoom = ZoomLevel((int)e.NewValue);
            if (activeControl != null)
            {
                activeControl.UpdateLayout(false);
                activeControl.SetScroll();
                activeControl.Refresh();
            }
        }

        /// <summary>
        /// Nothing changes when no tab is selected.
        /// </summary>
        private void ixsafenNavigator_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            if (ixsafenNavigator.SelectedTabPage != null)
            {
                // The control is stored before ActiveDocument is set, so the Refresh at the end of
                // that setter already works with the new control.
                activeDocumentControl = ixsafenNavigator.SelectedTabPage.Controls[0] as DocumentItemControl;
                ActiveDocument = (ixsafenNavigator.SelectedTabPage.Controls[0] as DocumentItemControl).Document;
            }
        }
        /// <summary>
        /// Created and wired in InitializeComponent. Status keeps their enabled state in step with
        /// the PrevDoc and NextDoc commands.
        /// </summary>
        DevExpress.XtraBars.BarButtonItem bPrev;
        DevExpress.XtraBars.BarButtonItem bNext;
        private void bPrev_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

            if (ActiveDocumentControl.CanGoPrev())
            {
                ActiveDocumentControl.PrevDocument();
            }
            // Recomputes the states right away so both arrows reflect the new position.
            ch.UpdateStatus();
        }

        private void bNext_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

            if (ActiveDocumentControl.CanGoNext())
            {
                ActiveDocumentControl.NextDocument();
            }
            ch.UpdateStatus();
        }

        /// <summary>
        /// Lists each tab by its caption in a pop-up menu at the mouse position, so a tab can be
        /// picked when the headers do not all fit. Each menu item keeps its page in Tag.
        /// </summary>
        private void ixsafenNavigator_CustomHeaderButtonClick(object sender, DevExpress.XtraTab.ViewInfo.CustomHeaderButtonEventArgs e)
        {
            DevExpress.Utils.Menu.DXPopupMenu ppmenu = new DevExpress.Utils.Menu.DXPopupMenu();

            foreach (DevExpress.XtraTab.XtraTabPage tp in ixsafenNavigator.TabPages)
            {
                ppmenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(tp.Text, bmenu_ItemClick) { Tag = tp });
            }
            Control menu_show_ctrl = sender as Control;
            DevExpress.Utils.Menu.StandardExMenuManager.Default.ShowPopupMenu(ppmenu, menu_show_ctrl, menu_show_ctrl.PointToClient(Control.MousePosition));

        }
        private void bmenu_ItemClick(object sender, EventArgs e)
        {
            // Selecting the page raises ixsafenNavigator_SelectedPageChanged, which switches the
            // active document.
            ixsafenNavigator.SelectedTabPage = (sender as DevExpress.Utils.Menu.DXMenuItem).Tag as DevExpress.XtraTab.XtraTabPage;
        }

        private void zoomItem_EditValueChanged(object sender, EventArgs e)
        {
            var zoom = ZoomLevel((int)zoomItem.EditValue);
            // Skips relayout when the step already matches the zoom. This is the case when the
            // slider was set from the document, or after EditValueChanging has already applied the
            // same step.
            if (zoom != ActiveDocument.Converter.Zoom)
            {
                ActiveDocument.Converter.Zoom = zoom;
                if (activeControl != null)
                {
                    activeControl.UpdateLayout(false);
                    activeControl.SetScroll();
                    activeControl.Refresh();
                }
            }
        }

        /// <summary>
        /// Icon loaded in the constructor; it stays null in design mode.
        /// </summary>
        Image image = null;
        public Image Image
        {
            get { return image; }
        }

    }
}
