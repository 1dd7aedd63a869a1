/*
 * Holds the compile settings of a report template (a script string, a dictionary of named
 * variables and a list of assembly references) and serializes them to XML by hand through
 * IXmlSerializable. Two static lists drive the reference cleanup in ReportTemplate.ReportOptions:
 * GetSystemReferences names references to add when they are not present, and GetRemovedReferences
 * names ones to take out. In XML the script is an attribute of the wrapper element, each variable
 * is a Variables element whose namespace URI holds the key, and each reference is a References
 * element. ReadXml and WriteXml run the attribute step before the element step, and the virtual
 * steps let subclasses add their own.
 */
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;

namespace Reports.Plugin.Server
{
    public class ReportTemplateOptions : IXmlSerializable
    {
        #region methods
        /// <summary>
        /// Builds a new list on each call, so callers may change it freely. Plain names refer to
        /// platform assemblies; entries with the %ProgramPath% prefix are kept as written, and
        /// nothing here expands the token. System.Core.dll and Microsoft.CSharp.dll appear here as
        /// well as in the explicit checks in ReportTemplate.ReportOptions, so either path adds
        /// them.
        /// </summary>
        public static List<string> GetSystemReferences()
        {
            List<string> lstRef = new List<string>();

            lstRef.Add("System.dll");  
            lstRef.Add("System.Windows.Forms.dll");  
            lstRef.Add("System.Drawing.dll");
            lstRef.Add("System.Xml.dll");
			lstRef.Add("%ProgramPath%Controls.dll");
			lstRef.Add("%ProgramPath%Controls.Service.dll");
			lstRef.Add("%ProgramPath%Database.dll");
			lstRef.Add("%ProgramPath%Interfaces.dll");
			lstRef.Add("%ProgramPath%Service.dll");
			lstRef.Add("%ProgramPath%BaseControls.dll");
            lstRef.Add("System.Core.dll");
            lstRef.Add("Microsoft.CSharp.dll");


            lstRef.Add("%ProgramPath%DevExpress.dll");
            return lstRef;
        }

        /// <summary>
        /// Returns a new list of entries that ReportTemplate.ReportOptions removes from the options
        /// on every read. Matching uses List.Contains with string equality, so only an exact,
        /// case-sensitive entry is removed. The file names come in blocks that repeat one set of
        /// component names for several releases.
        /// </summary>
        public static List<string> GetRemovedReferences()
        {
            List<string> lstRef = new List<string>();
            lstRef.Add("%ProgramPath%WeifenLuo.WinFormsUI.Docking.dll");
            lstRef.Add("%ProgramPath%DevExpress.Charts.v11.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Data.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.Design.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.Printing.v11.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.RichEdit.v11.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Utils.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.UI.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Printing.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v11.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v11.1.dll");

            // This block and the later ones also list an XtraPrinting assembly that the first
            // block does not.
            lstRef.Add("%ProgramPath%DevExpress.Charts.v11.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Data.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.Design.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.Printing.v11.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraPrinting.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.RichEdit.v11.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Utils.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.UI.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Printing.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v11.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v11.2.dll");

            lstRef.Add("%ProgramPath%DevExpress.Charts.v15.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Data.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.Design.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.Printing.v15.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraPrinting.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.RichEdit.v15.1.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Utils.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.UI.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v15.1.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v15.1.dll");
            lstRef.Add("%ProgramPath%DevExpress.Charts.v15.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Data.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.Design.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.Printing.v15.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraPrinting.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.RichEdit.v15.2.Core.dll");
            lstRef.Add("%ProgramPath%DevExpress.Utils.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraBars.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.UI.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraEditors.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraGrid.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraLayout.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraNavBar.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.Extensions.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v15.2.Design.dll");
            lstRef.Add("%ProgramPath%DevExpress.XtraTreeList.v15.2.dll");

            return lstRef;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The key is the variable name, written as the namespace URI of its element; the value is
        /// plain text.
        /// </summary>
        private Dictionary<string, string> variables = new Dictionary<string, string>();

        public Dictionary<string, string> Variables
        {
            get { return variables; }
            set { variables = value; }
        }

        /// <summary>
        /// Entries keep the order in which they were added and may repeat; ReadElement appends them
        /// in document order.
        /// </summary>
        private List<string> references = new List<string>();
        public List<string> References
        {
            get { return references; }
            set { references = value; }
        }

        /// <summary>
        /// Starts empty but becomes null after ReadXml when the wrapper has no Script attribute,
        /// since XmlReader.GetAttribute returns null then.
        /// </summary>
        private string script = string.Empty;
        public string Script
        {
            get { return script; }
            set { script = value; }
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Чтение в XML
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Attributes must be read first, while the reader is still on the wrapper element;
            // ReadElements then moves past it.
            ReadAttributes(reader);
            ReadElements(reader);
        }

        /// <summary>
        /// Запись в XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // Attributes must come before child elements, because XmlWriter accepts attributes
            // only while the start tag is open. The caller opens the wrapper element before this
            // call and closes it afterwards, as ReportTemplate.WriteElements does.
            WriteAttributes(writer);
            WriteElements(writer);
        }

