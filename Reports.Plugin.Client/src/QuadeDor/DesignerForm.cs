using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using QuadeDor.Items;
using QuadeDor.Controls;
using QuadeDor.Items.Converters;
using QuadeDor.TypeEditors;
using System.Drawing.Printing;
using ReportsPlugin.PrintDialog;
using System.Drawing.Design;
using System.ComponentModel;
using System.CodeDom.Compiler;
using QuadeDor.Designer;
using Calculation.Controls;
using Calculation.Interfaces;
using QuadeDor.UI;
using Calculation.Service;
using Service;
using System.Linq;
using QuadeDor.Import;
using Reports.Plugin.ReportEditor;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraEditors;
#if DEBUG
using Alneza;
#endif
namespace QuadeDor
{
    public partial class DesignerForm : UserControl, ICommandManager
    {
        CommandHelper ch;

        QuadeDor.Items.BaseItemsList undoItemsBefore = new Items.BaseItemsList();

        Reports.Plugin.QuadeDor.UndoRedo.UndoRedoManager undoRedoMng;
        /// <summary>
        /// Менеджер отката
        /// </summary>
        public Reports.Plugin.QuadeDor.UndoRedo.UndoRedoManager UndoRedoMng
        {
            get { return undoRedoMng; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DesignerForm()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            if (!DesignMode)
            {
                ch = new CommandHelper(this, null, popupMenu, barManager1);
                undoRedoMng = new Reports.Plugin.QuadeDor.UndoRedo.UndoRedoManager(this);

                InitItems();

                string basePath = @"Reports.Plugin.Resources.";

                ch.AddCommand("Open", "Открыть",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"Open.png"), true, false, null, false, null,
                    true, toolBarMain, this);

                ch.AddCommand("SaveAs", "Сохранить",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"disk_blue.png"), false, null, false, null, true,
                    toolBarMain, this);

                ch.AddCommand("ViewDoc", "Показать документ",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, false, null, true, toolBarMain, this);

                ch.AddCommand("AddRow", "Добавить строку",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("AddColumn", "Добавить колонку",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Table_ContinueTable", "Продолжить таблицу",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Table_SelectColumns", "Выбрать колонки из другой таблицы",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Table_SelectAllColumns", "Выбрать все колонки из другой таблицы",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("NewPage", "Добавить страницу",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("RemovePage", "Удалить страницу",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("PageNumber", "Вставить номер страницы",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Up", "Вверх",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Down", "Вниз",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Move", "Изменить расположение/размер",
                        global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);

                ch.AddCommand("Scale", "Масштабировать",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath), false, null, true, null, false, null, this);           

                // ToolBar инструментов

                Image img = global::Service.ImageHelper.LoadImage(GetType(), basePath + @"font.png");
                ch.AddCommand("Font", "Шрифт",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"font.png"), false, null, false, null, true,
                    toolbarFormat, this);

                ch.AddCommand("Fill", "Заливка",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"Fill.png"), false, null, false, null, true,
                    toolbarFormat, this);

