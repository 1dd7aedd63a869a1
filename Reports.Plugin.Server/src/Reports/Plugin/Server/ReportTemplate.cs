/*
 * Models a report template: a stored document with a binary design script body, a chapter name and
 * a set of options (script, variables and assembly references). It asks a registered
 * IReportBuilder to build a report type from itself. The script body and options load lazily from
 * named binary properties on first access and are cached in fields. DBSave writes those fields
 * back, so values that were never loaded are not rewritten. The same three values also round-trip
 * through XML, as a ReportChapter attribute plus DesignScriptBody and ReportOptions child
 * elements, and every read of ReportOptions normalizes the reference list before returning it.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;

using Calculation.Interfaces;
using Calculation.Database;
using Service;


namespace Reports.Plugin.Server
{
    public class ReportTemplate : Document, IType, IUserSaveLoad, IRemotableType
    {
        #region Constructor
        protected ReportTemplate()
            : base()
        {
        }

        static ReportTemplate()
        {
            if (_descrs == null) _descrs = TypeDescriptor.GetProperties(typeof(ReportTemplate));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resolves the builder from ServiceProvider on each call and hands it this template; the
        /// builder decides whether a type or an error message comes back.
        /// </summary>
        public Type CreateReportType(out String lcErrorMsg)
        {
            IReportBuilder lcReportBuilder = ServiceProvider.GetService<IReportBuilder>();
            return lcReportBuilder.CreateReportType(this, out lcErrorMsg);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns false for every instance, so templates are marked as not versionable.
        /// </summary>
        public override Boolean Versionable
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IType Members
        /// <summary>
        /// Explicit interface member that returns the static TypeId, the same number InitPlugin
        /// passes to DataTypes.AddType.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return TypeId;
            }
        }
        public static int TypeId
        {
            get { return 9101; }
        }
        #endregion

        public const String TypeName = "ReportTempType";


        #region Prop
        /// <summary>
        /// Filled once by the static constructor and shared by every template instance.
        /// </summary>
        private static PropertyDescriptorCollection _descrs = null;
        protected override PropertyDescriptorCollection Descriptors
        {
            get
            {
                return _descrs;
            }
        }

        protected override bool SaveInDatabase { get { return true; } }



        public const String Options = "ReportTemplateOptions";

        /// <summary>
        /// Null means not loaded yet, so the getter queries the connector again; a value that is
        /// not stored is looked up on each read.
        /// </summary>
        private Byte[] designScriptBody = null;
        [Browsable(false)]
        public Byte[] DesignScriptBody
        {
            get
            {
                if (designScriptBody == null)
                {
                    // Only a BinaryProperty result is used; any other result leaves the field
                    // null.
                    BinaryProperty lcBinaryProperty = Connector.LoadProperty(this, "DesignScriptBody", this.ObjectType) as BinaryProperty;
                    if (lcBinaryProperty != null)
                        designScriptBody = lcBinaryProperty.DataValue;
                }
                return designScriptBody;
            }
            set
            {
                // Setting null makes the next read go back to the database.
                designScriptBody = value;
            }
        }

        private String reportChapter = "";
        [DisplayName("Раздел")]
        [Description("Раздел для которого можно создавать отчет")]
        [Category("Настройки отчета")]
        public String ReportChapter
        {
            get
            {
                // The field can become null through ReadAttributes when the XML has no
                // ReportChapter attribute; callers still get an empty string.
                if (reportChapter == null)
                    return "";
                return reportChapter;
            }
            set
            {
                reportChapter = value;
            }
        }

        /// <summary>
        /// Cached options. The field stays null until the getter or ReadElement fills it, and
        /// DBSave and WriteElements skip it while it is null.
        /// </summary>
        private ReportTemplateOptions options = null;
        [Browsable(false)]
        public ReportTemplateOptions ReportOptions
        {
            get
            {
                if (options == null)
                {

                    BinaryProperty lcBinaryProperty = Connector.LoadProperty(this, "ReportOptions", this.ObjectType) as BinaryProperty;
                    if (lcBinaryProperty != null)
                    {
                        // The stored bytes are wrapped in a stream and deserialized with
                        // SerializeHelper into a ReportTemplateOptions.
                        Service.IxsafenStream lcOptionStream = new IxsafenStream(lcBinaryProperty.DataValue);
                        options = (ReportTemplateOptions)SerializeHelper.Load(lcOptionStream, typeof(ReportTemplateOptions));
                    }
                    else
                        options = new ReportTemplateOptions();
                    
                    
                }
                // The normalization below runs on every read, not only after loading, and changes
                // the cached object in place, so a later DBSave stores the adjusted list.
                // List.Remove drops only the first match, so a duplicated entry keeps one copy.
                if(options.References.Contains("%ProgramPath%IxsafenNavigator.dll"))
                {
                    options.References.Remove("%ProgramPath%IxsafenNavigator.dll");
                }
                if (options.References.Contains("%ProgramPath%IxsafenToolkit.dll"))
                {
                    options.References.Remove("%ProgramPath%IxsafenToolkit.dll");
                }

                // Example: a stored list holding only System.dll gains System.Core.dll and
                // Microsoft.CSharp.dll here, then the remaining system references in
                // GetSystemReferences order.
                if (!options.References.Contains("System.Core.dll"))
                    options.References.Add("System.Core.dll");

                if (!options.References.Contains("Microsoft.CSharp.dll"))
                    options.References.Add("Microsoft.CSharp.dll");

                // Удаляем устаревшие ссылки
                List<String> lstRefremove = ReportTemplateOptions.GetRemovedReferences();
                // Each listed entry is taken out at most once per read, by exact string match.
                foreach (String r in lstRefremove)
                {
                    if (options.References.Contains(r))
                        options.References.Remove(r);
                }

                // Missing system references are appended at the end; entries already present keep
                // their position.
                List<String> lstReferences = ReportTemplateOptions.GetSystemReferences();
                foreach (String s in lstReferences)
                {
                    if (!options.References.Contains(s))
                        options.References.Add(s);
                }
                    


                return options;
            }
            set
            {
                options = value;
            }
        }



        #endregion

        #region Методы

        /// <summary>
        /// Saves the base document first, then the cached fields as named properties on the same
        /// connector. The script body is saved only when it is non-null and non-empty, the options
        /// only when cached, and the chapter on every save.
        /// </summary>
        public override void DBSave(IDatabaseConnector connector)
        {
            base.DBSave(connector);

            if (designScriptBody != null && designScriptBody.Length > 0)
            { 
                BinaryProperty bodyProp = new BinaryProperty();
                bodyProp.Name = "DesignScriptBody";
                bodyProp.DataValue = designScriptBody;
                bodyProp.Parent = this;
                connector.SaveProperty(bodyProp);
            }

            if (options != null)
            {
                BinaryProperty lcBinOptions = new BinaryProperty();

                lcBinOptions.Name = "ReportOptions";
                // The options are serialized into a fresh stream. The stream is rewound to zero
                // before its whole length is copied into the byte array stored as the property
                // value.
                IxsafenStream lcOptionStream = new IxsafenStream();
                SerializeHelper.Save(lcOptionStream, options);
                Byte[] lcOptBytes = new Byte[lcOptionStream.Length];
                lcOptionStream.Position = 0;
                lcOptionStream.Read(lcOptBytes, 0, (Int32)lcOptionStream.Length);
                lcBinOptions.DataValue = lcOptBytes;
                
                lcBinOptions.Parent = this;
                connector.SaveProperty(lcBinOptions);
            }

            // Сохраняем раздел для которого созадется отчет
            StringProperty lcReportChapter = new StringProperty();
            lcReportChapter.Name = "ReportChapter";
            // Uses the property, so a null field is saved as an empty string.
            lcReportChapter.StringValue = ReportChapter;
            lcReportChapter.Parent = this;
            connector.SaveProperty(lcReportChapter);
        }

        /// <summary>
        /// This override reads the chapter before calling the base load; the script body and option
        /// getters fetch their own values on first access.
        /// </summary>
        public override void DBLoad(IDatabaseConnector connector)
        { 
            StringProperty lcReportChapter = Connector.LoadProperty(this, "ReportChapter", this.ObjectType) as StringProperty;
            if (lcReportChapter != null)
                ReportChapter = lcReportChapter.StringValue;
            
            base.DBLoad(connector);
        }

        /// <summary>
        /// Writes ReportChapter before the base attributes; an empty chapter is written as an empty
        /// attribute.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("ReportChapter", ReportChapter);
            base.WriteAttributes(writer);
        }

        /// <summary>
        /// Child elements mirror ReadElement: the script body as Base64 text, and the options
        /// inside a ReportOptions element whose contents ReportTemplateOptions writes. The fields
        /// are used directly, so values never loaded from the database are not written.
        /// </summary>
        public override void WriteElements(XmlWriter writer)
        {
            if (designScriptBody != null)
                writer.WriteElementString("DesignScriptBody", Convert.ToBase64String(designScriptBody));
            if (options != null)
            {
                writer.WriteStartElement("ReportOptions");
                options.WriteXml(writer);
                writer.WriteEndElement();
            }

            base.WriteElements(writer);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            // GetAttribute returns null for an absent attribute; the ReportChapter getter turns
            // that into an empty string.
            ReportChapter = reader.GetAttribute("ReportChapter");

            base.ReadAttributes(reader);
        }

        public override void ReadElement(XmlReader reader)
        {
            // Called for each child element; names not handled here go to the base class.
            switch (reader.LocalName)
            {
                case "DesignScriptBody":
                    String lcDesignScriptBody = reader.ReadElementString();
                    // Convert.FromBase64String throws FormatException on text that is not Base64.
                    // An empty element yields an empty array, which DBSave then skips.
                    DesignScriptBody = Convert.FromBase64String(lcDesignScriptBody);
                    break;
                case "ReportOptions":
                    // A fresh options object is filled from the element and stored in the field,
                    // so it is not normalized until ReportOptions is next read.
                    options = new ReportTemplateOptions();
                    options.ReadXml(reader);
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        /// <summary>
        /// Falls back to a fixed caption when the template has no name.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.Name))
                return this.Name;
            return "Шаблон";
        }

        #endregion

        #region IRemotableType Members

        /// <summary>
        /// Always true, so templates are marked for XML transfer through IRemotableType.
        /// </summary>
        bool Calculation.Database.IRemotableType.SaveAsXml
        {
            get { return true; }
        }
        #endregion
    }

    /// <summary>
    /// Service contract that CreateReportType resolves from ServiceProvider. An implementation
    /// turns a template into a Type and reports problems through lcErrorMsg.
    /// </summary>
    public interface IReportBuilder
    {
        Type CreateReportType(ReportTemplate template, out string lcErrorMsg);
    }
}
