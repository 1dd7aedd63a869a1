/*
 * Serial-port and barcode-input settings for a property grid, saved as child elements under an
 * existing "Options" element and read back from the same "Options/BarCodeOptions" path. Save
 * writes each property as text, and Load parses that text back into the property, so both must use
 * the same element names and formats. Clone builds a fresh instance and fills it through
 * CopyParams. The static Instance finds the shared object in the Options branch registry under the
 * key "BarCodeOptions".
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Design;
using Calculation.Service;
using Service;

namespace Calculation.Controls.Setting
{
	/// <summary>
	/// Параметры штрихкодирования
	/// </summary>
	public class BarCodeOptions : IOptions, ICloneable
	{
		/// <summary>
		/// Defaults are 9600 baud, 8 data bits, one stop bit and no parity on the port name "COM".
		/// </summary>
		int baudRate = 9600;
		int dataBits = 8;
		/// <summary>
		/// The barcode check starts enabled, while conversion through Codebase and the input window
		/// start disabled.
		/// </summary>
		bool use = true;
		bool advancedMode = false;
		/// <summary>
		/// Codebase is kept and copied as a plain string, and nothing in this class checks that it
		/// is valid.
		/// </summary>
		string codebase = "en-US";
		bool show = false;
		StopBitsEnum stopBits = StopBitsEnum.One;
		ParityEnum parity = ParityEnum.None;
		OpenModeEnum openMode = OpenModeEnum.Card;
		string port = "COM";


		[DisplayName("Скорость передачи")]
		[Description("Скорость передачи")]
		public int BaudRate
		{
			get { return baudRate; }
			set { baudRate = value; }
		}
		[DisplayName("Биты данных")]
		[Description("Биты данных")]
		public int DataBits
		{
			get { return dataBits; }
			// The setter stores any integer unchecked, so values such as 0 or negative numbers are
			// saved and loaded like any other.
			set { dataBits = value; }
		}
		[DisplayName("Стоп биты")]
		[Description("Стоп биты")]
		public StopBitsEnum StopBits
		{
			get { return stopBits; }
			set { stopBits = value; }
		}
		[DisplayName("Очередность")]
		[Description("Очередность")]
		public ParityEnum Parity
		{
			get { return parity; }
			set { parity = value; }
		}

		[DisplayName("Порт")]
		[Description("Порт")]
		public string Port
		{
			get { return port; }
			set { port = value; }
		}

		[DisplayName("Включить проверку штрихкодирования")]
		[Description("Включить проверку штрихкодирования")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool Use
		{
			get { return use; }
			set { use = value; }
		}

		[DisplayName("Данные через кодировку")]
        [Description("Данные будут преобразовываться через указанную кодировку, либо напрямую ввод с клавиатуры")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AdvancedMode
        {
            get { return advancedMode; }
            set { advancedMode = value; }
        }

        [DisplayName("Кодировка")]
        [Description("Кодировка в которую преобразуются данные")]
        public string Codebase
        {
            get { return codebase; }
            set { codebase = value; }
        }

        [DisplayName("Показывать окно ввода")]
		[Description("Показывать окно ввода штрихкода")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool Show
		{
			get { return show; }
			set { show = value; }
		}

		/// <summary>
		/// Copies every setting, so Clone gives an independent set of the same values.
		/// </summary>
		void CopyParams(BarCodeOptions opts)
		{
			this.Port = opts.Port;
			this.Parity = opts.Parity;
			this.StopBits = opts.StopBits;
			this.DataBits = opts.DataBits;
			this.BaudRate = opts.BaudRate;
			this.Use = opts.Use;
			this.Show = opts.Show;
            this.AdvancedMode = opts.AdvancedMode;
            this.Codebase = opts.Codebase;
		}

		#region ICloneable Members

		public object Clone()
		{
			// The new instance starts from the field defaults, and CopyParams then overwrites
			// every exposed property with this instance's values.
			BarCodeOptions res = new BarCodeOptions();
			res.CopyParams(this);
			return res;
		}

		#endregion

		public override string ToString()
		{
			return "Настройки штрихкодирования";
		}
		
		#region IOptionsChanged Members

	
		public void Save(XmlDocument doc)
		{
			// An "Options" root must already exist, otherwise the next line throws on null.
			XmlNode parent = doc.SelectSingleNode("Options");
			// The branch is looked up under the "Options" element, but new elements must still be
			// created through doc, the document that owns them.
			XmlNode branch = parent.SelectSingleNode("BarCodeOptions");
			if (branch == null)
			{
				branch = doc.CreateElement("BarCodeOptions");
				parent.AppendChild(branch);
			}
			XmlNode node = branch.SelectSingleNode("Port");
			if (node == null)
			{
				node = doc.CreateElement("Port");
				branch.AppendChild(node);
			}
			// Each element is reused when it already exists, so calling Save again on the same
			// document updates values in place instead of adding duplicates.
			node.InnerText = Port;
			node = branch.SelectSingleNode("Parity");
			if (node == null)
			{
				node = doc.CreateElement("Parity");
				branch.AppendChild(node);
			}
			// The enum name is written, so ParityEnum.None is stored as "None", the same text that
			// Enum.Parse turns back into the value in Load.
			node.InnerText = Parity.ToString();
			node = branch.SelectSingleNode("StopBits");
			if (node == null)
			{
				node = doc.CreateElement("StopBits");
				branch.AppendChild(node);
			}
			node.InnerText = StopBits.ToString();
			node = branch.SelectSingleNode("DataBits");
			if (node == null)
			{
				node = doc.CreateElement("DataBits");
				branch.AppendChild(node);
			}
			// Numbers are written with the current culture and read back with int.Parse in the
			// same way.
			node.InnerText = DataBits.ToString();
			node = branch.SelectSingleNode("BaudRate");
			if (node == null)
			{
				node = doc.CreateElement("BaudRate");
				branch.AppendChild(node);
			}
			node.InnerText = BaudRate.ToString();
			node = branch.SelectSingleNode("Use");
			if (node == null)
			{
				node = doc.CreateElement("Use");
				branch.AppendChild(node);
			}
			// bool.ToString writes "True" or "False", and bool.Parse in Load accepts both
			// regardless of case.
			node.InnerText = Use.ToString();
			node = branch.SelectSingleNode("Show");
			if (node == null)
			{
				node = doc.CreateElement("Show");
				branch.AppendChild(node);
			}
            node.InnerText = Show.ToString();
            node = branch.SelectSingleNode("AdvancedMode");
            if (node == null)
            {
                node = doc.CreateElement("AdvancedMode");
                branch.AppendChild(node);
            }
            node.InnerText = AdvancedMode.ToString();
            node = branch.SelectSingleNode("Codebase");
            if (node == null)
            {
                node = doc.CreateElement("Codebase");
                branch.AppendChild(node);
            }
            // In a newly created branch the elements follow the order of these blocks, from Port
            // through Codebase.
            node.InnerText = Codebase;
        }

		/// <summary>
		/// Загрузка параметров
		/// </summary>
		/// <param name="doc">XML Документ с загрузженными параметроми</param>
		public void Load(System.Xml.XmlDocument doc)
		{		
			// A missing branch or missing child nodes leave the defaults in place, so older files
			// with fewer nodes still load.
			XmlNode branch = doc.SelectSingleNode("Options/BarCodeOptions");
			// This path matches where Save puts the branch, so a document written by Save is found
			// here.
			if (branch == null)
			{
				return;
			}
			XmlNode node = branch.SelectSingleNode("Port");
			if (node != null)
			{
				Port = node.InnerText;
			}
			node = branch.SelectSingleNode("Parity");
			if (node != null)
			{
				// Enum.Parse throws on a name that is not defined; the names are the ones written
				// by ToString in Save.
				Parity = (ParityEnum)Enum.Parse(typeof(ParityEnum), node.InnerText);
			}
			node = branch.SelectSingleNode("StopBits");
			if (node != null)
			{
				StopBits = (StopBitsEnum)Enum.Parse(typeof(StopBitsEnum), node.InnerText);
			}
			node = branch.SelectSingleNode("DataBits");
			if (node != null)
			{
				// int.Parse throws on text that is not a number, which stops loading partway:
				// fields read earlier keep their new values and the later ones keep their old
				// values.
				DataBits = int.Parse(node.InnerText);
			}
			node = branch.SelectSingleNode("BaudRate");
			if (node != null)
			{
				BaudRate = int.Parse(node.InnerText);
			}
			node = branch.SelectSingleNode("Use");
			if (node != null)
			{
				Use = bool.Parse(node.InnerText);
			}
			node = branch.SelectSingleNode("Show");
			if (node != null)
			{
				Show = bool.Parse(node.InnerText);
			}
            node = branch.SelectSingleNode("AdvancedMode");
            if (node != null)
            {
                AdvancedMode = bool.Parse(node.InnerText);
            }
            node = branch.SelectSingleNode("Codebase");
            if (node != null)
            {
                // The text is taken as-is, so an empty element sets Codebase to an empty string
                // rather than keeping the default.
                Codebase = node.InnerText;
            }
        }

		#endregion
		#region IOptions Members

		/// <summary>
		/// Marks these as local settings rather than database-stored settings.
		/// </summary>
		bool Calculation.Service.IOptions.IsDBOptions
		{
			get { return false; }
		}

		#endregion
		/// <summary>
		/// Экземпляр класса параметров
		/// </summary>
		public static BarCodeOptions Instance
		{
			get
			{
				// Returns null when the shared options object or its branch map is missing, or
				// when no "BarCodeOptions" key is registered.
				if (Calculation.Service.Options.Instance != null && Calculation.Service.Options.Instance.Branchs != null && Calculation.Service.Options.Instance.Branchs.ContainsKey("BarCodeOptions"))
				{
					// The "as" cast also gives null if the object under this key is not a
					// BarCodeOptions.
					return Calculation.Service.Options.Instance.Branchs["BarCodeOptions"] as BarCodeOptions;
				}
				return null;
			}
		}
	}
}