                ch.AddCommand("Border", "Граница",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"Borders and Shading.png"), false, null, false, null, true,
                    toolbarFormat, this);
                
                ch.AddCommand("ForeColor", "Цвет текста",
                    null, false, null, false, null, false,
                    toolbarFormat, this);

                ch.AddCommand("SelectAllTextItems", "Выбрать текстовые элементы",
                    global::Service.ImageHelper.LoadImage(GetType(), basePath + @"selection.png"), false, null, false, null, true,
                    toolbarFormat, this);

                QuadeDor.ToolStrip.ToolStripAlignSelector itemAlignSelector = new ToolStrip.ToolStripAlignSelector();

                DevExpress.XtraBars.PopupControlContainer dropDown = new DevExpress.XtraBars.PopupControlContainer();
                QuadeDor.ToolStrip.AlignControl alignControl = new ToolStrip.AlignControl();
                alignControl.Selected += new ToolStrip.TableSizeSelectedEventHandler(Selector_Selected);
                dropDown.Controls.Add(alignControl);
                dropDown.Size = alignControl.Size;

                this.itemAlignText.DropDownControl = dropDown;


                dropDown = new DevExpress.XtraBars.PopupControlContainer();
                QuadeDor.Controls.ColorSelector cdd = new Controls.ColorSelector();
                cdd.ColorSelected += new EventHandler(cdd_ColorSelected);
                dropDown.Controls.Add(cdd);
                dropDown.Size = cdd.Size;

                this.itemColor.DropDownControl = dropDown;

                (zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar).EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(DesignerForm_EditValueChanging);
            }
        }

        private void fs_SizeSelected(object sender, EventArgs e)
        {
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    (item as BaseTextItem).Font = new Font((item as BaseTextItem).Font.FontFamily,
                        (sender as ToolStripFontSizeComboBox).FontSize, (item as BaseTextItem).Font.Style);
                }
            }

            Refresh();
        }

        private void f_FontSelected(object sender, EventArgs e)
        {
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    (item as BaseTextItem).Font = new Font(
                        (sender as ToolStripFontComboBox).FontName,
                        (item as BaseTextItem).Font.Size, (item as BaseTextItem).Font.Style);
                }
            }

            Refresh();
        }

        private void cdd_ColorSelected(object sender, EventArgs e)
        {
        }

        private void Selector_Selected(object sender, ToolStrip.TableSizeEventArgs e)
        {
            HorzAlign horzAlign = HorzAlign.Center;
            VertAlign vertAlign = VertAlign.Center;

            switch (e.Name)
            {
                case "NW":
                    horzAlign = HorzAlign.Left;
                    vertAlign = VertAlign.Top;
                    break;
                case "NE":
                    horzAlign = HorzAlign.Right;
                    vertAlign = VertAlign.Top;
                    break;
                case "N":
                    vertAlign = VertAlign.Top;
                    break;
                case "E":
                    horzAlign = HorzAlign.Right;
                    break;
                case "W":
                    horzAlign = HorzAlign.Left;
                    break;
                case "SW":
                    horzAlign = HorzAlign.Left;
                    vertAlign = VertAlign.Bottom;
                    break;
                case "S":
                    vertAlign = VertAlign.Bottom;
                    break;
                case "SE":
                    horzAlign = HorzAlign.Right;
                    vertAlign = VertAlign.Bottom;
                    break;
            }

            undoRedoMng.Do(ActivePage, "Выравнивание текста", false);
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    (item as BaseTextItem).HorzAlign = horzAlign;
                    (item as BaseTextItem).VertAlign = vertAlign;
                }
            }
            Refresh();

            itemAlignText.DropDownControl.HidePopup(); 
        }

        #region Вставка элементов

        private void InitItems()
        {
            BaseTextItem textItem = new SimpleTextItem();
            textItem.InitNew(true);
            DevExpress.XtraBars.BarButtonItem ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = textItem.Image;
            ctxItem.Caption = textItem.Name;
            ctxItem.Tag = textItem.GetType();
            barItems.ItemLinks.Add(ctxItem);

            RichTextItem richtextItem = new RichTextItem();
            richtextItem.InitNew(true);
            ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = richtextItem.Image;
            ctxItem.Caption = richtextItem.Name;
            ctxItem.Tag = richtextItem.GetType();
            barItems.ItemLinks.Add(ctxItem);

            QuadeDor.Items.ImageItem imageItem = new ImageItem();
            imageItem.InitNew(true);
            ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = imageItem.Image;
            ctxItem.Caption = imageItem.Name;
            ctxItem.Tag = imageItem.GetType();
            barItems.ItemLinks.Add(ctxItem);

            QuadeDor.Items.BarCodeItem barcItem = new QuadeDor.Items.BarCodeItem();
            barcItem.InitNew(true);
            ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = barcItem.Image;
            ctxItem.Caption = barcItem.Name;
            ctxItem.Tag = barcItem.GetType();
            barItems.ItemLinks.Add(ctxItem);

            TableItem tableItem = new TableItem();
            tableItem.InitNew(true);
            ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = tableItem.Image;
            ctxItem.Caption = tableItem.Name;
            ctxItem.Tag = tableItem.GetType();
            barItems.ItemLinks.Add(ctxItem);

            DataChartItem chartItem = new DataChartItem();
            // the menu takes only its name and image; Mono's charting library throws NotImplementedException on a series
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                chartItem.InitNew(true);
            ctxItem = new DevExpress.XtraBars.BarButtonItem();
            ctxItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(item_ItemClick);
            ctxItem.Glyph = chartItem.Image;
            ctxItem.Caption = chartItem.Name;
            ctxItem.Tag = chartItem.GetType();
            barItems.ItemLinks.Add(ctxItem);
        }

        private void item_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // найдем тип вставляемого элемента по Tag'у в меню
            undoRedoMng.Do(ActivePage, "Создание элемента", false);
            DevExpress.XtraBars.BarButtonItem ctxItem = e.Item as DevExpress.XtraBars.BarButtonItem;
            QuadeDor.Items.BaseItem item = Activator.CreateInstance(ctxItem.Tag as Type) as QuadeDor.Items.BaseItem;
            item.InitNew(true);
            InsertNewItem(item, false);
        }

        private void InsertNewItem(QuadeDor.Items.BaseItem item, bool exist)
        {
            if (exist)
            {
                if (item is TableCellItem)
                {
                    SimpleTextItem text = new SimpleTextItem();
                    text.CopyFrom(item, true);
                    item = text;
                }
            }

            if (!exist)
                ActiveSheetItemControl.CreationItem = item;

            if (exist)
            {
                RectangleUI rectUi = item.ItemUI as RectangleUI;
                if (rectUi != null)
                {
                    rectUi.CreateExisted = true;
                    rectUi.NewBounds = ((item as RectangleItem).Bounds);
                }
            }

            BaseItem activeItem = ActivePage;
            if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
            {
                activeItem = ActiveSheetItemControl.Selected[0];
            }

            if (!exist && activeItem is TableCellItem)
            {
                item.Dock = DockStyle.Fill;
            }

            activeItem.AddItem(item);
            UpdateTree();

            if (!exist)
            {
                if (activeItem is TableCellItem)
                {
                    ActiveSheetItemControl.CreationItem = null;
                }
            }
            Refresh();
        }

        #endregion

        /// <summary>
        /// Обновление всего
        /// </summary>
        /// <param name="needRefreshPage">Обновлять страницу</param>
        public void UpdateAll(bool needRefreshPage = false)
        {
            if (needRefreshPage)
            {
                UpdatePages();
            }
            if (!undoRedoMng.IsActive)
            {
                UpdateTree();
                activeControl_SelectionChanged(null, null);
            }
            if (needRefreshPage)
            {
                Refresh();
            }
        }

        public void UpdateTree()
        {
            structureTree.UpdateStructure();
        }

        DocumentItem document = null;

        /// <summary>
        /// Документ с отчетом
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DocumentItem Document
        {
            get { return document; }
            set { SetDocument(value); }
        }

        private void SetDocument(DocumentItem value)
        {
            if (document != null)
            {
                document.ItemAdded -= new BaseItemEventHandler(document_ItemAdded);
            }

            document = value;

            if (ixsafenNavigator != null)
            {
                var oldPages = ixsafenNavigator.TabPages.Cast<DevExpress.XtraTab.XtraTabPage>().ToArray();
                ixsafenNavigator.TabPages.Clear();
                foreach (var oldPage in oldPages)
                    oldPage.Dispose();
                if (document != null)
                {
                    document.ItemAdded += new BaseItemEventHandler(document_ItemAdded);
                }

                ixsafenNavigator.TabPages.Clear();
                UpdatePages();
            }

            undoRedoMng.Clear();
        }

        private void document_ItemAdded(object sender, BaseItemEventArgs e)
        {
            UpdateAll();
        }

        private void AddPage()
        {
            undoRedoMng.Do(Document, "Добавление страницы", false);
            QuadeDor.Items.PageItem page = new Items.PageItem();
            page.InitNew(true);
            Document.AddItem(page);
            UpdatePages();
        }

        private void RemovePage()
        {
            undoRedoMng.Do(Document, "Удаление страницы", false);
            ActivePage.Remove();
            var removedPage = ixsafenNavigator.SelectedTabPage;
            ixsafenNavigator.TabPages.Remove(removedPage);
            removedPage.Dispose();
            UpdatePages();
        }

        /// <summary>
        /// Перерисовка страниц
        /// </summary>
        public void UpdatePages()
        {
            if (Document != null)
            {
                for (int i = 0; i < Document.Items.Count; i++)
                {
                    PageItem page = Document.Items[i] as PageItem;
                    bool IsNew = false;
                    DesignerPage designerPage = null;
                    if (ixsafenNavigator.TabPages.Count <= i ||
                        (ixsafenNavigator.TabPages.Count > i && (ixsafenNavigator.TabPages[i] as DesignerPage).Page != page))
                    {
                        IsNew = true;
                    }
                    else
                    {
                        designerPage = ixsafenNavigator.TabPages[i] as DesignerPage;
                    }

                    if (IsNew)
                    {
                        page.Converter = new Converter();
                        designerPage = new DesignerPage(page);
                        ixsafenNavigator.TabPages.Insert(i, designerPage as DevExpress.XtraTab.XtraTabPage);

                        if (ixsafenNavigator.SelectedTabPage == null) ixsafenNavigator.SelectedTabPage = designerPage;
                    }

                    designerPage.Text = page.ToString();
                }
            }
        }

        /// <summary>
        /// Текущая активная страница
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageItem ActivePage
        {
            get { return activePage; }
            set
            {
                if (activeControl != null) activeControl.SelectionChanged -= new System.EventHandler(activeControl_SelectionChanged);

                activePage = value;
                if (activePage != null)
                    structureTree.Page = activePage.Document;
                else
                    structureTree.Page = null;

                if (activePage == null) activeControl = null;
                else
                    activeControl = (((ixsafenNavigator.SelectedTabPage as DesignerPage).Controls[0] as Sheet).sheetItemControl as QuadeDor.Designer.SheetItemControl);

                if (activeControl != null)
                {
                    activeControl.SelectionChanged += new System.EventHandler(activeControl_SelectionChanged);
                    activeControl.SetScroll();
                    zoomItem.EditValue = 10;
                }

                UpdateAll();
            }
        }

        #region ICommandManager Members

        private void activeControl_SelectionChanged(object sender, EventArgs e)
        {
            if (activeControl != null)
            {
                undoItemsBefore.Clear();

                structureTree.Selected = activeControl.Selected;
                propertyGrid.SelectedObjects = activeControl.Selected.ToArray();
                ServiceManager.Instance.MainForm.UpdateStatus();
                ch.UpdateStatus(null);

                foreach (BaseItem item in ActiveSheetItemControl.Selected)
                {
                    PageItem page = item as PageItem;
                    DocumentItem doc = item as DocumentItem;
                    if (page == null && doc == null)
                    {
                        PageElementItem pageElement = item as PageElementItem;
                        if (pageElement != null)
                            page = pageElement.Page;
                    }

                    if (page != null && undoItemsBefore.Find(x => x.Id == page.Id) == null)
                        undoItemsBefore.Add(page.Clone());
                    else if (doc != null)
                    {
                        undoItemsBefore.Clear();
                        undoItemsBefore.Add(doc.Clone());
                        break;
                    }
                }
            }
        }

        PageItem activePage = null;

        SheetItemControl activeControl;

        /// <summary>
        /// Текущий активный контрол
        /// </summary>
        public SheetItemControl ActiveSheetItemControl
        {
            get { return activeControl; }
        }

        private void zoomControl1_ZoomChanged(object sender, EventArgs e)
        {
        }

        private void structureTree_AfterSelect(object sender, Calculation.BaseControls.IxsafenTreeViewEventArgs e)
        {
            ActiveSheetItemControl.Selected = structureTree.Selected;

            ServiceManager.Instance.MainForm.UpdateStatus();
            ch.UpdateStatus(null);
        }
        #endregion

        private void ixsafenNavigator_SelectedPageChanged(object sender, EventArgs e)
        {

        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            this.ActiveControl.Refresh();
            ActiveSheetItemControl.Refresh();

            structureTree.UpdateNodes();

            undoRedoMng.Do(undoItemsBefore,string.Format("Изменение значения свойства '{0}'",e.ChangedItem.Label), false);
        }

        private void UpateCommands()
        {
        }

        #region ICommandManager Members

        public bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        public bool Execute(ICommand sender)
        {
            bool ret;
            switch (sender.CommandName)
            {
                case "SaveAs":
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        RootItem root = new RootItem(Document);
                        SerializeHelper.Save(saveFileDialog.FileName, typeof(RootItem), root);
                    }
                    return true;
                case "Open":
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = openFileDialog.FileName;

                        if (fileName.ToLowerInvariant().EndsWith("xls") || fileName.ToLowerInvariant().EndsWith("xlsx"))
                        {
                            Import.ImportFromXLS ifXLS = new Import.ImportFromXLS(this, fileName);
                            ifXLS.Show();
                        }
                        else
                        {
                            RootItem item = SerializeHelper.Load(openFileDialog.FileName, typeof(RootItem)) as RootItem;

                            Document = item.Item as DocumentItem;
                        }
                    }
                    return true;
                case "Delete":
                    if (ActiveSheetItemControl.Selected[0].EditorActive)
                        return false;

                    if (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                        || this.ActiveControl is StructureTree)
                    {
                        undoRedoMng.Do(ActiveSheetItemControl.Selected, "Удаление", true);
                        bool IsChanged = false;
                        foreach (BaseItem item in ActiveSheetItemControl.Selected)
                        {
                            if (item is PageItem)
                            {
                                IsChanged = true;
                            }
                            item.Remove();
                        }

                        if (IsChanged)
                        {
                            ixsafenNavigator.BeginInit();
                            ixsafenNavigator.TabPages.Clear();
                            ixsafenNavigator.SelectedTabPage = null;
                            ixsafenNavigator.EndInit();
                            UpdatePages();
                        }

                        ActiveSheetItemControl.Selected = new BaseItemsList();
                        UpdateAll();

                        return true;
                    }
                    else
                        return false;

                case "Move":
                    Context_Move();
                    return true;
                case "Scale":
                    Context_Scale();
                    return true;
                case "Copy":
                    {
                        if (ActiveSheetItemControl.Selected[0].EditorActive)
                            return false;

                        if (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                            || this.ActiveControl is StructureTree)
                        {
                            RootItem root = new RootItem(ActiveSheetItemControl.Selected);

                            IxsafenStream stream = new IxsafenStream();
                            SerializeHelper.Save(stream, root);

                            byte[] buffer = stream.GetBuffer();

                            Clipboard.SetData("RootItem", buffer);
                        }
                    }
                    return true;
                case "Paste":
                    {
                        if (ActiveSheetItemControl.Selected.Count > 0 && ActiveSheetItemControl.Selected[0].EditorActive)
                            return false;

                        if (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                            || this.ActiveControl is StructureTree)
                        {
                            object data = Clipboard.GetData("RootItem");

                            if (data != null)
                            {
                                byte[] buffer = (byte[])data;
                                IxsafenStream stream = new IxsafenStream(buffer);

                                RootItem item = SerializeHelper.Load(stream, typeof(RootItem)) as RootItem;
                                BaseItemsList items = item.Items;
                                undoRedoMng.Do(ActiveSheetItemControl.Selected, "Вставка", true);
                                bool IsPage = false;
                                foreach (BaseItem baseItem in items)
                                {
                                    if (baseItem is PageItem)
                                        IsPage = true;
                                    InsertNewItem(baseItem, true);
                                }
                                if (IsPage)
                                    UpdatePages();
                            }
                        }
                    }
                    return true;
                case "Undo":
                    ret = undoRedoMng.Undo();
                    PageItem oldPage = Document.FindById(ActiveSheetItemControl.Page.Id) as PageItem;
                    if (oldPage != null)
                    {
                        ActiveSheetItemControl.Page = oldPage;
                        ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { oldPage });
                    }

                    if (ret)
                    {
                        ixsafenNavigator.BeginInit();
                        ixsafenNavigator.TabPages.Clear();
                        ixsafenNavigator.SelectedTabPage = null;
                        ixsafenNavigator.EndInit();
                    }
                    UpdateAll(true);
                    return true;
                case "Redo":
                    ret = undoRedoMng.Redo();
                    oldPage = Document.FindById(ActiveSheetItemControl.Page.Id) as PageItem;
                    if (oldPage != null)
                    {
                        ActiveSheetItemControl.Page = oldPage;
                        ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { oldPage });
                    }
                    if (ret)
                    {
                        ixsafenNavigator.BeginInit();
                        ixsafenNavigator.TabPages.Clear();
                        ixsafenNavigator.SelectedTabPage = null;
                        ixsafenNavigator.EndInit();
                    }
                    UpdateAll(true);
                    return true;
                case "Preview":
                    {
                        PrintPreviewDlg preview = new PrintPreviewDlg();
                        preview.Document = new DPrintDocument(ActivePage);
                        preview.ShowDialog();
                        preview.Document.Dispose();
                        preview.Dispose();
                    }
                    return true;
                case "Print":
                    {
                        DPrintDocument printDocument = new DPrintDocument(ActivePage);
                        PrintDocumentDialog printDialog = new PrintDocumentDialog(printDocument);
                        if (printDialog.ShowDialog() == DialogResult.OK)
                        {
                            printDocument.Print();
                        }
                        printDialog.Dispose();
                        printDocument.Dispose();
                    }
                    return true;
                case "PrintSetup":
                    return true;
                case "NewPage":
                    AddPage();
                    return true;
                case "RemovePage":
                    RemovePage();
                    return true;
                case "PageNumber":
                    if (ActivePage != null)
                    {
                        undoRedoMng.Do(ActivePage, "Вставка номера страницы", false);
                        ActivePage.AddPageNumber();
                    }
                    Refresh();
                    return true;
                case "ViewDoc":
                    ReportGenerator rg = new ReportGenerator(null);
                    DocumentItem doc = rg.Generate(Document);

                    PreviewForm form = new PreviewForm(doc);
                    form.Show();
                    return true;
                case "Up":
                    {
                        BaseItem curItem = ActiveSheetItemControl.Selected[0];
                        if (curItem.Index > 0)
                        {
                            undoRedoMng.Do(curItem, "", true);
                            int thisIndex = curItem.Index;
                            curItem.Parent.Items.Remove(curItem);
                            curItem.Parent.Items.Insert(thisIndex - 1, curItem);
                            UpdateAll();
                            Refresh();
                        }
                    }
                    return true;
                case "Down":
                    {
                        QuadeDor.Items.BaseItem curItem = ActiveSheetItemControl.Selected[0];
                        if (!curItem.IsLastItem)
                        {
                            undoRedoMng.Do(curItem, "", true);
                            int thisIndex = curItem.Index;
                            curItem.Parent.Items.Remove(curItem);
                            curItem.Parent.Items.Insert(thisIndex + 1, curItem);
                            UpdateAll();
                            Refresh();
                        }
                    }
                    return true;
                case "Fill":
                    if (ActiveSheetItemControl.Selected.Count > 0)
                    {
                        RectangleItem rItem = ActiveSheetItemControl.Selected[0] as RectangleItem;
                        if (rItem != null)
                        {
                            undoRedoMng.Do(ActiveSheetItemControl.Selected, "Заливка", false);
                            FillBase br = FillEditor.EditFill(rItem.Fill);
                            foreach (BaseItem item in ActiveSheetItemControl.Selected)
                            {
                                RectangleItem selItem = item as RectangleItem;

                                if (selItem != null)
                                {
                                    selItem.Fill = br.Clone() as FillBase;
                                }
                            }
                            Refresh();
                        }
                    }
                    return true;
                case "Border":
                    if (ActiveSheetItemControl.Selected.Count > 0)
                    {
                        RectangleItem rItem = ActiveSheetItemControl.Selected[0] as RectangleItem;
                        if (rItem != null)
                        {
                            undoRedoMng.Do(ActiveSheetItemControl.Selected, "Редактирование границы", false);
                            Border br = BorderEditor.EditBorder(rItem.Border);
                            foreach (BaseItem item in ActiveSheetItemControl.Selected)
                            {
                                RectangleItem selItem = item as RectangleItem;

                                if (selItem != null)
                                {
                                    selItem.Border = br.Clone() as Border;
                                }
                            }
                            Refresh();
                        }
                    }
                    return true;
                case "SelectAllTextItems":
                    BaseItemsList list = new BaseItemsList();
                    foreach (BaseItem item in ActivePage.AllChilds)
                    {
                        if (item is BaseTextItem)
                        {
                            list.Add(item);
                        }
                    }

                    ActiveSheetItemControl.Selected = list;

                    Refresh();
                    return true;
                case "Font":
                    Context_Font();
                    return true;
                case "AddRow":
                    if (ActiveSheetItemControl.Selected.Count > 0)
                    {
                        TableItem tempTable = ActiveSheetItemControl.Selected[0] as TableItem;
                        BaseItem baseRow = ActiveSheetItemControl.Selected[0];
                        TableRowItem sourceRow = null;
                        if (tempTable == null && baseRow is TableRowItem)
                        {
                            tempTable = (baseRow as TableRowItem).Parent as TableItem;
                            sourceRow = baseRow as TableRowItem;
                        }
                        if (tempTable == null && baseRow is TableCellItem)
                        {
                            tempTable = (baseRow as TableCellItem).TableItem;
                            sourceRow = tempTable.Items[(baseRow as TableCellItem).RowIndex] as TableRowItem;
                        }

                        if (tempTable != null)
                        {
                            undoRedoMng.Do(ActiveSheetItemControl.Selected[0], "Добавление строки", false);
                            TableRowItem newRow = tempTable.AddRow();

                            if (sourceRow != null)
                            {
                                newRow.Height = sourceRow.Height;
                                for (int i = 0; i < newRow.Items.Count; i++)
                                {
                                    TableCellItem sourceCell = sourceRow.Items[i] as TableCellItem;
                                    TableCellItem cell = newRow.Items[i] as TableCellItem;

                                    if (sourceCell != null && cell != null)
                                    {
                                        Font font = new Font(sourceCell.Font, sourceCell.Font.Style);
                                        cell.Font = font;
                                        Border br = sourceCell.Border;
                                        cell.Border = br.Clone() as Border;
                                        cell.SpanX = sourceCell.SpanX;
                                        cell.ForeColor = sourceCell.ForeColor;
                                        cell.HorzAlign = sourceCell.HorzAlign;
                                        cell.VertAlign = sourceCell.VertAlign;
                                        cell.IndentBottom = sourceCell.IndentBottom;
                                        cell.IndentLeft = sourceCell.IndentLeft;
                                        cell.IndentRight = sourceCell.IndentRight;
                                        cell.IndentTop = sourceCell.IndentTop;
                                        cell.LineHeigth = sourceCell.LineHeigth;
                                        cell.Trim = sourceCell.Trim;
                                        cell.Visible = sourceCell.Visible;
                                        cell.WordWrap = sourceCell.WordWrap;
                                    }
                                }
                            }

                            ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { newRow });

                            UpdateAll();
                            Refresh();
                        }
                    }
                    return true;
                case "AddColumn":
                    if (ActiveSheetItemControl.Selected.Count > 0)
                    {
                        TableItem table = null;
                        undoRedoMng.Do(ActiveSheetItemControl.Selected[0], "Добавление колонок", false);
                        foreach (BaseItem item in ActiveSheetItemControl.Selected)
                        {
                            TableCellItem cell = item as TableCellItem;
                            if (cell != null)
                            {
                                table = cell.TableItem;
                                table.InsertColumn(new TableColumnItem(), cell.ColumnIndex + 1);
                            }
                        }
                        Document.UpdateLayout();

                        // шрифт
                        foreach (BaseItem item in ActiveSheetItemControl.Selected)
                        {
                            TableCellItem cell = item as TableCellItem;
                            if (cell != null)
                            {
                                foreach (TableRowItem row in table.Items)
                                {
                                    TableCellItem sourceCell = row.GetItem(cell.Column);
                                    TableCellItem newCell = sourceCell != null ? sourceCell.NextItem as TableCellItem : null;

                                    if (sourceCell != null && newCell != null)
                                    {
                                        newCell.Column.Percent = sourceCell.Column.Percent;
                                        newCell.Column.Width = sourceCell.Column.Width;
                                        Font font = new Font(sourceCell.Font, sourceCell.Font.Style);
                                        newCell.Font = font;
                                        Border br = sourceCell.Border;
                                        newCell.Border = br.Clone() as Border;
                                        newCell.SpanX = sourceCell.SpanX;
                                        newCell.ForeColor = sourceCell.ForeColor;
                                        newCell.HorzAlign = sourceCell.HorzAlign;
                                        newCell.VertAlign = sourceCell.VertAlign;
                                        newCell.IndentBottom = sourceCell.IndentBottom;
                                        newCell.IndentLeft = sourceCell.IndentLeft;
                                        newCell.IndentRight = sourceCell.IndentRight;
                                        newCell.IndentTop = sourceCell.IndentTop;
                                        newCell.LineHeigth = sourceCell.LineHeigth;
                                        newCell.Trim = sourceCell.Trim;
                                        newCell.Visible = sourceCell.Visible;
                                        newCell.WordWrap = sourceCell.WordWrap;
                                    }
                                }
                            }
                        }
                        Document.UpdateLayout();
                        UpdateAll();
                        Refresh();
                    }
                    return true;

                case "Table_SelectColumns":
                    Context_Table_SelectColumns();
                    return true;
                case "Table_SelectAllColumns":
                    Context_Table_SelectAllColumns();
                    return true;
                case "Table_ContinueTable":
                    Context_ContinueTable();
                    return true;
            }
            return false;
        }

        private void Context_Font()
        {
            if (ActiveSheetItemControl.Selected.Count > 0)
            {
                BaseTextItem firstItem = ActiveSheetItemControl.Selected[0] as BaseTextItem;
                if (firstItem != null)
                {
                    undoRedoMng.Do(ActiveSheetItemControl.Selected, "Изменение шрифта", false);
                    IxsafenFont font = new IxsafenFont(firstItem.Font);

                    // оставляем только свойства шрифта, общие для всех выделенных элементов
                    foreach (BaseItem item in ActiveSheetItemControl.Selected)
                    {
                        BaseTextItem textItem = item as BaseTextItem;
                        if (textItem != null)
                        {
                            if (!string.IsNullOrEmpty(font.Name) && font.Name != textItem.Font.Name)
                                font.Name = null;
                            if (font.Size.HasValue && font.Size.Value != textItem.Font.Size)
                                font.Size = null;
                            if (font.Strikeout.HasValue && font.Strikeout.Value != textItem.Font.Strikeout)
                                font.Strikeout = null;
                            if (font.Bold.HasValue && font.Bold.Value != textItem.Font.Bold)
                                font.Bold = null;
                            if (font.Italic.HasValue && font.Italic.Value != textItem.Font.Italic)
                                font.Italic = null;
                            if (font.Underline.HasValue && font.Underline.Value != textItem.Font.Underline)
                                font.Underline = null;
                            if (font.Unit.HasValue && font.Unit.Value != textItem.Font.Unit)
                                font.Unit = null;
                        }
                    }

                    IxsafenFont newFont = QuadeDor.Converters.FontEditor.EditFont(font);

                    foreach (BaseItem item in ActiveSheetItemControl.Selected)
                    {
                        BaseTextItem textItem = item as BaseTextItem;
                        if (textItem != null)
                        {
                            if (textItem is RichTextItem && textItem.EditorActive)
                            {
                                DevExpress.XtraRichEdit.RichEditControl editor = (textItem as RichTextItem).Editor;
                                CharacterProperties props = editor.Document.BeginUpdateCharacters(editor.Document.Selection);
                                if (!string.IsNullOrEmpty(newFont.Name))
                                    props.FontName = newFont.Name;
                                if (newFont.Size.HasValue)
                                    props.FontSize = newFont.Size.Value;
                                if (newFont.Strikeout.HasValue)
                                    props.Strikeout = newFont.Strikeout.Value ? StrikeoutType.Single : StrikeoutType.None;
                                if (newFont.Bold.HasValue)
                                    props.Bold = newFont.Bold.Value;
                                if (newFont.Italic.HasValue)
                                    props.Italic = newFont.Italic.Value;
                                if (newFont.Underline.HasValue)
                                    props.Underline = newFont.Underline.Value ? UnderlineType.Single : UnderlineType.None;
                                editor.Document.EndUpdateCharacters(props);
                            }
                            else
                            {
                                string name = textItem.Font.Name;
                                if (!string.IsNullOrEmpty(newFont.Name))
                                    name = newFont.Name;

                                float size = textItem.Font.Size;
                                if (newFont.Size.HasValue)
                                    size = newFont.Size.Value;

                                FontStyle style = FontStyle.Regular;
                                if (newFont.Bold ?? textItem.Font.Bold)
                                    style |= FontStyle.Bold;
                                if (newFont.Italic ?? textItem.Font.Italic)
                                    style |= FontStyle.Italic;
                                if (newFont.Strikeout ?? textItem.Font.Strikeout)
                                    style |= FontStyle.Strikeout;
                                if (newFont.Underline ?? textItem.Font.Underline)
                                    style |= FontStyle.Underline;

                                GraphicsUnit unit = textItem.Font.Unit;
                                if (newFont.Unit.HasValue)
                                    unit = newFont.Unit.Value;

                                textItem.Font = new Font(name, size, style, unit);
                            }
                        }
                    }
                    Refresh();
                }
            }
        }

        private void Context_Move()
        {
            Forms.MoveForm form = new Forms.MoveForm(Document.Clone(true) as Items.DocumentItem);
            bool first = true;
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                RectangleItem rItem = item as RectangleItem;
                if (rItem != null)
                {
                    // для нескольких элементов разные значения сбрасываются в NaN
                    if (first) form.ObjHeight = rItem.Height;
                    else if (!float.IsNaN(form.ObjHeight) && form.ObjHeight != rItem.Height) form.ObjHeight = float.NaN;

                    if (first) form.ObjWidth = rItem.Width;
                    else if (!float.IsNaN(form.ObjWidth) && form.ObjWidth != rItem.Width) form.ObjWidth = float.NaN;

                    if (first) form.IndentLeft = rItem.IndentLeft;
                    else if (!float.IsNaN(form.IndentLeft) && form.IndentLeft != rItem.IndentLeft) form.IndentLeft = float.NaN;

                    if (first) form.IndentRight = rItem.IndentRight;
                    else if (!float.IsNaN(form.IndentRight) && form.IndentRight != rItem.IndentRight) form.IndentRight = float.NaN;

                    if (first) form.IndentTop = rItem.IndentTop;
                    else if (!float.IsNaN(form.IndentTop) && form.IndentTop != rItem.IndentTop) form.IndentTop = float.NaN;

                    if (first) form.IndentBottom = rItem.IndentBottom;
                    else if (!float.IsNaN(form.IndentBottom) && form.IndentBottom != rItem.IndentBottom) form.IndentBottom = float.NaN;

                    first = false;
                }
            }

            if (form.ShowDialog() == DialogResult.OK)
            {
                undoRedoMng.Do(ActiveSheetItemControl.Selected, "Изменение размеров/расположения", false);
                PointF offset = form.Offset;
                foreach (BaseItem item in ActiveSheetItemControl.Selected)
                {
                    RectangleItem rItem = item as RectangleItem;
                    if (rItem != null)
                    {
                        RectangleF bounds = rItem.Bounds;
                        bounds.Offset(offset);
                        rItem.Bounds = bounds;

                        if (form.IndentTopChanged && !float.IsNaN(form.IndentTop))
                            rItem.IndentTop = form.IndentTop;
                        if (form.IndentBottomChanged && !float.IsNaN(form.IndentBottom))
                            rItem.IndentBottom = form.IndentBottom;
                        if (form.ObjHeightChanged && !float.IsNaN(form.ObjHeight))
                            rItem.Height = form.ObjHeight;
                        if (form.IndentLeftChanged && !float.IsNaN(form.IndentLeft))
                            rItem.IndentLeft = form.IndentLeft;
                        if (form.IndentRightChanged && !float.IsNaN(form.IndentRight))
                            rItem.IndentRight = form.IndentRight;
                        if (form.ObjWidthChanged && !float.IsNaN(form.ObjWidth))
                            rItem.Width = form.ObjWidth;
                    }
                }
                UpdateAll();
            }
        }

        private void Context_Scale()
        {
            SizeF size = SizeF.Empty;

            if (ActiveSheetItemControl.Selected.Count > 0)
            {
                undoRedoMng.Do(ActiveSheetItemControl.Selected, "Масштабирование", false);

                BaseItem item = ActiveSheetItemControl.Selected[0];

                if (item is PageItem) size = (item as PageItem).Size;
                if (item is RectangleItem) size = (item as RectangleItem).Bounds.Size;

                bool? selected = null;
                if (ActiveSheetItemControl.Selected.Count > 1)
                {
                    size = new SizeF(100F, 100F);
                    selected = true;
                }

                SizeF retSize = Forms.ScaleForm.Execute(size, selected);

                foreach (BaseItem item2 in ActiveSheetItemControl.Selected)
                {
                    Context_Scale(item2, retSize);
                }

                UpdateAll();
            }
        }

        private void Context_Scale(Items.BaseItem item, SizeF scale)
        {
            if (item is PageItem)
            {
                SizeF size = (item as PageItem).Size;
                size = new SizeF(Converter.Round(size.Width * scale.Width), Converter.Round(size.Height * scale.Height));
                (item as PageItem).Size = size;
            }
            if (item is TableItem)
            {
                TableItem innerItem = (TableItem)item;
                foreach (var column in innerItem.Columns)
                {
                    if (!column.Percent)
                        column.Width = Converter.Round(column.Width * scale.Width);
                }
            }
            if (item is RectangleItem)
            {
                RectangleF bounds = (item as RectangleItem).Bounds;
                bounds = new RectangleF(Converter.Round(bounds.X * scale.Width), Converter.Round(bounds.Y * scale.Height),
                    Converter.Round(bounds.Width * scale.Width), Converter.Round(bounds.Height * scale.Height));
                (item as RectangleItem).Bounds = bounds;
            }

            foreach (Items.BaseItem subItem in item.Items)
            {
                Context_Scale(subItem, scale);
            }
        }

        private void Context_ContinueTable()
        {
            if (ActivePage != null)
            {
                undoRedoMng.Do(ActivePage, "Продолжение таблицы", false);

                Items.BaseItemsList items = SelectItemsForm.Execute(Document.Clone(true) as Items.DocumentItem);
                if (items != null && items.Count > 0)
                {
                    TableItem table = items.First() as TableItem;
                    if (table != null)
                    {
                        TableItem newTable = table.Clone(false) as TableItem;
                        newTable.PrevTable = table;
                        ActivePage.AddItem(newTable);
                    }
                }
                UpdateAll();
                Refresh();
            }
        }

        private void Context_Table_SelectColumns()
        {
            if (ActiveSheetItemControl.Selected.Count > 0)
            {
                TableItem activeTable = ActiveSheetItemControl.Selected[0] as TableItem;
                BaseItem sourceItem = ActiveSheetItemControl.Selected[0];

                if (activeTable == null && sourceItem is TableRowItem)
                {
                    activeTable = (sourceItem as TableRowItem).Parent as TableItem;
                }
                if (activeTable == null && sourceItem is TableCellItem)
                {
                    activeTable = (sourceItem as TableCellItem).TableItem;
                }

                if (activeTable != null)
                {
                    BaseItemsList items = SelectItemsForm.Execute(Document.Clone(true) as Items.DocumentItem);
                    if (items != null)
                    {
                        BaseItemsList undoList = new BaseItemsList(new BaseItem[] { ActiveSheetItemControl.Selected[0] });

                        undoRedoMng.Do(undoList, "", false);
                        List<TableColumnItem> columns = new List<TableColumnItem>();

                        foreach (BaseItem item in items)
                        {
                            TableCellItem cell = item as TableCellItem;
                            if (cell != null)
                            {
                                if (!columns.Contains(cell.Column))
                                    columns.Add(cell.Column);
                            }

                            TableItem tbl = item as TableItem;
                            activeTable.Columns.Clear();
                            if (tbl != null)
                            {
                                foreach (TableColumnItem column in tbl.Columns)
                                {
                                    if (!columns.Contains(column))
                                        columns.Add(column);
                                }
                            }
                        }

                        columns.Sort(this.SortColumns);

                        for (int i = 0; i < columns.Count; i++)
                        {
                            if (activeTable.Columns.Count > i)
                            {
                                TableColumnItem column = activeTable.Columns[i];
                                column.CopyParams(columns[i]);
                            }
                            else
                            {
                                activeTable.AddColumn(columns[i].Clone() as TableColumnItem);
                            }
                        }
                        if (activeTable.Columns.Count > columns.Count)
                        {
                            activeTable.Columns.RemoveRange(columns.Count, activeTable.Columns.Count - columns.Count);
                        }
                    }
                    UpdateAll();
                    Refresh();
                }
            }
        }

        private void Context_Table_SelectAllColumns()
        {
            if (ActiveSheetItemControl.Selected.Count > 0)
            {
                TableItem activeTable = ActiveSheetItemControl.Selected[0] as TableItem;
                var sourceItem = ActiveSheetItemControl.Selected[0];

                if (activeTable == null && sourceItem is TableRowItem)
                {
                    activeTable = (sourceItem as TableRowItem).Parent as TableItem;
                }
                if (activeTable == null && sourceItem is TableCellItem)
                {
                    activeTable = (sourceItem as TableCellItem).TableItem;
                }

                if (activeTable != null)
                {
                    BaseItemsList items = SelectItemsForm.Execute(Document.Clone(true) as Items.DocumentItem);
                    if (items != null && items.Count > 0 && items.First() is TableItem)
                    {
                        BaseItemsList undoList = new BaseItemsList(new BaseItem[] { ActiveSheetItemControl.Selected[0] });
                        undoRedoMng.Do(undoList, "", false);
                        TableItem table2 = items.First() as TableItem;
                        activeTable.Columns.Clear();
                        foreach (TableColumnItem column in table2.Columns)
                        {
                            activeTable.AddColumn(column.Clone() as TableColumnItem);
                        }
                    }
                    UpdateAll();
                    Refresh();
                }
            }
        }

        private int SortColumns(TableColumnItem x, TableColumnItem y)
        {
            return x.Index.CompareTo(y.Index);
        }
        #region StatusCommand
        /// <summary>
        /// Статус команд
        /// </summary>
        public bool Status(ICommand sender)
        {
            bool val = true;
            (sender as Command).GetMenuButton();
            bool active = ServiceManager.Instance.ActiveDocumentWindow is Reports.Plugin.ReportEditor.ReportEditorForm;
            switch (sender.CommandName)
            {
                case "Open":
                    {
                        sender.Enabled = active;
                        sender.Visible = active;
                    }
                    return true;
                case "Save":
                    sender.Enabled = active;
                    sender.Visible = true;
                    return true;
                case "Delete":
                    sender.Enabled = (active && ActiveSheetItemControl.Selected.Count > 0 &&
                            (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                            || this.ActiveControl is StructureTree));
                    sender.Visible = true;
                    return true;
                case "Move":
                    val = false;
                    foreach (BaseItem item in ActiveSheetItemControl.Selected)
                    {
                        RectangleItem rItem = item as RectangleItem;
                        if (rItem != null)
                        {
                            val = true;
                            break;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "Scale":
                    val = false;
                    if (ActiveSheetItemControl.Selected.Count == 1)
                    {
                        val = ((ActiveSheetItemControl.Selected[0] is RectangleItem)
                            || (ActiveSheetItemControl.Selected[0] is PageItem));
                    }
                    if (ActiveSheetItemControl.Selected.Count > 1)
                    {
                        val = true;
                        foreach (BaseItem temp in ActiveSheetItemControl.Selected)
                        {
                            if (!(temp is RectangleItem))
                            {
                                val = false;
                                break;
                            }
                        }
                    }

                    sender.Enabled = val;
                    return true;

                case "ForeColor":
                    sender.Enabled = (ActiveSheetItemControl.Selected.Count > 0);
                    sender.Visible = true;
                    Color? clr = null;
                    bool first = true;
                    foreach (BaseItem item in ActiveSheetItemControl.Selected)
                    {
                        BaseTextItem selItem = item as BaseTextItem;

                        if (selItem != null)
                        {
                            if (first)
                            {
                                clr = selItem.ForeColor;
                                first = false;
                            }
                            else
                            {
                                if (clr != selItem.ForeColor)
                                {
                                    clr = null;
                                    break;
                                }
                            }
                        }
                    }
                    barEditColor.EditValueChanged -= new EventHandler(barEditColor_EditValueChanged);
                    barEditColor.EditValue = clr;
                    barEditColor.EditValueChanged += new EventHandler(barEditColor_EditValueChanged);
                    return true;
                case "Copy":
                    sender.Enabled = active && ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0 &&
                            (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                            || this.ActiveControl is StructureTree);
                    sender.Visible = true;
                    return true;
                case "Paste":
                    sender.Enabled = active && Clipboard.ContainsData("RootItem") && (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                                          || this.ActiveControl is StructureTree);
                    sender.Visible = true;
                    return true;
                case "Undo":
                    sender.Enabled = active && undoRedoMng.CanUndo() &&
                                     (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                                          || this.ActiveControl is StructureTree);
                    sender.Visible = true;
                    return true;
                case "Redo":
                    sender.Enabled = active && undoRedoMng.CanRedo() &&
                                     (this.ActiveControl is SheetItemControl || this.ActiveControl is Sheet
                                          || this.ActiveControl is StructureTree);
                    sender.Visible = true;

                    return true;
                case "Preview":
                    sender.Enabled = active;
                    return true;
                case "Print":
                    sender.Enabled = active;
                    return true;
                case "PrintSetup":
                    return true;
                case "NewPage":
                    sender.Enabled = active;
                    return true;
                case "RemovePage":
                    sender.Enabled = active;
                    return true;
                case "PageNumber":
                    sender.Enabled = (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0 &&
                            (ActiveSheetItemControl.Selected[0] is PageItem));
                    return true;
                case "ViewDoc":
                    sender.Enabled = active;
                    return true;
                case "Up":
                    sender.Enabled = (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0 &&
                            ActiveSheetItemControl.Selected[0].Index > 0);
                    return true;
                case "Down":
                    sender.Enabled = (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0 &&
                            !ActiveSheetItemControl.Selected[0].IsLastItem);
                    return true;
                case "Fill":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        RectangleItem item = ActiveSheetItemControl.Selected[0] as RectangleItem;
                        if (item != null)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "Border":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        RectangleItem item = ActiveSheetItemControl.Selected[0] as RectangleItem;
                        if (item != null)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "SelectAllTextItems":
                    val = false;
                    if (ActiveSheetItemControl != null)
                    {
                        val = true;
                    }
                    sender.Enabled = val;
                    return true;
                case "Font":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        BaseTextItem item = ActiveSheetItemControl.Selected[0] as BaseTextItem;
                        if (item != null)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "AddRow":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        BaseItem tempItem = ActiveSheetItemControl.Selected[0];
                        if (tempItem is TableItem || tempItem is TableRowItem || tempItem is TableCellItem)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "AddColumn":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        BaseItem tempItem = ActiveSheetItemControl.Selected[0];
                        if (tempItem is TableCellItem)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "Table_SelectColumns":
                case "Table_SelectAllColumns":
                    val = false;
                    if (ActiveSheetItemControl != null && ActiveSheetItemControl.Selected.Count > 0)
                    {
                        BaseItem tempItem = ActiveSheetItemControl.Selected[0];
                        if (tempItem is TableItem || tempItem is TableRowItem || tempItem is TableCellItem)
                        {
                            val = true;
                        }
                    }
                    sender.Enabled = val;
                    return true;
                case "Table_ContinueTable":
                    sender.Enabled = true;
                    return true;
            }
            return false;
        }
        #endregion


        #region ToolStrip
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpateCommands();
        }

        private void tscmbFont_Click(object sender, EventArgs e)
        {
        }

        private void tscmbFont_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void tscmbFontSize_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        #endregion

        private float ZoomLevel(int value)
        {
            switch (value)
            {
                case 0: return 0.1F;
                case 1: return 0.2F;
                case 2: return 0.3F;
                case 3: return 0.4F;
                case 4: return 0.5F;
                case 5: return 0.6F;
                case 6: return 0.7F;
                case 7: return 0.8F;
                case 8: return 1F;
                case 9: return 1.1F;
                case 10: return 1.2F;
                case 11: return 1.3F;
                case 12: return 1.4F;
                case 13: return 1.6F;
                case 14: return 1.8F;
                case 15: return 2F;
                case 16: return 2.3F;
                case 17: return 2.6F;
                case 18: return 3F;
                case 19: return 3.5F;
                case 20: return 4F;
                default: return 1;
            }
        }

        private void barEditItem1_EditValueChanged(object sender, EventArgs e)
        {
            if (ActivePage.Converter.Zoom != ZoomLevel(Convert.ToInt32(zoomItem.EditValue)))
            {
                ActivePage.Converter.Zoom = ZoomLevel(Convert.ToInt32(zoomItem.EditValue));
                activeControl.SetScroll();
                ixsafenNavigator.SelectedTabPage.Refresh();
            }
        }

        private void DesignerForm_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            ActivePage.Converter.Zoom = ZoomLevel(Convert.ToInt32(e.NewValue));
            activeControl.SetScroll();
            ixsafenNavigator.SelectedTabPage.Refresh();
        }

        private void ixsafenNavigator_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            PageItem page = null;
            if (ixsafenNavigator.SelectedTabPage is DesignerPage)
                page = (ixsafenNavigator.SelectedTabPage as DesignerPage).Page;
            ActivePage = page;
        }

        /// <summary>
        /// Обработка вращения колесика мыши
        /// </summary>
        public void DoMouseWheel(MouseEventArgs e)
        {
            if (ModifierKeys == Keys.Control)
            {
                int l = (int)zoomItem.EditValue;
                if (e.Delta > 0)
                {
                    l++;
                    if (l < (zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar).Maximum)
                        zoomItem.EditValue = l;
                }
                else
                {
                    l--;
                    if (l > (zoomItem.Edit as DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar).Minimum)
                        zoomItem.EditValue = l;
                }
            }
        }

        private void itemSelectFont_EditValueChanged(object sender, EventArgs e)
        {
            undoRedoMng.Do(ActivePage, "Изменение шрифта", false);
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    (item as BaseTextItem).Font = new Font((string)itemSelectFont.EditValue,
                        (item as BaseTextItem).Font.Size, (item as BaseTextItem).Font.Style);
                }
            }
            Refresh();
        }

        private void itemSelectFontSize_EditValueChanged(object sender, EventArgs e)
        {
            undoRedoMng.Do(ActivePage, "Изменение размера шрифта", false);
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    (item as BaseTextItem).Font = new Font((item as BaseTextItem).Font.FontFamily,
                        int.Parse((string)itemSelectFontSize.EditValue), (item as BaseTextItem).Font.Style);
                }
            }
            Refresh();
        }

        private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ch.UpdateStatus(null);
            for (int i = 0; i < popupMenu.ItemLinks.Count; i++)
            {
                if (popupMenu.ItemLinks[i].Item.Enabled)
                {
                    popupMenu.ItemLinks[i].Visible = true;
                }
                else
                {
                    popupMenu.ItemLinks[i].Visible = false;
                }
            }
        }

        private void barEditColor_EditValueChanged(object sender, EventArgs e)
        {
            undoRedoMng.Do(ActivePage, "Изменение цвета текста", false);
            foreach (BaseItem item in ActiveSheetItemControl.Selected)
            {
                if (item is BaseTextItem)
                {
                    if (barEditColor.EditValue != null)
                        (item as BaseTextItem).ForeColor = (Color)barEditColor.EditValue;
                }
            }
            Refresh();
        }
    }

    #endregion
}
