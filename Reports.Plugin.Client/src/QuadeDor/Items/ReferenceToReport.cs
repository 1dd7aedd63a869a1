/*
 * Adds navigation to another report, found by template name, to the base reference. Report loads
 * the template through the database API on first use and keeps it. Execute runs the BeforeExecute
 * script with this reference and the report, runs the report with auto-creation turned off, builds
 * a document from it, and makes that document the only next document of the owner's document
 * control before moving to it. ReportName is saved as an XML attribute and copied on clone.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Calculation.Database;
using Reports.Plugin;
using QuadeDor.UI;
using QuadeDor.Designer;
using QuadeDor.Types;

namespace QuadeDor.Items
{
    public class ReferenceToReport : ReferenceBase
    {
        #region Поля

        private string reportName;
        private BaseReport report;
        
        #endregion

        #region Свойства
        [DisplayName("Шаблон отчета")]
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
        #endregion

        #region Методы


        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("ReportName", ReportName);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string tmp = reader.GetAttribute("ReportName");
            ReportName = tmp;
        }

        public override string ToString()
        {
            return "Ссылка на отчет";
        }

        [Browsable(false)]
        public BaseReport Report
        {
            get
            {
                // A result that is not a BaseReport leaves the field null, so the lookup is
                // repeated on the next access.
                if (report == null)
                    report = Calculation.Database.API.GetReport(this.ReportName) as BaseReport;
                return report;
            }
        }
        
        public override void Execute()
        {
            Type docType = Owner.Document.Report.GetType();
            if (BeforeExecute != string.Empty)
            {
                // Reading Report here loads the template before the script sees it.
                Owner.Document.Report.ExecuteMethod(BeforeExecute, new object[] { this, Report });
            }
            if (Report == null)
                return;
            ReportCreator rc = new ReportCreator();
            // Auto-creation is turned off before the report runs, and the ReportCreator call that
            // follows builds the document.
            Report.AutoCreate = false;
            ((Calculation.Database.IReport)Report).Execute();
            DocumentItem doc = rc.CreateReport(Report, false);
            if (doc != null)
            {
                // Requires the owner document's ItemUI to be a DocumentUI.
                DocumentItemControl dic = (Owner.Document.ItemUI as DocumentUI).DocumentControl;
                // Clearing first leaves the new document as the only entry before NextDocument
                // moves to it.
                dic.NextDocuments.Clear();
                dic.NextDocuments.Add(doc);
                dic.NextDocument();
            }
        }


        protected override void CopyParams(ReferenceBase source)
        {
            ReportName = (source as ReferenceToReport).ReportName;
            base.CopyParams(source);
        }

        #endregion
    }
}
