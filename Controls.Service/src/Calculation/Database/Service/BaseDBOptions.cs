/*
 * Base class for option sets that are stored through IUserPropertiesService as one XML string
 * under SettingsKey, rather than in the options file. Subclasses fill and read the XmlDocument in
 * the virtual Save(XmlDocument) and Load(XmlDocument) hooks, and copy their values in CopyParams.
 * Save() and Load() wrap those hooks in conversion to and from text. IsDBOptions returns true, and
 * Options uses that to send this branch to Save() and Load() instead of its shared document.
 */
using System;
using Calculation.Service;
using System.Xml;
using Calculation.Interfaces;
using Service;
using System.IO;
using System.ComponentModel;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Опции связанные с настройками БД напрямую
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BaseDBOptions : IOptions, IDBOptions, ICloneable
    {
        #region IOptions Members

        public virtual void Save(System.Xml.XmlDocument doc)
        {

        }

        public virtual void Load(System.Xml.XmlDocument doc)
        {

        }
        [Browsable(false)]
        public bool IsDBOptions
        {
            get { return true; }
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Activator needs a public parameterless constructor on the runtime subclass; the new
            // instance then takes its values from this one through the subclass's CopyParams
            // override.
            BaseDBOptions opts = Activator.CreateInstance(GetType()) as BaseDBOptions;
            opts.CopyParams(this);
            return opts;

        }
        protected virtual void CopyParams(BaseDBOptions opts)
        {

        }

        #endregion

        #region IDBOptions Members

        public void Save()
        {

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            Save(doc);
            IUserPropertiesService propertyService = ServiceProvider.GetService(typeof(IUserPropertiesService)) as IUserPropertiesService;
            // Save(doc) has already run at this point, so subclass code executes even when no
            // service is registered and nothing gets stored.
            if (propertyService == null)
                    return;
            IxsafenStream stream = new IxsafenStream();
            doc.Save(stream);
            StreamReader sr = new StreamReader(stream);
            // The stream is rewound after doc.Save wrote into it, so the reader starts from the
            // beginning of the XML text.
            stream.Position = 0;
            string data = sr.ReadToEnd();
            propertyService.SetProperty(0, SettingsKey, data);
        }


        public void Load()
        {
            XmlDocument doc = new XmlDocument();
            IUserPropertiesService propertyService = ServiceProvider.GetService(typeof(IUserPropertiesService)) as IUserPropertiesService;
            if (propertyService == null)
                return;
            var data = propertyService.GetProperty(0, SettingsKey);
            IxsafenStream ms = new IxsafenStream();
            StreamWriter sw = new StreamWriter(ms);
            sw.Write(data);
            sw.Flush();
            ms.Position = 0;
            // Nothing is parsed when writing the stored text produced no bytes, so the current
            // values stay as they are.
            if (ms.Length != 0)
            {
                // Parse errors and exceptions from the subclass Load are swallowed; any values the
                // subclass set before the failure remain.
                try
                {
                    doc.Load(ms);
                    Load(doc);
                }
                catch
                {
                }
            }
        }


        [Browsable(false)]
        public virtual IDBOptions Parent { get { return null; } }

        #endregion

        /// <summary>
        /// Virtual so a subclass can supply the property key under which its XML is stored and
        /// read.
        /// </summary>
        [Browsable(false)]
        public virtual string SettingsKey
        {
            get { return ""; }
        }
    }
}
