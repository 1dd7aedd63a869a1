/*
 * Keeps an XML record of an installation (installed files, program files, named properties and
 * feature flags) under a single log root element. The constructor runs Load, which reads the file,
 * falls back to its backup, or builds an empty dated document. It also caches the section nodes
 * that every other method reads and writes, so all changes stay in memory until SaveLog writes
 * them out. Prepare followed by AddFileToLog calls leaves deleted="true" only on file entries that
 * were not added again in the current pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace Setup
{
    class SetupLog
    {
        /// <summary>
        /// Shared instance slot that is filled from outside; the constructor does not assign it.
        /// </summary>
        static SetupLog instance = null;

        internal static SetupLog Instance
        {
            get { return SetupLog.instance; }
            set { SetupLog.instance = value; }
        }

        /// <summary>
        /// Set only when a new log is created; after loading an existing file it keeps its default
        /// value.
        /// </summary>
        public DateTime dateTime;

        XmlDocument doc;

        XmlNode programFilesNode;

        XmlNode applicationNode;

        XmlNode propertyNode;

        XmlNode featureNode;

        XmlNode logNode;

        public string name;

        /// <summary>
        /// Marks every recorded file as deleted so that later AddFileToLog calls can clear the flag
        /// on files still present.
        /// </summary>
        public void Prepare()
        {
            XmlNodeList nodes = applicationNode.SelectNodes("file");
            foreach (XmlNode node in nodes)
            {
                // Entries written without the attribute get it created first, because assigning
                // Value through a missing indexer entry would fail.
                if (node.Attributes["deleted"]==null)
                {
                    node.Attributes.Append(doc.CreateAttribute("deleted"));
                }
                node.Attributes["deleted"].Value = "true";
            }
        }

        /// <summary>
        /// Rebuilds the document and all cached section nodes from the file at name, replacing any
        /// unsaved changes.
        /// </summary>
        public void Load()
        {
            doc = new XmlDocument();
            if (File.Exists(name))
            {
                try
                {
                    doc.Load(name);
                }
                catch
                {
                    // If the main file cannot be parsed, the backup written by SaveLog is used; an
                    // error while parsing the backup escapes from this catch block.
                    if (File.Exists(name + ".bak"))
                    {
                        doc.Load(name + ".bak");
                    }
                    else
                    {
                        doc = null;
                    }
                }
                if (doc == null)
                {
                    throw new FileNotFoundException("Файл с настройками установки не найден, обратитесь к администратору");
                }

                logNode = doc.SelectSingleNode("log");

                applicationNode = logNode.SelectSingleNode("application");
                programFilesNode = logNode.SelectSingleNode("programfiles");
                propertyNode = logNode.SelectSingleNode("properties");
                // Missing properties and features sections are created so that the property and
                // feature methods always have a parent node, while application and programfiles
                // are left as found.
                if (propertyNode == null)
                {
                    propertyNode = logNode.AppendChild(doc.CreateElement("properties"));
                }
                featureNode = logNode.SelectSingleNode("features");
                if (featureNode == null)
                {
                    featureNode = logNode.AppendChild(doc.CreateElement("features"));
                }
            }
            else
            {
                logNode=doc.AppendChild(doc.CreateElement("log"));
                applicationNode = logNode.AppendChild(doc.CreateElement("application"));

                propertyNode = logNode.AppendChild(doc.CreateElement("properties"));
                featureNode = logNode.AppendChild(doc.CreateElement("features"));
                // The date attribute is written only for a new log; with this format 9:05 yields
                // an hour part of "9_05", since the hour has no leading zero.
                XmlAttribute attr = logNode.Attributes.Append(doc.CreateAttribute("date"));
                dateTime = DateTime.Now;
                attr.Value = dateTime.ToString("dd_MM_yyyy_H_mm");
            }
        }

        /// <summary>
        /// Loading happens here, so every other method can rely on doc and the section nodes being
        /// set.
        /// </summary>
        public SetupLog(string filename)
        {
            name = filename;
            Load();
        }

        /// <summary>
        /// Returns an empty list when the log has no programfiles section; each entry must carry
        /// id, name and path attributes, and the path is trimmed.
        /// </summary>
        public List<Setup.Elements.File> GetProgramFiles()
        {
            List<Setup.Elements.File> files = new List<Setup.Elements.File>();
            if (programFilesNode != null)
            {
                XmlNodeList nodes = programFilesNode.SelectNodes("programfile");

                foreach (XmlNode node in nodes)
                {
                    string id = node.Attributes["id"].Value;
                    string name = node.Attributes["name"].Value;
                    string sourceDirectory = node.Attributes["path"].Value;

                    Setup.Elements.File file = new Setup.Elements.File { Id = id, Name = name, SourceDirectory = sourceDirectory.Trim() };

                    files.Add(file);
                }
            }

            return files;
        }

        /// <summary>
        /// Logs the call and the full stack trace, then updates the property matched by name or
        /// appends a new one. The name is placed inside single quotes in the XPath expression.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            LogManager.AddLine("SetProperty name = " + name + " value = " + value);
            LogManager.AddLine(Environment.StackTrace);
            XmlNode propertyNodeDest = propertyNode.SelectSingleNode(string.Format("property[attribute::name='{0}']", name));
            if (propertyNodeDest == null)
            {
                propertyNodeDest = propertyNode.AppendChild(doc.CreateElement("property"));
                XmlAttribute attr = propertyNodeDest.Attributes.Append(doc.CreateAttribute("name"));
                attr.Value = name;
                attr = propertyNodeDest.Attributes.Append(doc.CreateAttribute("value"));
                attr.Value = value;
            }
            else
            {
                propertyNodeDest.Attributes["value"].Value = value;
            }
        }

        /// <summary>
        /// Returns null when no property with that name exists.
        /// </summary>
        public string GetProperty(string name)
        {
            string val = null;
            XmlNode propertyNodeDest = propertyNode.SelectSingleNode(string.Format("property[attribute::name='{0}']", name));
            if (propertyNodeDest != null)
            {
                val = propertyNodeDest.Attributes["value"].Value;
            }

            LogManager.AddLine("GetProperty name = " + name + " value = " + val);

            return val;

        }

        /// <summary>
        /// The flag is stored as bool.ToString(), which gives "True" or "False", and GetFeature
        /// reads that back with bool.TryParse.
        /// </summary>
        public void SetFeature(string name, bool installed)
        {
            XmlNode featureNodeDest = featureNode.SelectSingleNode(string.Format("feature[attribute::name='{0}']", name));
            if (featureNodeDest == null)
            {
                featureNodeDest = featureNode.AppendChild(doc.CreateElement("feature"));
                XmlAttribute attr = featureNodeDest.Attributes.Append(doc.CreateAttribute("name"));
                attr.Value = name;
                attr = featureNodeDest.Attributes.Append(doc.CreateAttribute("installed"));
                attr.Value = installed.ToString();
            }
            else
            {
                featureNodeDest.Attributes["installed"].Value = installed.ToString();
            }
        }
        /// <summary>
        /// Three-way result: null when no entry exists, the parsed value when it parses, and false
        /// for an unparsable value.
        /// </summary>
        public bool? GetFeature(string name)
        {
            XmlNode featureNodeDest = featureNode.SelectSingleNode(string.Format("feature[attribute::name='{0}']", name));
            if (featureNodeDest != null)
            {
                bool res = false;
                if (bool.TryParse(featureNodeDest.Attributes["installed"].Value, out res))
                {
                    return res;
                }
                else
                {
                    return false;
                }
            }

            return null;
        }

        /// <summary>
        /// Entries are keyed by file Id, and an existing entry keeps its stored name and path. Both
        /// new and existing entries end with deleted="false", which undoes Prepare for this file.
        /// </summary>
        public void AddFileToLog(Setup.Elements.File file)
        {
            XmlNode fileNode = applicationNode.SelectSingleNode(string.Format("file[attribute::id='{0}']", file.Id));
            if (fileNode == null)
            {
                fileNode = applicationNode.AppendChild(doc.CreateElement("file"));
                XmlAttribute attr = fileNode.Attributes.Append(doc.CreateAttribute("id"));
                attr.Value = file.Id;
                attr = fileNode.Attributes.Append(doc.CreateAttribute("name"));
                attr.Value = file.Name;
                attr = fileNode.Attributes.Append(doc.CreateAttribute("path"));
                attr.Value = file.DestPath;
            }
            if (fileNode.Attributes["deleted"] == null)
            {
                fileNode.Attributes.Append(doc.CreateAttribute("deleted"));
            }
            fileNode.Attributes["deleted"].Value = "false";
        }

        public void SaveLog()
        {
            // The previous file is copied to .bak before being overwritten, but only when neither
            // AutomaticUpdate nor INSTALL_NEW is set, so Load's fallback copy is refreshed only in
            // that mode.
            if (!SettingsFile.Default.AutomaticUpdate && !SettingsFile.Default.INSTALL_NEW)
            {
                if (File.Exists(name))
                {
                    File.Copy(name, name + ".bak", true);
                }
            }
            doc.Save(name);
        }
    }
}
