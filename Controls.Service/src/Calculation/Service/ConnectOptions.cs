using System;
using System.Xml;
using Service;

namespace Calculation.Service
{
    /// <summary>
    /// Настройки подключения клиента
    /// </summary>
    public class ConnectOptions : IOptions, ICloneable
    {
        private int portClient;
        private string pathImportUpdateFolder;

        public ConnectOptions()
        {
            LoadDefault();
        }

        /// <summary>
        /// Порт, на котором клиент принимает вызовы
        /// </summary>
        public int PortClient
        {
            get { return portClient; }
            set { portClient = value; }
        }

        /// <summary>
        /// Папка, из которой подхватываются файлы импорта
        /// </summary>
        public string PathImportUpdateFolder
        {
            get { return pathImportUpdateFolder; }
            set { pathImportUpdateFolder = value; }
        }

        /// <summary>
        /// The client port follows the server ports (Port+101 Zyan, Port+102 restarter).
        /// </summary>
        public void LoadDefault()
        {
            PortClient = ApplicationOptions.Port + 103;
            PathImportUpdateFolder = "";
        }

        public object Clone()
        {
            ConnectOptions result = new ConnectOptions();
            result.PortClient = PortClient;
            result.PathImportUpdateFolder = PathImportUpdateFolder;
            return result;
        }

        public override string ToString()
        {
            return "Настройки подключения";
        }

        public void Save(XmlDocument doc)
        {
            XmlNode rootNode = doc.SelectSingleNode("Options");
            XmlNode optionNode = rootNode.SelectSingleNode("ConnectOptions");
            if (optionNode == null)
            {
                optionNode = doc.CreateElement("ConnectOptions");
                rootNode.AppendChild(optionNode);
            }
            SetNode(doc, optionNode, "PortClient", PortClient.ToString());
            SetNode(doc, optionNode, "PathImportUpdateFolder", PathImportUpdateFolder);
        }

        private static void SetNode(XmlDocument doc, XmlNode optionNode, string name, string text)
        {
            XmlNode node = optionNode.SelectSingleNode(name);
            if (node == null)
            {
                node = doc.CreateElement(name);
                optionNode.AppendChild(node);
            }
            node.InnerText = text;
        }

        public void Load(XmlDocument doc)
        {
            XmlNode optionNode = doc.SelectSingleNode("Options/ConnectOptions");
            if (optionNode == null) return;
            XmlNode node = optionNode.SelectSingleNode("PortClient");
            if (node != null)
                PortClient = Int32.Parse(node.InnerText);
            node = optionNode.SelectSingleNode("PathImportUpdateFolder");
            if (node != null)
                PathImportUpdateFolder = node.InnerText;
        }

        bool IOptions.IsDBOptions
        {
            get { return false; }
        }
    }
}
