/*
 * Holds the connection settings of the C1 plugin, edits them through property attributes and saves
 * them as flat XML. The `DisplayName`, `Description` and `Category` attributes give each property
 * its label, help text and group in a property grid; `Browsable(false)` hides a property there.
 * `WriteXml` writes one element per setting in a fixed order, with the two passwords passed
 * through `SecureIt.EncryptString`. `ReadXml` walks the child elements and hands each one to
 * `ReadElement`, which matches it by local name and sets the property. Method entries are stored
 * as consecutive Name/ConnectType element pairs, so reading them depends on that order.
 */
using System.Collections.Generic;
using Calculation;
using System.Xml.Serialization;
using Calculation.Database;
using Calculation.Service;
using Service;
using System.Windows.Forms;
using System.Xml;
using Calculation.Interfaces;
using System.ComponentModel;

namespace C1.Plugin
{
    /// <summary>
    /// Settings object for the plugin, built on `BasePluginOptions`; `IXmlSerializable` lets it
    /// take over its own XML layout instead of the default serializer's.
    /// </summary>
    public class C1Options : BasePluginOptions, IXmlSerializable
    {
        bool oneInstance = false;
        [Description("В памяти находится все время экземпляр 1С к которому идет обращение")]
        [DisplayName("Один экземпляр 1С")]
        [CategoryAttribute("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool OneInstance
        {
            get { return oneInstance; }
            set { oneInstance = value; }
        }

        /// <summary>
        /// Starts as `None` until loaded; stored in XML as the enum's integer value, not its name.
        /// </summary>
        C1ConnectType connectType = C1ConnectType.None;
        [Description("Тип подключения к 1С")]
        [DisplayName("Тип подключения")]
        [CategoryAttribute("Общие")]
        [TypeConverter(typeof(EnumCustomConverter))]
        public C1ConnectType ConnectType
        {
            get { return connectType; }
            set { connectType = value; }
        }

        bool showWindow = true;
        [Description("Показывать окно")]
        [DisplayName("Показывать окно")]
        [CategoryAttribute("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowWindow
        {
            get { return showWindow; }
            set { showWindow = value; }
        }

        string name = "";
        [DisplayName("Название БД")]
        [Description("Название БД 1С")]
        [CategoryAttribute("Подключение через OLE")]
        public string DatabaseName
        {
            get { return name; }
            set { name = value; }
        }

        string webServicePath = "";
        [DisplayName("Путь к ВебСервису")]
        [Description("Путь к ВебСервису")]
        [CategoryAttribute("Подключение через ВебСервис")]
        public string WebServicePath
        {
            get { return webServicePath; }
            set { webServicePath = value; }
        }

        string webServiceName = "";
        [DisplayName("Название ВебСервиса")]
        [Description("Название ВебСервиса")]
        [CategoryAttribute("Подключение через ВебСервис")]
        public string WebServiceName
        {
            get { return webServiceName; }
            set { webServiceName = value; }
        }

        string webServiceMethodName = "FromAlneza";
        [DisplayName("Название метода ВебСервиса")]
        [Description("Название метода ВебСервиса")]
        [CategoryAttribute("Подключение через ВебСервис")]
        public string WebServiceMethodName
        {
            get { return webServiceMethodName; }
            set { webServiceMethodName = value; }
        }

        bool stringType = false;
        [DisplayName("Передача данных в виде строки")]
        [Description("Передача данных в виде строки")]
        [CategoryAttribute("Подключение через OLE")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool StringType
        {
            get { return stringType; }
            set { stringType = value; }
        }

        /// <summary>
        /// Backing field for `ServerName`; the getter below may rewrite it.
        /// </summary>
        string serverName = "";
        [DisplayName("Название сервера")]
        [Description("Название сервера 1С")]
        [CategoryAttribute("Подключение через OLE")]
        public string ServerName
        {
            // The getter changes state: when the stored name equals the first literal, it replaces
            // the name with the second literal and also sets `Version1C` to "V83.Application". For
            // example, a loaded value of "old-host.example" becomes "new-host.example" the first
            // time it is read. `WriteXml` reads this property, so the saved file holds the
            // rewritten values. The setter does no such check, so `ReadElement` stores the old
            // value until the next read.
            get 
            {
                if (serverName == "old-host.example")
                {
                    serverName = "new-host.example";
                    Version1C = "V83.Application";
                }
                return serverName; 
            }
            set { serverName = value; }
        }

        string webuserName = "";
        [DisplayName("Имя пользователя")]
        [Description("Имя пользователя")]
        [CategoryAttribute("Подключение через ВебСервис")]
        public string WebUserName
        {
            get { return webuserName; }
            set { webuserName = value; }
        }

        /// <summary>
        /// Per-method connection entries; `ReadElement` appends to this list, so reading into an
        /// instance that already has entries adds to them rather than replacing them.
        /// </summary>
        List<C1MethodConnect> c1MethodConnects = new List<C1MethodConnect>();
        
        bool ignoreSSL = false;
        [DisplayName("Игнорировать поверку SSL")]
        [Description("Игнорировать поверку SSL")]
        [CategoryAttribute("Подключение через ВебСервис")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool IgnoreSSL
        {
            get { return ignoreSSL; }
            set { ignoreSSL = value; }
        }

        /// <summary>
        /// The password is masked in the grid by `PasswordPropertyText` and kept in memory as plain
        /// text; only the XML form goes through `SecureIt`.
        /// </summary>
        string webuserPassword = "";
        [DisplayName("Пароль пользователя")]
        [Description("Пароль пользователя")]
        [CategoryAttribute("Подключение через ВебСервис")]
        [PasswordPropertyText(true)]
        public string WebUserPassword
        {
            get { return webuserPassword; }
            set { webuserPassword = value; }
        }

        string userName = "";
        [DisplayName("Имя пользователя")]
        [Description("Имя пользователя")]
        [CategoryAttribute("Подключение через OLE")]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        string userPassword = "";
        [DisplayName("Пароль пользователя")]
        [Description("Пароль пользователя")]
        [CategoryAttribute("Подключение через OLE")]
        [PasswordPropertyText(true)]
        public string UserPassword
        {
            get { return userPassword; }
            set { userPassword = value; }
        }

        /// <summary>
        /// Default value, used when no `Version1C` element is read; the `ServerName` getter can
        /// overwrite it with "V83.Application".
        /// </summary>
        string c1Version = "V82.Application";
        [DisplayName("Наименование сервера")]
        [Description("Наименование сервера")]
        [CategoryAttribute("Подключение через OLE")]
        public string Version1C
        {
            get { return c1Version; }
            set { c1Version = value; }
        }

        /// <summary>
        /// `Port`, `Address` and `Remote` are hidden from the grid, and `WriteXml` does not write
        /// them; `ReadElement`'s default branch skips them. They therefore keep their field
        /// defaults after a load through this class.
        /// </summary>
        int port = 34000;
        [Description("Порт подключения к серверу")]
        [DisplayName("Порт")]
        [CategoryAttribute("Удаленный доступ")]
        [Browsable(false)]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        string address = "localhost";
        [Description("IP адрес сервера")]
        [DisplayName("IP адрес")]
        [CategoryAttribute("Общие")]
        [Browsable(false)]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        bool testMode = false;
        [Description("Тестовый режим, перед импортом и после предлагается использовать внешний файл")]
        [DisplayName("Тестовый режим")]
        [CategoryAttribute("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool TestMode
        {
            get { return testMode; }
            set { testMode = value; }
        }

        bool remote = false;
        [Description("Используется доступ к удаленному серверу")]
        [DisplayName("Удаленный доступ")]
        [CategoryAttribute("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        [Browsable(false)]
        public bool Remote
        {
            get { return remote; }
            set { remote = value; }
        }

        /// <summary>
        /// The setter accepts any list, including null; `ReadElement` and `WriteXml` both index
        /// into this list without a null check.
        /// </summary>
        [Description("Способ запуска отдельных методов")]
        [DisplayName("Методы")]
        [CategoryAttribute("Общие")]
        public List<C1MethodConnect> C1MethodConnects
        {
            get { return c1MethodConnects; }
            set { c1MethodConnects = value; }
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Returning null is the usual `IXmlSerializable` answer when no schema is supplied.
        /// </summary>
        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// An empty wrapper element such as `&lt;C1Options/&gt;` has no children, so nothing is
        /// read and every property keeps its default. Otherwise the start tag is consumed, and
        /// `ReadElement` handles each child element until the reader reaches something that is not
        /// an element. The closing tag is then consumed, leaving the reader after this object as
        /// `XmlSerializer` expects.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                while (reader.NodeType == XmlNodeType.Element)
                {
                    string t = reader.LocalName;
                    // `ReadElement` uses `ReadElementString`, which moves the reader past the
                    // whole element, so the loop advances without a separate `Read` call.
                    ReadElement(reader);					
					// If the reader now stands on an empty element with the same local name as the
					// one just read, its start tag is consumed here so that the loop moves past
					// it.
					if (reader.IsEmptyElement && reader.LocalName == t) reader.ReadStartElement();
				}
				// Consumes the wrapper's closing tag only when the loop stopped on it.
				if (reader.NodeType == XmlNodeType.EndElement) reader.ReadEndElement();
			}	
            
        }

        /// <summary>
        /// Reads one child element and sets the matching property; each branch consumes the
        /// element, the default branch included, so the caller's loop always advances. Boolean
        /// elements go through `bool.Parse`, which accepts the "True"/"False" text that `WriteXml`
        /// produces in any letter case and throws `FormatException` on other text. Enum elements go
        /// through `int.Parse`, which throws on non-numeric text.
        /// </summary>
        public void ReadElement(XmlReader reader)
        {
            string str;
            int t;
            C1MethodConnect c;
            switch (reader.LocalName)
            {
                case "ShowWindow":
                    str = reader.ReadElementString();
                    ShowWindow = bool.Parse(str);
                    break;
                case "OneInstance":
                    str = reader.ReadElementString();
                    OneInstance = bool.Parse(str);
                    break;
                case "DatabaseName":
                    str = reader.ReadElementString();
                    DatabaseName = str;
                    break;
                case "ServerName":
                    str = reader.ReadElementString();
                    ServerName = str;
                    break;
                case "StringType":
                    str = reader.ReadElementString();
                    StringType = bool.Parse(str);
                    break;
                case "UserName":
                    str = reader.ReadElementString();
                    UserName = str;
                    break;
                case "UserPassword":
                    str = reader.ReadElementString();
                    // The stored text goes through `SecureIt.DecryptString`, which pairs with
                    // `SecureIt.EncryptString` in `WriteXml`.
                    UserPassword = SecureIt.DecryptString(str);
                    break;
                case "WebUserName":
                    str = reader.ReadElementString();
                    WebUserName = str;
                    break;
                case "WebUserPassword":
                    str = reader.ReadElementString();
                    WebUserPassword = SecureIt.DecryptString(str);
                    break;
                case "Version1C":
                    str = reader.ReadElementString();
                    Version1C = str;
                    break;
                case "TestMode":
                    str = reader.ReadElementString();
                    TestMode = bool.Parse(str);
                    break;
                case "WebServicePath":
                    str = reader.ReadElementString();
                    WebServicePath = str;
                    break;
                case "WebServiceName":
                    str = reader.ReadElementString();
                    WebServiceName = str;
                    break;
                case "WebServiceMethodName":
                    str = reader.ReadElementString();
                    WebServiceMethodName = str;
                    break;
                case "ConnectType":
                    str = reader.ReadElementString();
                    // The integer is cast to the enum without a range check, so a number outside
                    // the defined members is still stored.
                    t = int.Parse(str);
                    ConnectType = (C1ConnectType)t;
                    break;
                case "IgnoreSSL":
                    str = reader.ReadElementString();
                    IgnoreSSL = bool.Parse(str);
                    break;
                // Each Name element starts a new method entry; the ConnectType element that
                // follows fills in that entry.
                case "C1MethodConnects.Name":
                    str = reader.ReadElementString();
                    c = new C1MethodConnect();
                    c.Name = str;
                    C1MethodConnects.Add(c);
                    break;
                case "C1MethodConnects.ConnectType":
                    str = reader.ReadElementString();
                    t = int.Parse(str);
                    // Uses the last entry added, so a ConnectType element must come after its Name
                    // element. With an empty list the index is -1, and the list indexer throws
                    // `ArgumentOutOfRangeException`.
                    c = C1MethodConnects[C1MethodConnects.Count - 1];
                    c.ConnectType = (C1MethodConnectType)t;
                    break;
                // Unknown element names, including `Port`, `Address` and `Remote`, are read and
                // discarded, so settings this switch does not know about are skipped.
                default:
                    reader.ReadElementString();
                    break;
            }
        }

        /// <summary>
        /// Writes the settings as child elements of the wrapper element that `XmlSerializer` opens.
        /// Each string property is written with `.ToString()`, so a null string property throws
        /// `NullReferenceException` here. Booleans are written as "True" or "False", which
        /// `bool.Parse` reads back.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ShowWindow", ShowWindow.ToString());
            writer.WriteElementString("OneInstance", OneInstance.ToString());
            writer.WriteElementString("StringType", StringType.ToString());
            writer.WriteElementString("DatabaseName", DatabaseName.ToString());
            // Reading `ServerName` here runs the getter's rewrite, so the saved name and
            // `Version1C` can differ from what was loaded.
            writer.WriteElementString("ServerName", ServerName.ToString());
            writer.WriteElementString("UserName", UserName.ToString());
            writer.WriteElementString("UserPassword", SecureIt.EncryptString(UserPassword));
            writer.WriteElementString("WebUserName", WebUserName.ToString());
            writer.WriteElementString("WebUserPassword", SecureIt.EncryptString(WebUserPassword));
            writer.WriteElementString("Version1C", Version1C.ToString());
            writer.WriteElementString("TestMode", TestMode.ToString());
            writer.WriteElementString("WebServicePath", WebServicePath.ToString());
            writer.WriteElementString("WebServiceName", WebServiceName.ToString());
            writer.WriteElementString("WebServiceMethodName", WebServiceMethodName.ToString());
            // The enum is written as its integer value to match `int.Parse` in `ReadElement`.
            writer.WriteElementString("ConnectType", ((int)ConnectType).ToString());
            writer.WriteElementString("IgnoreSSL", IgnoreSSL.ToString());
            // Writes each entry as a Name element followed by its ConnectType element;
            // `ReadElement` relies on this pairing and order to rebuild the list.
            for (int i = 0; i < C1MethodConnects.Count; i++)
            {
                writer.WriteElementString("C1MethodConnects.Name", C1MethodConnects[i].Name.ToString());
                writer.WriteElementString("C1MethodConnects.ConnectType", ((int)C1MethodConnects[i].ConnectType).ToString());
            }
        }

        #endregion
    }

    /// <summary>
    /// One method entry: a method name plus how it is connected, shown and edited as an item of
    /// `C1MethodConnects`.
    /// </summary>
    public class C1MethodConnect
    {
        C1MethodConnectType connectType;
        string name = "";        

        [DisplayName("Тип подключения")]
        public C1MethodConnectType ConnectType
        {
            get { return connectType; }
            set { connectType = value; }
        }

        [DisplayName("Название метода")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// An empty name shows the fixed placeholder text in the list. A null name is not equal to
        /// "", so it is returned as null.
        /// </summary>
        public override string ToString()
        {
            if(Name!="")
                return Name;
            else
                return "Метод не выбран";
        }
    }
}
