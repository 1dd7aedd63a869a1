using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml;
using Calculation.Service;

namespace Service
{
    /// <summary>
    /// Settings provider that keeps the settings in "{ApplicationName}.exe.config" in the folder
    /// GetAppSettingsPath(), section "{Namespace}.Properties.Settings", in the layout of a .NET config file.
    /// </summary>
    public abstract class IxsafenSettingsProvider : SettingsProvider
    {
        protected abstract string Namespace { get; }

        public abstract string GetAppSettingsPath();

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        private string FileName
        {
            get { return Path.Combine(GetAppSettingsPath(), ApplicationName + ".exe.config"); }
        }

        private XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(FileName))
                doc.Load(FileName);
            else
                doc.AppendChild(doc.CreateElement("configuration"));
            return doc;
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            XmlDocument doc = Load();
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                string text = IxsafenSettingProviderHelper.FindValueInXML(doc, Namespace, property.Name);
                if (text != null)
                    value.SerializedValue = text;
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            XmlDocument doc = Load();
            foreach (SettingsPropertyValue value in collection)
            {
                // Application-scoped settings are read-only; unchanged ones keep what the file has.
                if (!value.IsDirty || value.Property.Attributes[typeof(UserScopedSettingAttribute)] == null)
                    continue;
                XmlNode setting = IxsafenSettingProviderHelper.FindSettingInXML(doc, Namespace, value.Name);
                if (setting == null)
                {
                    XmlElement element = doc.CreateElement("setting");
                    element.SetAttribute("name", value.Name);
                    element.SetAttribute("serializeAs", value.Property.SerializeAs.ToString());
                    setting = GetSection(doc).AppendChild(element);
                }
                GetNode(setting, "value").InnerText = Convert.ToString(value.SerializedValue);
            }
            doc.Save(FileName);
        }

        /// <summary>
        /// The section of the user settings; a new one is also declared in configSections, as .NET requires.
        /// </summary>
        private XmlNode GetSection(XmlDocument doc)
        {
            string sectionName = Namespace + ".Properties.Settings";
            XmlNode section = doc.DocumentElement.SelectSingleNode("userSettings/" + sectionName);
            if (section != null)
                return section;

            XmlNode sections = doc.DocumentElement.SelectSingleNode("configSections");
            if (sections == null)
                sections = doc.DocumentElement.PrependChild(doc.CreateElement("configSections"));
            XmlElement groupDeclaration = (XmlElement)sections.SelectSingleNode("sectionGroup[@name='userSettings']");
            if (groupDeclaration == null)
            {
                groupDeclaration = doc.CreateElement("sectionGroup");
                groupDeclaration.SetAttribute("name", "userSettings");
                groupDeclaration.SetAttribute("type", typeof(UserSettingsGroup).AssemblyQualifiedName);
                sections.AppendChild(groupDeclaration);
            }
            if (groupDeclaration.SelectSingleNode("section[@name='" + sectionName + "']") == null)
            {
                XmlElement sectionDeclaration = doc.CreateElement("section");
                sectionDeclaration.SetAttribute("name", sectionName);
                sectionDeclaration.SetAttribute("type", typeof(ClientSettingsSection).AssemblyQualifiedName);
                sectionDeclaration.SetAttribute("requirePermission", "false");
                groupDeclaration.AppendChild(sectionDeclaration);
            }
            return GetNode(GetNode(doc.DocumentElement, "userSettings"), sectionName);
        }

        private static XmlNode GetNode(XmlNode parent, string name)
        {
            XmlNode node = parent.SelectSingleNode(name);
            if (node == null)
                node = parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            return node;
        }
    }
}
