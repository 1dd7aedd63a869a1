/*
 * Keeps the application's option sections in the Branchs dictionary, keyed by name, and loads or
 * saves them together. File-based sections read and write one shared XmlDocument, backed by a
 * per-user or shared XML file under ApplicationOptions.DataPath. Sections whose IsDBOptions is
 * true go through IDBOptions.Save and Load instead. A lazily created static Instance loads through
 * SerializeHelper and falls back to LoadDefault. SaveToXml rereads the file before the branches
 * write, so elements that no branch writes are kept.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Calculation.Interfaces;
using System.Xml.Serialization;
using Calculation.Service;
using System.IO;
using Service;
namespace Calculation.Service
{
    public class Options : ISerialize, ICloneable, IOptionsService
    {
        XmlDocument doc = null;
        public XmlDocument Doc
        {
            get
            {
                // The document is built once and cached. A missing or unparsable file gives an
                // empty document with an Options root, so branch Save and Load calls find the root
                // element they expect.
                if (doc == null)
                {
                    try
                    {
                        doc = new XmlDocument();
                        
                        // A normal installed machine uses a per-user file named optionsnew_ plus
                        // the Windows user name plus .xml; client machines and uninstalled runs
                        // share optionsnew.xml.
                        string filename = ApplicationOptions.DataPath + "optionsnew_" + Environment.UserName + ".xml";
                        if (IsClientMachine || !IsInstalled)
                            filename = ApplicationOptions.DataPath + "optionsnew.xml";
                    LogManager.Add("Загрузка настроек из файла " + filename, false);

                    FileInfo fi = new FileInfo(filename);
                    if (!fi.Exists)
                    {
                        doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                        doc.AppendChild(doc.CreateElement("Options"));
                    }
                    else
                    {
                        try
                        {
                                doc.Load(filename);
                        }
                        catch
                        {
                            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                            doc.AppendChild(doc.CreateElement("Options"));
                        }
                    }

                    }
                    catch (Exception ex)
                    {
                        // Only the message is logged. doc stays non-null, so later reads return
                        // this possibly incomplete document without another attempt.
                        LogManager.Add("ОШИБКА ЗАГРУЗКИ НАСТРОЕК " + ex.Message, false);
                    }
                }
                return doc;
            }
        }
        static Options instance;

        public static Options Instance
        {
            get
            {
                if (instance == null)
                {
                    // Created on first access with loading enabled; the setter lets a caller
                    // replace the shared instance.
                    instance = new Options(true);
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// XmlSerializer skips this dictionary, so sections are persisted only through their own
        /// Save and Load, not through SerializeHelper.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, object> Branchs = new Dictionary<string, object>();

        ViewOptions viewOptions;
        /// <summary>
        /// Registers the three built-in sections with fresh defaults; Clone relies on this before
        /// it overwrites them.
        /// </summary>
        public Options()
        {
            Branchs["ViewOptions"] = new ViewOptions();
            Branchs["ConnectOptions"] = new ConnectOptions();
            Branchs["CameraOptions"] = new CameraOptions();
        }
        /// <summary>
        /// This constructor does not run the parameterless one, so Branchs starts empty. With load
        /// false it stays empty, and the typed section properties then throw KeyNotFoundException.
        /// </summary>
        public Options(bool load)
        {
            if (load)
            {
                // A null result means the options file was not found, so defaults are used instead
                // of the loaded values.
                Options opts = SerializeHelper.LoadFromXml(new Options()) as Options;
                if (opts != null)
                    this.CopyParams(opts);
                else
                {
                    LoadDefault();
                }
            }
        }

        public event EventHandler Changed;

        public void OnChanged()
        {
            if (Changed != null)
            Changed(this, EventArgs.Empty);
        }

        private void CopyParams(Options opts)
        {

            // Each value must implement ICloneable. Entries are replaced key by key, so keys that
            // exist only in this dictionary are kept.
            foreach (KeyValuePair<string, object> pair in opts.Branchs)
            {
                object newpair = (pair.Value as ICloneable).Clone();
                Branchs[pair.Key] = newpair;
            }
        }
        public void LoadDefault()
        {
            // Replaces the built-in sections with fresh instances. Branches added through
            // AddBranch stay untouched.
            Branchs["ViewOptions"] = new ViewOptions();
            viewOptions = null;
            Branchs["ConnectOptions"] = new ConnectOptions();
            Branchs["CameraOptions"] = new CameraOptions();

            // ViewOptions is cached after its first read, so the cache is cleared above when this
            // method replaces the branch.
            ViewOptions.LoadDefault();
            ConnectOptions.LoadDefault();
        }
        #region ICloneable Members

        public object Clone()
        {
            // The new instance starts with the three default sections, which CopyParams then
            // replaces with clones of this object's branches.
            Options opts = new Options();
            opts.CopyParams(this);
            return opts;
        }

        #endregion

        /// <summary>
        /// Replaces any branch with the same name. File-based options are filled from Doc at once;
        /// database options wait for LoadDBOptions or LoadFromXml.
        /// </summary>
        public void AddBranch(string name, IOptions option)
        {
            Branchs[name] = option;
            if (!option.IsDBOptions)
                option.Load(this.Doc);
        }
        /// <summary>
        /// Если ветка является дб опцией то сохраняет или загужает параметры напрямую в бд
        /// </summary>
        public void LoadDBOptions()
        {
            IUserPropertiesService service = ServiceProvider.GetService(typeof(IUserPropertiesService)) as IUserPropertiesService;
            // Without a registered user properties service no section is loaded, so database
            // options keep their current values.
            if (service == null)
                return;
            foreach (KeyValuePair<string, object> pair in Branchs)
            {

                // Each value is treated as IOptions; only branches reporting IsDBOptions are
                // loaded here.
                IOptions option = pair.Value as IOptions;
                if (option.IsDBOptions)
                    (option as IDBOptions).Load();
            }
        }

        #region static часть
        public static bool IsServer
        {
            get { return ApplicationOptions.IsServer; }
            set { ApplicationOptions.IsServer = value; }
        }

        public static bool IsClientMachine
        {
            get
            {
                return ApplicationOptions.IsClientMachine;
            }
        }

        public static bool IsInstalled
        {
            get
            {
                return ApplicationOptions.IsInstalled;
            }
        }

        /// <summary>
        /// Loads every branch from its source, then returns null when the options file does not
        /// exist. In that case the branches have already been read from the empty default document,
        /// and the null tells the constructor to use defaults.
        /// </summary>
        public object LoadFromXml()
        {
            string filename = ApplicationOptions.DataPath + "optionsnew_" + Environment.UserName + ".xml";
            if (IsClientMachine || !IsInstalled)
                filename = ApplicationOptions.DataPath + "optionsnew.xml";
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            foreach (KeyValuePair<string, object> pair in Branchs)
            {
                
                IOptions option = pair.Value as IOptions;
                if (option.IsDBOptions)
                    (option as IDBOptions).Load();
                else
                    option.Load(this.Doc);
            }
            if (!fi.Exists)
                return null;
            else
                return this;
        }

        /// <summary>
        /// Returns true whenever it finishes; errors from a database branch Save or from writing
        /// the file propagate to the caller.
        /// </summary>
        public bool SaveToXml()
        {
            string filename = ApplicationOptions.DataPath + "optionsnew_" + Environment.UserName + ".xml";
            if (IsClientMachine || !IsInstalled)
            {
                filename = ApplicationOptions.DataPath + "optionsnew.xml";
            }
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            if (!fi.Exists)
            {
                // Without a file, the cached document is discarded, so only what the branches
                // write below reaches the new file.
                doc = new XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                doc.AppendChild(doc.CreateElement("Options"));
            }
            else
            {
                try
                {
                    // Rereads the existing file into the cached document, so content written by
                    // other processes or sections is kept and each branch then overwrites only its
                    // own elements.
                    Doc.Load(filename);
                }
                catch (Exception ex)
                {
                    LogManager.Add("ОШИБКА СОХРАНЕНИЯ НАСТРОЕК " + ex.Message, false);
                    doc = new XmlDocument();
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                    doc.AppendChild(doc.CreateElement("Options"));


                }
            }

            foreach (KeyValuePair<string, object> pair in Branchs)
            {
                IOptions option = pair.Value as IOptions;
                if (option.IsDBOptions)
                    (option as IDBOptions).Save();
                else
                    option.Save(Doc);
                
            }
            //Запись в файл
            Doc.Save(filename);
            return true;
        }
        #endregion

        public ViewOptions ViewOptions
        {
            get {
                // The section is cached on first read. ConnectOptions and CameraOptions look it up
                // in the dictionary on every call.
                if (viewOptions == null)
                    viewOptions = Branchs["ViewOptions"] as ViewOptions;
                return viewOptions; 
            }
        }
        public ConnectOptions ConnectOptions
        {
            get { return Branchs["ConnectOptions"] as ConnectOptions; }
        }
        public CameraOptions CameraOptions
        {
            get { return Branchs["CameraOptions"] as CameraOptions; }
        }
        #region ISerialize Members

            /// <summary>
            /// These overloads hand the whole object to SerializeHelper with the Options type, and
            /// the load overloads return null when the result is not an Options.
            /// </summary>
            public bool SaveToXml(string filename)
            {
                return SerializeHelper.Save(filename, typeof(Options), this);
            }

            public object LoadFromXml(string filename)
            {
                return SerializeHelper.Load(filename, typeof(Options)) as Options;
            }

            public bool SaveToXml(System.IO.Stream stream)
            {
                return SerializeHelper.Save(stream, this);
            }

            public object LoadFromXml(System.IO.Stream stream)
            {
                return SerializeHelper.Load(stream, typeof(Options)) as Options;
            }

        #endregion
	}
}
