using System;
using System.IO;
using System.Xml;
using Calculation.Service;
using Service;
using Xunit;

namespace Controls.Service.Tests
{
    /// <summary>
    /// A branch of the options with a nested section, as plugins add them.
    /// </summary>
    public class PluginBranchOptions : IOptions
    {
        public string Folder = "";

        public void Save(XmlDocument doc)
        {
            XmlNode branch = doc.SelectSingleNode("Options").AppendChild(doc.CreateElement("PluginBranch"));
            branch.AppendChild(doc.CreateElement("Paths")).AppendChild(doc.CreateElement("Folder")).InnerText = Folder;
        }

        public void Load(XmlDocument doc)
        {
            XmlNode node = doc.SelectSingleNode("Options/PluginBranch/Paths/Folder");
            if (node != null) Folder = node.InnerText;
        }

        public bool IsDBOptions { get { return false; } }
    }

    public class OptionsTests
    {
        [Fact]
        public void Options_SavedToUserFile_LoadBackWithNestedBranch()
        {
            string dir = Path.Combine(Path.GetTempPath(), "opts-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            // An installed server machine: the options go to the per-user file.
            File.WriteAllText(dir + "VelraTro.exe", "");
            File.WriteAllText(dir + "InstallLog.xml", "<log/>");
            ApplicationOptions.ProgramPath = dir;
            ApplicationOptions.SetupPath = dir;
            ApplicationOptions.SetupPathServer = dir;
            ApplicationOptions.DataPath = dir;
            Options.Instance = null;
            Options.Instance.ViewOptions.ShowDeletedElements = true;
            Options.Instance.ConnectOptions.PortClient = 34567;
            Options.Instance.AddBranch("PluginBranch", new PluginBranchOptions { Folder = "/srv/import" });

            Options.Instance.SaveToXml();
            Options.Instance = null;
            PluginBranchOptions branch = new PluginBranchOptions();
            Options.Instance.AddBranch("PluginBranch", branch);

            Assert.True(File.Exists(dir + "optionsnew_" + Environment.UserName + ".xml"));
            Assert.True(Options.Instance.ViewOptions.ShowDeletedElements);
            Assert.Equal(34567, Options.Instance.ConnectOptions.PortClient);
            Assert.Equal("/srv/import", branch.Folder);
        }
    }
}
