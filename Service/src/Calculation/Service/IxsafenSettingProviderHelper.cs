using System.Xml;

namespace Calculation.Service
{
    /// <summary>
    /// Finds settings in a program's config file, laid out as .NET writes them:
    /// configuration/userSettings|applicationSettings/{namespace}.Properties.Settings/setting[@name]/value.
    /// </summary>
    public static class IxsafenSettingProviderHelper
    {
        /// <summary>
        /// The text of the setting's value, or null when the file has no such setting.
        /// </summary>
        public static string FindValueInXML(XmlDocument doc, string nameSpace, string name)
        {
            XmlNode setting = FindSettingInXML(doc, nameSpace, name);
            if (setting == null)
                return null;
            XmlNode value = setting.SelectSingleNode("value");
            return value != null ? value.InnerText : null;
        }

        public static XmlNode FindSettingInXML(XmlDocument doc, string nameSpace, string name)
        {
            foreach (string group in new[] { "userSettings", "applicationSettings" })
            {
                XmlNode setting = doc.SelectSingleNode("/configuration/" + group + "/" + nameSpace + ".Properties.Settings/setting[@name='" + name + "']");
                if (setting != null)
                    return setting;
            }
            return null;
        }
    }
}