        #endregion

        #region Overridable IXmlSerializable Implementations

        public virtual XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// Чтение атрибутов в наследниках
        /// </summary>
        /// <param name="reader"></param>
        public virtual void ReadAttributes(XmlReader reader)
        {
            // Overwrites Script with null when the attribute is absent.
            this.Script = reader.GetAttribute("Script");
        }

        /// <summary>
        /// Чтение в дочерних наследниках
        /// </summary>
        /// <param name="reader"></param>
        public void ReadElements(XmlReader reader)
        {
            // An empty wrapper element holds no children and is consumed as it stands.
            if (!reader.IsEmptyElement)
            {
                // Moves from the wrapper start tag to its first child.
                reader.ReadStartElement();
                // Each ReadElement call must move past its element, an empty one too, so that the
                // loop moves forward; an element it does not know is skipped.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    ReadElement(reader);
                }

                // The loop ends at the first node that is not an element; only an end tag is
                // consumed here.
                if (reader.NodeType == XmlNodeType.EndElement)
                    reader.ReadEndElement();

            }
            else
                reader.ReadStartElement();
        }

        /// <summary>
        /// Запись атрибутов в наследниках
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteAttributes(XmlWriter writer)
        {
            // Writes Script as an attribute of the wrapper element that the caller opened.
            writer.WriteAttributeString("Script", Script);
        }

        /// <summary>
        /// Запись в дочерних наследниках
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteElements(XmlWriter writer)
        {
            // Each variable becomes an element named Variables in the namespace given by its key,
            // with the value as text. Example: key Period and value 12 produce a Variables element
            // in namespace Period containing 12, and ReadElement restores the pair from
            // NamespaceURI and the text.
            foreach (KeyValuePair<string, string> kvp in Variables)
            {
                writer.WriteElementString("Variables", kvp.Key, kvp.Value);    
            }

            foreach (string refer in References)
            {
                // Writes one References element per entry in list order, so duplicates are written
                // and read back as duplicates.
                writer.WriteElementString("References", refer);
            }
        }

        /// <summary>
        /// Чтение элемента в наследниках
        /// </summary>
        /// <param name="reader"></param>
        public virtual void ReadElement(XmlReader reader)
        {
            // Dispatches on the local name only, because the namespace of a Variables element
            // carries its key.
            switch (reader.LocalName)
            {
                case "Variables":
                    // NamespaceURI is read before ReadElementString moves the reader past the
                    // element. Dictionary.Add throws ArgumentException when two Variables elements
                    // share a namespace, since keys must be unique.
                    Variables.Add(reader.NamespaceURI, reader.ReadElementString());
                    break;
                case "References":
                    // ReadElementString consumes the whole element, which keeps the ReadElements
                    // loop advancing.
                    References.Add(reader.ReadElementString());
                    break;
                default:
                    // Skip moves past an unknown element together with its children.
                    reader.Skip();
                    break;
            }
        }
        #endregion
    }
}
