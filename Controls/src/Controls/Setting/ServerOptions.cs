/*
 * Server settings branch: document paths, server restart, change history and trace logging, kept
 * as child elements of a "ServerOptions" XML element. The shared instance is looked up in the
 * global options under the "ServerOptions" key. The path and trace-log setters also push the new
 * value into ApplicationOptions or LogManager, so Load, Clone and CopyParams update those global
 * settings too, not just this object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using Calculation.Service;
using Service;
using Calculation.Database;
using Calculation.Database.Service;
using System.ComponentModel;
using System.Drawing.Design;

namespace Calculation.Controls.Setting
{
    public class ServerOptions : BaseDBOptions, ICloneable
	{
		#region поля

		private string exdocumentsPath = "";
		private string documentsPath = "";

		[Description("Сетевой путь куда сохранять файлы внешних документов (чертежей)")]
		[DisplayName("Путь к внешним документам (чертежам)")]
		[Category("Общие")]
		public string ExternalDocumentsFilesPath
		{
			get
			{
				return exdocumentsPath;
			}
			set
			{
				exdocumentsPath = value;
				// Applied globally at once, including when the value comes from Load or Clone.
				ApplicationOptions.ExternalDocumentsFilesPath = exdocumentsPath;
			}
		}

		[Description("Сетевой путь куда сохранять файлы документов")]
		[DisplayName("Путь к документам")]
		[Category("Общие")]
		public string DocumentsFilesPath
		{
			get
			{
				return documentsPath;
			}
			set
			{
				documentsPath = value;
				ApplicationOptions.DocumentsFilesPath = documentsPath;
			}
		}

		private bool restartServer = false;
		[Description("Перезагружать сервер если перестает отвечать")]
		[DisplayName("Перезагружать сервер")]
		[Category("Общие")]
		public bool RestartServer
		{
			get
			{
				return restartServer;
			}
			set
			{
				restartServer = value;
			}
		}
		

		// Создавать ли историю к объектам
		private bool createHistory = true;
		/// <summary>
		/// Создавать ли историю к объектам
		/// </summary>
		[Description("Вести историю изменения объектов")]
		[DisplayName("Вести историю")]
		[Category("Общие")]
		public bool CreateHistory
		{
			get
			{
				return createHistory;
			}
			set
			{
				createHistory = value;
			}
		}

		private bool  createTraceLog = false;
		/// <summary>
		/// Вести отладочный лог
		/// </summary>
		[Description("Вести отладочный лог")]
		[DisplayName("Вести отладочный лог")]
		[Category("Общие")]
		public bool CreateTraceLog
		{
			get
			{
				return createTraceLog;
			}
			set
			{
				createTraceLog = value;
				// Turns trace mode on or off for the whole log at the moment the property is set.
				LogManager.Instance.TraceMode = createTraceLog;
			}
		}

		#endregion

		#region Методы

		public static ServerOptions Instance
		{
			get
			{
				// Returns null when the global options or their branch map are missing, when there
				// is no "ServerOptions" key, or when that entry is of another type.
				if (Calculation.Service.Options.Instance != null &&
					Calculation.Service.Options.Instance.Branchs != null &&
					Calculation.Service.Options.Instance.Branchs.ContainsKey("ServerOptions"))
				{
					return Calculation.Service.Options.Instance.Branchs["ServerOptions"] as ServerOptions;
				}
				else
					return null;
			}
		}


   


		//копирование параметров между объектами
		private void CopyParams(ServerOptions opts)
		{
			// Copies through the properties, so the global side effects of each setter fire as
			// well.
			this.CreateHistory = opts.CreateHistory;
			this.CreateTraceLog = opts.CreateTraceLog;
			this.DocumentsFilesPath = opts.DocumentsFilesPath;
			this.ExternalDocumentsFilesPath = opts.ExternalDocumentsFilesPath;
			this.RestartServer = opts.RestartServer;
		}



		#region ICloneable Members

		public object Clone()
		{
			// The new object is filled through CopyParams, so cloning also reapplies the paths and
			// trace mode globally.
			ServerOptions options = new ServerOptions();
			options.CopyParams(this);
			return options;
		}

		#endregion


		/// <summary>
		/// Отображаемая информация элемента
		/// </summary>
		public override string ToString()
		{
			return "Настройки работы сервера";
		}


        #region ISettings Members



		public override void Save(XmlDocument doc)
		{
			// The document must be empty or already have ServerOptions as its root, since an
			// XmlDocument accepts only one root element.
			XmlNode root = doc.SelectSingleNode("ServerOptions");
			if (root == null)
			{
				root = doc.CreateElement("ServerOptions");
				doc.AppendChild(root);
			}
			// Each value is found or created, so saving again into the same document updates the
			// elements rather than duplicating them.
			XmlNode node = root.SelectSingleNode("CreateHistory");
			if (node == null)
			{
				node = doc.CreateElement("CreateHistory");
				root.AppendChild(node);
			}
			// Invariant culture writes "True" or "False", the form that bool.Parse reads back in
			// Load.
			node.InnerText = this.CreateHistory.ToString(CultureInfo.InvariantCulture);

			node = root.SelectSingleNode("CreateTraceLog");
			if (node == null)
			{
				node = doc.CreateElement("CreateTraceLog");
				root.AppendChild(node);
			}
			node.InnerText = this.CreateTraceLog.ToString(CultureInfo.InvariantCulture);

			node = root.SelectSingleNode("DocumentsFilesPath");
			if (node == null)
			{
				node = doc.CreateElement("DocumentsFilesPath");
				root.AppendChild(node);
			}
			// Paths are written verbatim; an empty path gives an empty element.
			node.InnerText = this.DocumentsFilesPath;

            node = root.SelectSingleNode("ExternalDocumentsFilesPath");
			if (node == null)
			{
                node = doc.CreateElement("ExternalDocumentsFilesPath");
				root.AppendChild(node);
			}
            node.InnerText = this.ExternalDocumentsFilesPath;

			node = root.SelectSingleNode("RestartServer");
			if (node == null)
			{
				node = doc.CreateElement("RestartServer");
				root.AppendChild(node);
			}
			node.InnerText = this.RestartServer.ToString(CultureInfo.InvariantCulture);
		}

		public override void Load(XmlDocument doc)
		{
			// Without the root element every setting keeps its current value.
			XmlNode root = doc.SelectSingleNode("ServerOptions");
			if (root == null)
				return;

			XmlNode node = root.SelectSingleNode("CreateHistory");
			if (node != null)
			{
				// bool.Parse ignores case but throws FormatException on any other text; a missing
				// element leaves the current value.
				this.CreateHistory = bool.Parse(node.InnerText);
			}


			node = root.SelectSingleNode("CreateTraceLog");
			if (node != null)
			{
				this.CreateTraceLog = bool.Parse(node.InnerText);
			}

			node = root.SelectSingleNode("DocumentsFilesPath");
			if (node != null)
			{
				// Goes through the property, so ApplicationOptions gets the loaded path too.
				this.DocumentsFilesPath = node.InnerText;
			}

            node = root.SelectSingleNode("ExternalDocumentsFilesPath");
			if (node != null)
			{
                this.ExternalDocumentsFilesPath = node.InnerText;
			}

			node = root.SelectSingleNode("RestartServer");
			if (node != null)
			{
				this.RestartServer = bool.Parse(node.InnerText);
			}
		}

		public override string SettingsKey
		{
            // Fixed key, the same for every instance.
            get { return @"Options.ServerOptions"; }
		}
		#endregion
		#endregion
	}


	#region Настройки работы для уровней

	/// <summary>
	/// Has no members beyond an empty parameterless constructor.
	/// </summary>
	public class SettingsLevel
	{
		public SettingsLevel()
		{
		}
	}

	#endregion

}
