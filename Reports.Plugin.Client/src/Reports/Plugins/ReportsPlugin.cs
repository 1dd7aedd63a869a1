/*
 * Registers the report plugin with the host application, and serves as its command manager and as
 * the document editor for .drep files. InitPlugin must run first. It stores the static Instance
 * that BaseReport uses to open generated reports, adds the commands, and registers the server
 * side, the ReportTemplate editor, the report services and a toolbox type. It also subscribes to
 * active-part changes, and on each change the handler ensures the part has its report and
 * report-template chapters. Opening and printing load a DocumentItem from a stored Document's
 * stream unless an in-memory item is already available. ReportnPluginOptions holds the plugin
 * settings and persists SavePdfPrint through its own XML code.
 */
using System;
using System.Collections.Generic;
using Calculation.Interfaces;
using Calculation.Controls;
using DevExpress.XtraBars;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Editors;
using Reports.Plugin;
using Reports.Plugin.Server;
using Service;
using System.IO;
using QuadeDor.Items;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace Reports.Plugins
{
    public class ReportnPluginOptions : BasePluginOptions, IXmlSerializable
    {
        /// <summary>
        /// Not written by WriteXml or read by ReadXml, and hidden from the property grid by
        /// Browsable(false).
        /// </summary>
        private string calcName = "Калькуляция для ";
        private bool savePdfPrint = true;

        [System.ComponentModel.DisplayName("Имя документа")]
        [System.ComponentModel.Description("Имя документа калькуляции")]
        [System.ComponentModel.Category("Общие")]
        [System.ComponentModel.Browsable(false)]
        public string CalcName
        {
            get
            {
                return this.calcName;
            }
            set
            {
                this.calcName = value;
            }
        }
        [System.ComponentModel.DisplayName("Сохранение в PDF через принтер")]
        [System.ComponentModel.Description("Сохранение в PDF через стандартный принтер PDF")]
        [System.ComponentModel.Category("PDF")]
        public bool SavePdfPrint
        {
            get { return savePdfPrint; }
            set { savePdfPrint = value; }
        }


        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            // Returning null is the expected value for IXmlSerializable.GetSchema.
            return null;
        }


        void IXmlSerializable.ReadXml(XmlReader reader)

        {
            // An empty element leaves every setting at its default.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // ReadElementString consumes each child element and moves on to the next node, so
                // the loop stops at the closing tag. Unknown element names are read and ignored.
                while (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string name = reader.LocalName;
                    string value = reader.ReadElementString();
                    switch (name)
                    {
                        case "SavePdfPrint":
                            // Boolean.Parse accepts the "True" or "False" text written by
                            // WriteXml, ignoring case, and throws FormatException on any other
                            // text.
                            this.SavePdfPrint = Boolean.Parse(value);
                            break;
                    }

                    // If the next node is an empty element with the same name, it is consumed as
                    // well.
                    if (reader.IsEmptyElement && reader.LocalName == name)
                        reader.ReadStartElement();
                }

                if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {

            // bool.ToString writes "True" or "False", which ReadXml parses back.
            writer.WriteElementString("SavePdfPrint", this.SavePdfPrint.ToString());

        }

        #endregion

    }

    public class ReportsPlugin : IPlugin, ICommandManager, IDocumentEditor
    {
        public static ReportsPlugin Instance;
        private ReportnPluginOptions options;

        /// <summary>
        /// Goes through OptionsObject, so the first read triggers the lazy load.
        /// </summary>
        public ReportnPluginOptions Options { get {return this.OptionsObject as ReportnPluginOptions;} }

        #region IPlugin Members

        public void InitPlugin()
        {
            // Set first because BaseReport reaches the plugin through Instance when it opens or
            // prints reports.
            Instance = this;
            Command pluginsCmd = ServiceManager.Instance.MainForm.FindCommand("Plugins");

            String resPath = "Reports.Plugin.Resources.";
            Command reportsCmd = ServiceManager.Instance.MainForm.AddCommand("ReportPlugin", "Отчеты", ImageHelper.LoadImage(GetType(), resPath + "CalcPlugin1.png"),
                true, null, false, null, false, null, this);

            // Placed under the ReportPlugin command's menu button. Passing this as the manager
            // routes the command to Execute and Status below.
            Command createReportCmd = ServiceManager.Instance.MainForm.AddCommand("ReportPlugin.CreateReport", "Создать отчет...", ImageHelper.LoadImage(GetType(), resPath + "CalcPlugin1.png"),
                true, reportsCmd.GetMenuButton(), false, null, false, null, this);

            ReportsPluginServer server = new ReportsPluginServer();
            server.InitPlugin();

            Calculation.Editors.EditorHelper.Instance.AddEditor(typeof(ReportTemplate), typeof(Reports.Plugin.ReportEditor.ReportEditor), Reports.Plugin.ReportEditor.ReportEditor.Instance);

            ServiceManager.Instance.AddService(typeof(IReportManager), new ReportManager());
            ServiceManager.Instance.AddService(typeof(Calculation.Controls.Interfaces.IFindInReport), new ReportFindInMetadataHelper());

            ServiceManager.Instance.AddService(typeof(IReportBuilder), new ReportBuilder());
            Calculation.Database.DataSchema.Instance.ActivePartChanged += new EventHandler(Instance_ActivePartChanged);
            DocEditor.Instance.AddEditor(this);
            SampleDesignerApplication.ToolboxPane.AdditionalTypes.Add(typeof(ReportViewControl));
            SaveableItem.RegisterTypes();

        }

        void Instance_ActivePartChanged(object sender, EventArgs e)
        {
            if (DataSchema.Instance.ActivePart != null)
            {
                MainDocumentsChapter mainDocs = (MainDocumentsChapter)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Documents);
                ReportsChapter reports = DataSchema.Instance.ActivePart.FindChapter("Reports") as ReportsChapter;
                // A chapter still named "Reports" has its Type set to "Report" and is saved.
                if (reports != null)
                {
                    reports.Type = "Report";
                    reports.Save(false);
                }

                reports = DataSchema.Instance.ActivePart.FindChapter("Report") as ReportsChapter;
                // When no "Report" chapter exists and the part has a main documents chapter, a new
                // one is created. It gets a fixed ProductId and a fresh VersionId, which is also
                // used as ObjectId, and is added to the main documents and written with CreateRow.
                if (reports == null && mainDocs != null)
                {
                    reports = new ReportsChapter(null, "Report", "Отчеты");
                    reports.InitNew();
                    reports.ProductId = new Guid("{152D7D1D-40EE-4533-804F-9E68F6EFE360}");
                    reports.VersionId = Guid.NewGuid();
                    reports.ObjectId = reports.VersionId;
                    reports.Image = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.docTemplate.png");

                    mainDocs.Chapters.Add(reports);
                    DatabaseHelper.Connector.CreateRow(reports, false);
                }

                TemplateDocumentsChapter tmplDocs = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.DocTemplates) as TemplateDocumentsChapter;
                ReportTemplateChapter tmpl = DataSchema.Instance.ActivePart.FindChapter("ReportsTemplates") as ReportTemplateChapter;
                // Templates are handled the same way: a "ReportsTemplates" chapter is created
                // under the document templates chapter only when it is missing.
                if (tmpl == null && tmplDocs != null)
                {
                    tmpl = new ReportTemplateChapter(null, "ReportsTemplates", "Шаблоны отчетов");
                    tmpl.InitNew();
                    tmpl.ProductId = new Guid("{5ADCE147-7790-4ee0-97A8-0FB08F643013}");
                    tmpl.VersionId = Guid.NewGuid();
                    tmpl.ObjectId = tmpl.VersionId;
                    tmpl.Image = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.docTemplate.png");

                    tmplDocs.Chapters.Add(tmpl);
                    DatabaseHelper.Connector.CreateRow(tmpl, false);
                }
            }
        }

        #endregion

        #region ICommandManager Members

        bool ICommandManager.Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "ReportPlugin.CreateReport":
                    // Status enables this command only when the active window is
                    // IDBObjectSelected. The first selected item decides whose chapter's reports
                    // are offered.
                    IDBObjectSelected sel = ServiceManager.Instance.ActiveDocumentWindow as IDBObjectSelected;
                    DBObjectList dbsel = sel.Selection as DBObjectList;
                    ObjectBase obj = null;
                    if (dbsel.Count > 0)
                        obj = dbsel[0] as ObjectBase;

                    if (obj != null)
                    {
                        IReportManager reportManager = ServiceManager.Instance.GetService(typeof(IReportManager)) as IReportManager;
                        // The user picks a template from the reports for the object's chapter, and
                        // a null result means nothing is created.
                        ReportTemplate template = API.SelectObject(reportManager.GetReports(obj.Chapter), "") as ReportTemplate;
                        if (template != null)
                        {
                            // With one selected object, the template's report runs with that
                            // object as MainObject, and the resulting Document is stored if there
                            // is one. With several objects, API.CreateComplect builds one document
                            // for the whole selection from this template.
                            if (dbsel.Count == 1)
                            {
                                BaseReport report = reportManager.GetReport(template.ObjectId) as BaseReport;
                                if (report != null)
                                {
                                    report.MainObject = obj;
                                    reportManager.CreateReport(report);
                                    if (report.Document != null)
                                        DatabaseHelper.Connector.CreateRow(report.Document, false);
                                }
                            }
                            else
                            {
                                Document res = API.CreateComplect(null, null, new ObjectBaseList(dbsel), new string[] { template.Name });
                                if ( res != null)
                                    DatabaseHelper.Connector.CreateRow(res, false);
                            }
                        }
                    }

                    // Returns true for this command even when nothing was selected or created.
                    // Other command names return false.
                    return true;
            }
            return false;
        }

        public string PluginName
        {
            get
            {
                return "Плагин создания отчетов";
            }
        }

        public object OptionsObject
        {
            get
            {
                // Loaded once and cached. When BasePluginOptions.Load returns null, defaults are
                // used, and Plugin is set in both cases.
                if (options == null)
                {
                    options = (ReportnPluginOptions)BasePluginOptions.Load(this);
                    if (options == null)
                        options = new ReportnPluginOptions();
                    options.Plugin = this;
                }
                return options;
            }
        }

        public Type OptionsType
        {
            get { return typeof(ReportnPluginOptions); }
        }

        public override string ToString()
        {
            return PluginName;
        }

        #endregion

        #region ICommandManager Members

        bool ICommandManager.Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "ReportPlugin.CreateReport":
                    // The command is kept hidden, while Enabled tracks whether the active window
                    // exposes a selection.
                    sender.Visible = false;
                    bool vis = ServiceManager.Instance.ActiveDocumentWindow is IDBObjectSelected;
                    sender.Enabled = vis;
                    return true;
            }
            return false;
        }

        #endregion

        #region ICommandManager Members
        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        #endregion





        #region IDocumentEditor Members
        List<string> IDocumentEditor.Extensions
        {
            get
            {
                // A new list is built on each read with the single extension ".drep", the same
                // literal BaseReport checks to choose its task-based path.
                List<string> _extensions = new List<string>();
                _extensions.Add(".drep");
                return _extensions;
            }
        }

        IViewer IDocumentEditor.OpenDocument(Document doc, bool edit)
        {
            QuadeDor.PreviewControl view = new QuadeDor.PreviewControl();
            // The stored document is copied into a stream and parsed into a DocumentItem. The
            // preview keeps both the item and its Document.
            IxsafenStream ms = new IxsafenStream();
            doc.CopyToStream(ms);
            DocumentItem item = DocumentItem.Load(ms);

            view.Document = item;
            view.DocumentObject = doc;
            API.AddDocument(view);
            return view;
        }

        public void OpenReport(DocumentItem docItem, Document doc, bool edit)
        {
            // When called off the UI thread, Invoke reruns this method synchronously on the main
            // form's thread.
            if (ServiceManager.Instance.MainForm.InvokeRequired)
            {
                ServiceManager.Instance.MainForm.Invoke((MethodInvoker)delegate
                {
                    OpenReport(docItem, doc, edit);
                });
            }
            else
            {
                QuadeDor.PreviewControl view = new QuadeDor.PreviewControl();
                IxsafenStream ms = new IxsafenStream();
                if (doc != null)
                    doc.CopyToStream(ms);
                // A DocumentItem passed in is shown as it is. Only when docItem is null is it
                // loaded from the Document's stream.
                if (docItem == null)
                {
                    docItem = DocumentItem.Load(ms);
                }
                view.Document = docItem;
                view.DocumentObject = doc;
                API.AddDocument(view);
            }
        }

        /// <summary>
        /// Saving does nothing in this editor.
        /// </summary>
        void IDocumentEditor.Save(Document doc)
        {
        }

        IViewer IDocumentEditor.OpenDocument(System.IO.Stream document, bool edit)
        {
            QuadeDor.PreviewControl view = new QuadeDor.PreviewControl();
            DocumentItem item = DocumentItem.Load(document);
            view.Document = item;
            // A preview opened from a raw stream has no backing Document.
            view.DocumentObject = null;
            API.AddDocument(view);
            return view;
        }
        #endregion


        void IDocumentEditor.Print(Document doc, bool showPrintDialog, short copies = 1)
        {
            DocumentItem doci = null;
            // A ReportDocument's in-memory ReportItem is printed directly when present. Otherwise
            // the item is loaded from the document's stream.
            if (doc is ReportDocument)
            {
                doci = (doc as ReportDocument).ReportItem as DocumentItem;
            }
            if (doci == null)
            {
                IxsafenStream ms = new IxsafenStream();
                doc.CopyToStream(ms);
                doci = DocumentItem.Load(ms);

            }
            doci.Print(showPrintDialog, copies);
        }
    }
}
