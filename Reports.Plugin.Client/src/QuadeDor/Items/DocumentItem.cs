/*
 * Holds a report document whose children are pages or nested documents; a document that holds
 * nested documents is a set (IsComplect), and its leaf documents and their pages are gathered
 * recursively for printing and export. Persistence goes through the XML read/write overrides:
 * attributes carry FitToPage, ReportName and FileName, and elements carry a template document, a
 * number mask and a typed reference. Data binding keeps lists of meta tables and value tables, and
 * the table with an empty name is picked out as the root of each. IdService hands out string ids
 * and maps ids to items; each document creates its own instance and points it back at the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Service;
using Reports.Plugin;
using Reports.Plugin.QuadeDor.Items.Service;
using System.ComponentModel;
using System.Drawing.Printing;
using ReportsPlugin.PrintDialog;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Reports;
using QuadeDor.TypeEditors;
using Reports.Plugin.QuadeDor.Service;
using System.IO;
using QuadeDor;
using DevExpress.XtraPrinting.Preview;
using Calculation.Database;
using Reports.Plugin.QuadeDor.Items;

namespace QuadeDor.Items
{
    public class DocumentItem : BaseItem
    {
        /// <summary>
        /// Document read from and written to the "Template" element; WriteElements compares numMask
        /// against this template's mask to decide whether to write its own.
        /// </summary>
        private DocumentItem template;
        private QuadeDor.Designer.IDocumentControl documentControl;

        /// <summary>
        /// Created once per document in the constructor, so id numbering and the id map belong to
        /// one document instance.
        /// </summary>
        private IdService idService;

        /// <summary>
        /// The field initializer does not go through the Reference setter, so this first instance's
        /// Owner is not assigned here.
        /// </summary>
        private ReferenceBase reference = new ReferenceBase();
        
        /// <summary>
        /// Таблица Метаинформации - описывает всю типизацию таблицы - типы свойств - классы - зависимости и пр.
        /// </summary>
        List<Table> mtables = new List<Table>();          

        /// <summary>
        /// Таблицы значений - массивы объектов типизированных по Meta таблице.
        /// </summary>
        List<Table> tables = new List<Table>();

        /// <summary>
        /// Корень древа объектов - удовлетворяет схеме - mainMetaTable. 
        /// </summary>
        Table mainMetaTable = new Table();

        /// <summary>
        /// Корень древа значений - тоже самое.
        /// </summary>
        Table mainTable = new Table();

        /// <summary>
        /// Подогнать страницы отчета по размеру бумаги
        /// </summary>
        bool fitToPage = true;

        internal bool CreateLog = false;
        
        /// <summary>
        /// Sets the default display name and creates this document's IdService with Doc pointing
        /// back at this instance.
        /// </summary>
        public DocumentItem()
        {
            Name = "Документ";
            this.idService = new IdService();
            idService.Doc = this;
        }

        [DisplayName("Ссылка"), Browsable(false), Category("Данные"), Description("Ссылка на объект по которому создан отчет")]
        public ReferenceBase Reference
        {
            get { return reference; }
            // Null is accepted; only a non-null reference gets its Owner set to this document.
            set { reference = value; if (reference != null) reference.Owner = this; }
        }

        public override void Paint(PaintArgs e)
        {
            base.Paint(e);
        }

        [Browsable(false)]
        public DocumentItem Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }
        /// <summary>
        /// Копирует все данные кроме объектов
        /// </summary>
        /// <param name="source"></param>
        protected override void CopyParams(BaseItem source)
        {
            // Expects source to be a DocumentItem with non-null numMask and Reference, because
            // both are dereferenced below.
            base.CopyParams(source);
            DocumentItem o = source as DocumentItem;
            FitToPage = (source as DocumentItem).FitToPage;         
            numMask = (o.numMask.Clone() as Mask);
            this.ReportName = o.ReportName;
            this.FileName = o.FileName;
            Reference = o.Reference.Clone();
        }

        public override void UpdateLayout()
        {
            base.UpdateLayout();
        }

        public override void ReadElement(XmlReader reader)
        {
            // Only the Template, NumMask and Reference elements are handled here; any other
            // element name goes to the base reader.
            switch (reader.LocalName)
            {
                case ("Template"):
                    Template = new DocumentItem();
                    Template.ReadXml(reader);
                    break;

                case ("NumMask"):
                    numMask = new Mask();
                    numMask.ReadXml(reader);
                    break; 

               case ("Reference"):
                    // The concrete reference type travels in the element's namespace URI, as
                    // written by WriteElements through GetStr. It must resolve to a ReferenceBase
                    // subtype, otherwise loading stops with an XmlException.
                    string tName = reader.NamespaceURI;
                    Type type = GetType(tName);
                    if (type == null || !typeof(ReferenceBase).IsAssignableFrom(type))
                        throw new XmlException("Недопустимый тип ссылки: " + tName);
                    // Assigning through the property sets the new reference's Owner to this
                    // document before its content is read.
                    Reference = Activator.CreateInstance(type) as ReferenceBase;
                    Reference.ReadXml(reader);
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Attributes at their default are omitted: FitToPage is written only when false, and
            // ReportName only when it is non-empty.
            if (FitToPage != true)
                writer.WriteAttributeString("FitToPage", FitToPage.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (this.ReportName != string.Empty)
                writer.WriteAttributeString("ReportName", ReportName);
            // The FileName getter falls back to Name, so with fileName empty and Name "Документ"
            // the attribute FileName="Документ" is written, and reading it back sets fileName to
            // that text.
            if(FileName != string.Empty)
                writer.WriteAttributeString("FileName", FileName);
        }
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string v = reader.GetAttribute("FitToPage");
            if (v != null)
                FitToPage = bool.Parse(v);
            v = reader.GetAttribute("ReportName");
            if (v != null)
                ReportName = v;

            v = reader.GetAttribute("FileName");
            if (v != null)
                FileName = v;
        }


       

        public override void WriteElements(XmlWriter writer)
        {
            if (Template != null)
            {
                writer.WriteStartElement("Template");
                Template.WriteXml(writer);
                writer.WriteEndElement();
            }

            // The mask is written only when it is set, is not equal to Mask.DefaultNum, and is not
            // equal to the template's mask. When nothing is written, reading leaves the field at
            // whatever value it already holds.
            if ((numMask != null) && (!numMask.Equals(Mask.DefaultNum)) && (Template == null || (!Template.numMask.Equals(numMask))))
            {
                writer.WriteStartElement("NumMask");
                numMask.WriteXml(writer);
                writer.WriteEndElement();
            }

            if(Reference != null)
            {
                // Putting the reference type into the element namespace lets ReadElement recreate
                // the same subclass.
                writer.WriteStartElement("Reference", GetStr(Reference.GetType()));
                Reference.WriteXml(writer);
                writer.WriteEndElement();
            }

            base.WriteElements(writer);
        }
        public void Save(Stream s)
        {
            // The document is wrapped in a RootItem before serializing; Load unwraps the same
            // wrapper.
            RootItem d = new RootItem(this);
            SerializeHelper.Save(s, d);
        }

       

        /// <summary>
        /// Заново обновляет данные - ну типа как F5
        /// </summary>
        public void RefreshData()
        {
            BaseItemsList list = Document.AllItems;
            // Each item that has a DataCell has the cell's value re-applied through SetDataValue;
            // items without one are left unchanged.
            foreach (BaseItem b in list)
            {
                if (b.DataCell != null)
                    b.SetDataValue(b.DataCell);
            }
        }

        /// <summary>
        /// Заново обновляет ссылки
        /// </summary>
        public void RefreshRefs()
        {
            BaseItemsList list = Document.AllItems;
            foreach (BaseItem b in list)
            {
                // Only RectangleItem instances with a non-null Reference are refreshed; other item
                // kinds are skipped.
                RectangleItem r = b as RectangleItem;
                if (r == null || r.Reference == null)
                    continue;
                r.Reference.Refresh();
            }
        }

        public static DocumentItem Load(Stream s)
        {
            RootItem d = SerializeHelper.Load(s, typeof(RootItem)) as RootItem;
            // The as-casts give null for a mismatched type: a root that is not a RootItem makes d
            // null and the next line throws, while an Item that is not a DocumentItem makes Load
            // return null.
            return d.Item as DocumentItem;
        }
        public void Export(ExportSettings settings, ExportFormat format)
        {
            // Formats other than Xls, Pdf and Wmf match no case and nothing is exported.
            switch (format)
            {
                case ExportFormat.Xls:
                    QuadeDor.Export.ExportToXLS2 exXls = new QuadeDor.Export.ExportToXLS2();
                    exXls.Export(this, settings.FileName);
                    break;

                case ExportFormat.Pdf:
                    Reports.Plugin.QuadeDor.Export.Pdf.ExportToPDF exPDF = new Reports.Plugin.QuadeDor.Export.Pdf.ExportToPDF();
                    exPDF.Export(this, settings);
                    break;

                case ExportFormat.Wmf:
                    System.IO.FileInfo fi = new FileInfo(settings.FileName);
                    // Strips the extension from the full path; for D:\r\rep.wmf the pages are
                    // written as D:\r\rep_0.wmf, D:\r\rep_1.wmf and so on.
                    string name = fi.FullName.Remove(fi.FullName.Length - fi.Extension.Length);
                    for (int i = 0; i < ItemsCount; i++)
                    {
                        PageItem p = Items[i] as PageItem;
                        Metafile mf = p.CreatePageMetafile(PointF.Empty);
                        string fn = string.Format("{0}_{1}{2}", name, i, fi.Extension);
                        // After GetHenhmetafile the caller owns the returned handle, so it is
                        // released with DeleteEnhMetaFile together with the handle returned by the
                        // copy call that writes file fn.
                        IntPtr hemf = mf.GetHenhmetafile();
                        PageItem.DeleteEnhMetaFile(PageItem.CopyEnhMetaFile(hemf, fn));
                        PageItem.DeleteEnhMetaFile(hemf);
                        mf.Dispose();

                    }
                    break;
            }
        }

        protected override UI.BaseUI GetUI()
        {
            return new QuadeDor.UI.DocumentUI();
        }

        public override bool CanAddItem(BaseItem item)
        {
            // Only pages and nested documents can be children; adding a nested document turns this
            // one into a set.
            return item is PageItem || item is DocumentItem;
        }

        internal Converter Converter
        {
            get
            {
                // The first child is assumed to be a PageItem; with no children a new Converter is
                // created on every access.
                if (Items.Count > 0)
                    return (Items[0] as PageItem).Converter;
                return new Converter();
            }
        }
        public override void InitNew(bool dynamic)
        {
            // A new document starts with exactly one page, initialised with the same dynamic flag.
            PageItem p = new PageItem();
            p.InitNew(dynamic);
            AddItem(p);
        }

        internal override Image Image
        {
            get
            {
                // Set documents use a book icon cached under the "DocumentItem.Complect" key;
                // other documents use the icon cached per type.
                if (IsComplect)
                {
                    Image img = GetImage("DocumentItem.Complect");
                    if (img == null)
                    {
                        img = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.book_open.png");
                        SetImage("DocumentItem.Complect", img);
                    }
                    return img;
                }
                else
                {
                    if (image == null)
                    {
                        image = GetImage(typeof(DocumentItem));
                        if (image == null)
                        {
                            base.Image = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.docTemplate.png");
                            SetImage(typeof(DocumentItem), image);
                        }
                    }
                    return base.Image;
                }
            }
            set { base.Image = value; }
        }

        [Browsable(false)]
        public QuadeDor.Designer.IDocumentControl DocumentControl
        {
            get
            {
                return documentControl;
            }
            set
            {
                documentControl = value;
            }
        }

        /// <summary>
        /// Таблица значений по имени
        /// </summary>
       public Table GetTable(string name)
        {
            // Linear search that returns the first table with a matching name, or null when none
            // matches.
            foreach (Table t in Tables)
            {
                if (t.Name == name)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Таблица метаинформации по имени
        /// </summary>
        public Table GetMetaTable(string name)
        {
            foreach (Table t in MetaTables)
            {
                if (t.Name == name)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Таблица Метаинформации - описывает всю типизацию таблицы - типы свойств - классы - зависимости и пр.
        /// </summary>
         [DebugBrowsable()]
        public List<Table> MetaTables
        {
            get { return mtables; }
            set {
                mtables = value;
                // The last table with an empty name becomes the meta root; if none has an empty
                // name, the previous mainMetaTable is kept.
                if (mtables != null)
                {
                    foreach (Table t in mtables)
                    {
                        if (t.Name == string.Empty)
                        {
                            mainMetaTable = t;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Таблицы значений - массивы объектов типизированных по Meta таблице.
        /// </summary>
          [DebugBrowsable()] 
        public List<Table> Tables
        { 
            get { return tables; }
            set { 
                tables = value;
                // Unlike MetaTables, the root is cleared first, so a list without an empty-named
                // table leaves MainTable null; with several such tables the last one wins.
                mainTable = null;
                foreach (Table t in tables)
                {
                    if (t.Name == string.Empty)
                    {
                        mainTable = t;
                    }
                }
            }
        }

        /// <summary>
        /// Корень древа объектов - удовлетворяет схеме - mainMetaTable. 
        /// </summary>
          [DebugBrowsable()]
        public Table MainMetaTable
        {
            get { return mainMetaTable; }
            set { mainMetaTable = value; }
        }
             
        /// <summary>
        /// Подогнать страницы отчета по размеру бумаги
        /// </summary>
        [DisplayName("Вписать в страницу"), Category("Внешний вид"), Description("При печати масштабировать страницы документа под размер листа печати"), TypeConverter(typeof(CustomBooleanConverter))]
        public bool FitToPage
        {
            get
            {
                return fitToPage;
            }
            set
            {
                fitToPage = value;
            }
        }

        /// <summary>
        /// Starts as Mask.DefaultNum; WriteElements compares with Equals against this default to
        /// skip writing an unchanged mask.
        /// </summary>
        Mask numMask = Mask.DefaultNum;
        /// <summary>
        /// Числовая маска
        /// </summary>
        [DisplayName("Числовая маска"), Category("Текст"), Description("Маска вывода чисел в ячейке"), Editor(typeof(NumberMaskUIEditor), typeof(UITypeEditor))]
        public Mask NumMask
        {
            get
            {
                return numMask;
            }
            set
            {
                numMask = value;
            }
        }

        Reports.Plugin.BaseReport report;
        [Browsable(false)]
        public Reports.Plugin.BaseReport Report
        {
            get
            {
                // Resolved from reportName on first access and then cached; changing ReportName
                // afterwards does not clear the cached report.
                if (report == null)
                    report = API.GetReport(reportName) as Reports.Plugin.BaseReport;
                return report;
               
            }
        }

        string fileName = string.Empty;
        [Browsable(false)]
        public string FileName 
        {
            get
            {
                // An empty file name falls back to the item's Name.
                if (fileName == "")
                    return Name;
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        string reportName = string.Empty;
        /// <summary>
        /// Имя отчета из которого создается данный документ
        /// </summary>
        [Browsable(false)]
        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                reportName = value;
            }
        }


        public void Print(bool showDialog = false, short copies = 1)
        {
            DPrintDocument pd = new DPrintDocument(this);
            // The copy count is set on the print document before either dialog sees it.
            pd.PrinterSettings.Copies = copies;
            // Sets use the set dialog, plain documents the document dialog. When showDialog is
            // false the dialog is created but not shown and printing starts at once; when it is
            // shown, any result other than OK skips printing.
            if (IsComplect)
            {
                PrintComplectDialog pdialog = new PrintComplectDialog(pd, this);
                if (!showDialog || pdialog.ShowDialog() == DialogResult.OK)
                {
                    pd.Print();
                }        
                pdialog.Dispose();
            }
            else
            {
                PrintDocumentDialog pdialog = new PrintDocumentDialog(pd);
                if (!showDialog || pdialog.ShowDialog() == DialogResult.OK)
                {
                    pd.Print();
                }        
                pdialog.Dispose();
            }
            pd.Dispose();
           
        }

        /// <summary>
        /// Корень древа значений - тоже самое.
        /// </summary>
        [DebugBrowsable()]
        public Table MainTable
        {
            get { return mainTable; }
            set { mainTable = value; }
        }

        public TableRow MainRow
        {
            get
            {
                // MainTable must be non-null here; a table with no rows gives null instead of an
                // index error.
                if (MainTable.Rows.Count == 0)
                    return null;
                return MainTable.Rows[0];
            }
        }

        internal IdService IdService
        {
            get
            {
                return this.idService;
            }
        }

        [Browsable(false)]
        public bool IsComplect
        {
            get
            {
                // True as soon as any direct child is a DocumentItem; a document holding only
                // pages is not a set.
                foreach (BaseItem b in Items)
                {
                    if (b is DocumentItem)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Выдает все документы со всеми перемешанными приложениями в верном порядке
        /// </summary>
        /// <returns></returns>
        public List<DocumentItem> GetAllDocuments()
        {
            List<DocumentItem> docs = new List<DocumentItem>();
            // Flattens nested sets depth-first in child order, keeping only leaf documents; for A
            // = [B = [C, D], E] the result is [C, D, E].
            foreach (BaseItem b in Items)
            {
                if (b is DocumentItem)
                {
                    DocumentItem d = b as DocumentItem;
                    if (d.IsComplect)
                    {
                        docs.AddRange(d.GetAllDocuments());
                    }
                    else
                        docs.Add(d);
                }
            }
            // A document that is not a set returns a list holding only itself.
            if (docs.Count == 0 && !IsComplect)
            {
                docs.Add(this);
            }
            return docs;
        }
       
        public List<PageItem> GetPages()
        {
            List<PageItem> pages = new List<PageItem>();
            foreach (BaseItem b in Items)
            {
                if (b is PageItem)
                {
                    PageItem d = b as PageItem;
                    pages.Add(d);
                }
            }
            return pages;
        }

        public List<DocumentItem> GetDocuments()
        {
            List<DocumentItem> docs = new List<DocumentItem>();
            foreach (BaseItem b in Items)
            {
                if (b is DocumentItem)
                {
                    DocumentItem d = b as DocumentItem;
                    docs.Add(d);
                }
            }
            return docs;
        }
        
        public BaseItemsList GetAllPages()
        {
            BaseItemsList pages = new BaseItemsList();
            List<DocumentItem> docs = GetAllDocuments();
            foreach (DocumentItem d in docs)
            {

                // Leaf documents hold no nested documents, and CanAddItem admits only pages and
                // documents, so children added through that check match the PageItem cast here.
                foreach (PageItem p in d.Items)
                    pages.Add(p);
            }
            return pages;
        }
    }
    
    /// <summary>
    /// Hands out numeric string ids from a counter and maps ids to items. The counter is kept above
    /// every numeric id registered through SetId, so Next never returns one of those ids.
    /// </summary>
    class IdService
    {
        int id = 0;
        Dictionary<string, BaseItem> ids = new Dictionary<string, BaseItem>();

        DocumentItem doc;

        public DocumentItem Doc
        {
            get { return doc; }
            set { doc = value; }
        }

        internal string Next()
        {
            string res =  id.ToString();
            id++;
            return res;
        }

        public void SetId(string id, BaseItem item)
        {

            int i = 0;

            if (int.TryParse(id, out i))
            {
                // With the counter at 3, SetId("7") raises it to 8, so the next Next() gives "8";
                // SetId("2") leaves it at 3, and "abc" is stored without touching the counter.
                if (this.id <= i)
                {
                    this.id = i + 1;
                }
            }
            // The indexer replaces any item already registered under the same id.
            ids[id] = item;
        }

        public void RemoveId(BaseItem item)
        {
           ids.Remove(item.Id);
        }
        public void CheckId(BaseItem item)
        {
            // If the id is already registered to this same item nothing changes. If it belongs to
            // another item, this item is given a fresh id from Next and registered under that.
            if (ids.ContainsKey(item.Id))
            {
                if (ids[item.Id] == item)
                    return;
                item.id = Next();
            }
            SetId(item.Id, item);
        }

        public BaseItem GetId(string id)
        {
            // Null is checked first because a Dictionary lookup with a null key throws
            // ArgumentNullException.
            if (id == null)
                return null;
            if (ids.ContainsKey(id))
                return ids[id];

            return null;
        }

        public Dictionary<string, BaseItem> Ids
        {
            get { return ids; }
            // Replacing the map does not adjust the counter, so Next continues from its current
            // value.
            set { ids = value; }
        }
    }
}
