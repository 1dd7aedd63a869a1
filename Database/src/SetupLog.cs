/*
 * Keeps an install-log XML document whose "log" root holds "application", "programfiles" and
 * "properties" nodes; it is loaded from a file or created in memory when the file is missing. The
 * shared Instance reads InstallLog.xml under ApplicationOptions.SetupPath on first access and can
 * be replaced. AddFileToLog works only once installed: it reloads the log, copies a program file
 * into the "Files" folder under its id, records it once, stamps the date, increments
 * "installversion" and saves. GetProgramFiles lists the recorded entries.
 */
using System.Xml;
using Service;

namespace Calculation.Database
{
	public class SetupLog
	{
		private static SetupLog instance;

		public System.DateTime dateTime;
		private bool exist = false;
		XmlDocument doc;
		XmlNode programFilesNode;
		XmlNode applicationNode;
		XmlNode logNode;
		XmlNode propertyNode;

		public static SetupLog Instance
		{
			get
			{
				if (instance == null)
				{
					string fileName = ApplicationOptions.SetupPath + "InstallLog.xml";
					instance = new SetupLog(fileName);
				}
				return instance;
			}
			set { instance = value; }
		}

		public void Clear()
		{
		}

		public string name = null;

		public SetupLog(string filename)
		{
			name = filename;
			Load();
		}

		public void SetDate(System.DateTime date)
		{
			// This stamps the date on the log root, whereas Load puts a new document's initial
			// date on the application node. The format is day, month, four-digit year, hour and
			// minutes joined by underscores.
			XmlAttribute attr = logNode.Attributes["date"];
			if (attr == null)
				attr = logNode.Attributes.Append(doc.CreateAttribute("date"));
			dateTime = date;
			attr.Value = dateTime.ToString("dd_MM_yyyy_H_mm");
		}


		/// <summary>
		/// Returns an empty list when there is no programfiles node. Each programfile node must
		/// have id, name and path attributes, because a missing one makes the Value access throw.
		/// </summary>
		public System.Collections.Generic.List<UserFileInfo> GetProgramFiles()
		{
			System.Collections.Generic.List<UserFileInfo> res = new System.Collections.Generic.List<UserFileInfo>();
			if (programFilesNode != null)
			{
				XmlNodeList nodes = programFilesNode.SelectNodes("programfile");
				foreach (XmlNode node in nodes)
				{
					string id = node.Attributes["id"].Value;
					string name = node.Attributes["name"].Value;
					string path = node.Attributes["path"].Value;
					UserFileInfo inf = new UserFileInfo {Id = id, Name = name, Path = path.Trim()};
					res.Add(inf);
				}
			}


			return res;
		}

		public void AddFileToLog(string id, string fileName, string path)
		{
			if (ApplicationOptions.IsInstalled)
			{
				// Reloading from disk first discards any unsaved in-memory changes to the
				// document.
				Load();
				if (!System.IO.Directory.Exists(ApplicationOptions.SetupPath + "Files\\"))
				{
					System.IO.Directory.CreateDirectory(ApplicationOptions.SetupPath + "Files\\");
				}
				// Removes every occurrence of ProgramPath to store a relative path. The copy below
				// joins path and fileName directly, so path must end with a separator.
				string rPath = path.Replace(ApplicationOptions.ProgramPath, "");
				// The copy is named by id alone and overwrites an earlier copy with the same id.
				System.IO.File.Copy(path + fileName, ApplicationOptions.SetupPath + "Files\\" + id, true);
				SetDate(System.DateTime.Now);
				// An existing entry with the same id keeps its first name and path; only the copy,
				// the date and the version change.
				XmlNode fileNode = programFilesNode.SelectSingleNode(string.Format("programfile[attribute::id='{0}']", id));
				if (fileNode == null)
				{
					fileNode = programFilesNode.AppendChild(doc.CreateElement("programfile"));
					XmlAttribute attr = fileNode.Attributes.Append(doc.CreateAttribute("id"));
					attr.Value = id;
					attr = fileNode.Attributes.Append(doc.CreateAttribute("name"));
					attr.Value = fileName;
					attr = fileNode.Attributes.Append(doc.CreateAttribute("path"));
					attr.Value = rPath;
				}
				string version = GetProperty("installversion");
				int ver = 0;
				// A missing property starts the count at 0, so the first added file sets it to 1.
				// A non-numeric value makes int.Parse throw.
				if (version != null) ver = int.Parse(version);
				ver++;
				SetProperty("installversion", ver.ToString());
				SaveLog();
			}
		}

		public bool Exists
		{
			get { return exist; }
			set { exist = value; }
		}

		public void Load(bool throwException = false)
		{
			try
			{
				doc = new XmlDocument();
				// Exists records whether the file was present when this load ran.
				Exists = System.IO.File.Exists(name);
				if (System.IO.File.Exists(name))
				{
					doc.Load(name);
					logNode = doc.SelectSingleNode("log");
					applicationNode = logNode.SelectSingleNode("application");
					programFilesNode = logNode.SelectSingleNode("programfiles");
					propertyNode = logNode.SelectSingleNode("properties");
				}
				else
				{
					logNode = doc.AppendChild(doc.CreateElement("log"));
					applicationNode = logNode.AppendChild(doc.CreateElement("application"));
					programFilesNode = logNode.AppendChild(doc.CreateElement("programfiles"));
					propertyNode = logNode.AppendChild(doc.CreateElement("properties"));
					XmlAttribute attr = applicationNode.Attributes.Append(doc.CreateAttribute("date"));
					dateTime = System.DateTime.Now;
					attr.Value = dateTime.ToString("dd_MM_yyyy_H_mm");
				}
				// An existing file without a programfiles node gets one added in memory. A file
				// with no "log" root makes the lines above throw, which sends control to the
				// backup path.
				if (programFilesNode == null)
				{
					programFilesNode = logNode.AppendChild(doc.CreateElement("programfiles"));
				}
			}
			catch (System.Exception ex)
			{
				// name keeps the ".bak" suffix, so later Load and SaveLog calls use the backup
				// path. A missing backup is built as a new document, which succeeds. The outer
				// call passes false, so no exception reaches the caller in that case.
				name += ".bak";
				Load(true);
				if (throwException)
				{
					throw new System.Exception("Файл конфигурации поврежден, необходимо заново установить программу",
						ex);
				}
			}
		}

		public void SetProperty(string name, string value)
		{
			// Creates the property element with its name and value on first use; otherwise only
			// the value attribute is overwritten.
			XmlNode propNode = propertyNode.SelectSingleNode(string.Format("property[attribute::name='{0}']", name));
			if (propNode == null)
			{
				propNode = propertyNode.AppendChild(doc.CreateElement("property"));
				XmlAttribute attr = propNode.Attributes.Append(doc.CreateAttribute("name"));
				attr.Value = name;
				attr = propNode.Attributes.Append(doc.CreateAttribute("value"));
				attr.Value = value;
			}
			else propNode.Attributes["value"].Value = value;
		}

		public string GetProperty( string name)
		{
			XmlNode propNode = propertyNode.SelectSingleNode(string.Format("property[attribute::name='{0}']", name));
			if (propNode != null)
			{
				return propNode.Attributes["value"].Value;
			}
			else return null;
		}

		public void SaveLog()
		{
			// The existing file is deleted before the document is written to the same path.
			if (System.IO.File.Exists(name))
			{
				System.IO.File.Delete(name);
			}
			doc.Save(name);
		}
	}

	public class UserFileInfo
	{
		private string id;
		private string name;
		private string path;

		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Path
		{
			get { return path; }
			set { path = value; }
		}
	}
}
