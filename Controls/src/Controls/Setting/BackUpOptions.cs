/*
 * Holds the backup settings (interval in days, all-databases flag, folder path and last backup
 * date), with attributes that drive how they appear in a property editor. Instance returns the
 * shared object stored under the BackUpOptions key of Options.Instance.Branchs. CopyParams takes
 * the values from another instance, while Save and Load write and read them as child elements of a
 * BackUpOptions element in an XML document, using the invariant culture for numbers and dates.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Service;
using Calculation.Service;

namespace Calculation.Controls.Setting
{
	/// <summary>
	/// Параметры резервного копирования
	/// </summary>
	public class BackUpOptions : Database.Service.BaseDBOptions, ICloneable
	{

		int days = 0;
		/// <summary>
		/// Количество дней
		/// </summary>
		[DisplayName("Количество дней")]
        [Description("Раз в сколько дней надо делать резервную копию (0 - не делать)")]
        [Category("Общие")]
		public int Days
		{
			get
			{
				return days;
			}
			set
			{
				days = value;
			}
		}

		bool backUpAll = false;
		/// <summary>
		/// Архивировать все базы данных
		/// </summary>
        [Description("Да - бекап всех баз, нет - только основной")]
        [DisplayName("Бекап всех баз")]
        [Category("Общие")]
		[TypeConverter(typeof (CustomBooleanConverter))]
		public bool BackUpAll
		{
			get { return backUpAll; }
			set { backUpAll = value; }
		}

		/// <summary>
		/// A public field rather than a property, so it carries no editor attributes; it stays at
		/// MinValue until Load or CopyParams sets it.
		/// </summary>
		public System.DateTime LastDate = System.DateTime.MinValue;

		string path;
		/// <summary>
		/// Путь к папке с резервными копиями
		/// </summary>
        [Description("Путь к папке с резервными копиями")]
		[DisplayName("Путь к папке с резервными копиями")]
		[Category("Общие")]
		[Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Path
		{
			get
			{	
				return path;
			}
			// Normalizes the path to end with a backslash, for example C:\Backup becomes
			// C:\Backup\; null is kept as null.
			set
			{
				path = value;
				if (path != null) {
					if (!path.EndsWith("\\"))
					{
						path += "\\";
					}
				}
			}
		}

		/// <summary>
		/// Экземпляр класса параметров
		/// </summary>
		public static BackUpOptions Instance
		{
			get
			{
				// Returns null when the global options, their branch table or the key is missing,
				// and also when the stored branch is not a BackUpOptions.
				if (Calculation.Service.Options.Instance != null && Calculation.Service.Options.Instance.Branchs != null && Calculation.Service.Options.Instance.Branchs.ContainsKey("BackUpOptions"))
				{
					return Calculation.Service.Options.Instance.Branchs["BackUpOptions"] as BackUpOptions;
				}
				return null;
			}
		}

		/// <summary>
		/// opts must be a BackUpOptions; values go through the properties, so Path is normalized
		/// again.
		/// </summary>
		protected override void CopyParams(Database.Service.BaseDBOptions opts)
		{
			BackUpOptions bup = opts as BackUpOptions;
			this.LastDate = bup.LastDate;

			this.Path = bup.Path;
			this.Days = bup.Days;
			this.BackUpAll = bup.BackUpAll;
		}


		/// <summary>
		/// Fixed caption returned wherever the object is turned into text.
		/// </summary>
		public override string ToString()
		{
			return "Настройки резервного копирования";
		}
		
		#region IOptionsChanged Members
	
		/// <summary>
		/// Each element is looked up first and created only when absent, so repeated saves update
		/// the same nodes instead of adding duplicates.
		/// </summary>
		public override void Save(XmlDocument doc)
        {
			XmlNode branch = doc.SelectSingleNode("BackUpOptions");
			if (branch == null)
			{
				branch = doc.CreateElement("BackUpOptions");
				doc.AppendChild(branch);
			}

			XmlNode pnode = branch.SelectSingleNode("Path");
			if (pnode == null)
			{
				pnode = doc.CreateElement("Path");
				branch.AppendChild(pnode);
			}
			pnode.InnerText = this.Path;
			pnode = branch.SelectSingleNode("Days");
			if (pnode == null)
			{
				pnode = doc.CreateElement("Days");
				branch.AppendChild(pnode);
			}
			// Invariant culture keeps the text independent of the user's locale, so Load can parse
			// it back with the same culture.
			pnode.InnerText = Days.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pnode = branch.SelectSingleNode("LastDate");
			if (pnode == null)
			{
				pnode = doc.CreateElement("LastDate");
				branch.AppendChild(pnode);
			}
			// The invariant general format keeps whole seconds only, so fractions of a second are
			// lost on a save and load round trip.
			pnode.InnerText = this.LastDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pnode = branch.SelectSingleNode("BackUpAll");
			if (pnode == null)
			{
				pnode = doc.CreateElement("BackUpAll");
				branch.AppendChild(pnode);
			}
			// Writes True or False, which bool.Parse in Load accepts.
			pnode.InnerText = BackUpAll.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Загрузка параметров
		/// </summary>
		/// <param name="doc">XML Документ с загрузженными параметроми</param>
		public override void Load(System.Xml.XmlDocument doc)
		{		
			// A missing branch or element leaves the current value unchanged; text that does not
			// parse makes the matching Parse call throw.
			XmlNode branch = doc.SelectSingleNode("BackUpOptions");
			if (branch == null)
			{
				return;
			}
			XmlNode node = branch.SelectSingleNode("Path");
			if (node != null)
			{
				// Assigned through the property, so the trailing backslash is added.
				Path = node.InnerText;
			}
			node = branch.SelectSingleNode("Days");
			if (node != null)
			{
				Days = int.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			node = branch.SelectSingleNode("LastDate");
			if (node != null)
			{
				LastDate = DateTime.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			node = branch.SelectSingleNode("BackUpAll");
			if (node != null)
			{
				BackUpAll = bool.Parse(node.InnerText);
			}			
		}

		public override string SettingsKey
		{
			// A fixed key string, different from the BackUpOptions name used for the XML element
			// and the branch lookup.
			get { return "Options.BackUpOptions"; }
		}

		#endregion
	}
}
