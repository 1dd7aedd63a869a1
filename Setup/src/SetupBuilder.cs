using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Deployment.Compression.Cab;
using Setup.Elements;

namespace Setup
{
    /// <summary>
    /// Builds the setup data from the folder SourceDir: every file of every component is copied
    /// from its source folder under its Id into SetupDataFolder, which client installs read, and
    /// the same files are packed into pack.cab in SetupFolder, which server installs unpack.
    /// </summary>
    class SetupBuilder
    {
        public void Build(BackgroundWorker bw)
        {
            Fragment fr = SetupData.GetData();
            List<Setup.Elements.File> files = new List<Setup.Elements.File>();
            foreach (Feature f in fr.Features)
                foreach (Setup.Elements.Component c in f.Components)
                    foreach (Setup.Elements.File fl in c.Files)
                        if (!(fl is RemovedFile))
                            files.Add(fl);

            string dataFolder = SettingsFile.Default.SetupDataFolder;
            System.IO.Directory.CreateDirectory(dataFolder);
            List<string> missing = new List<string>();
            for (int i = 0; i < files.Count; i++)
            {
                Setup.Elements.File fl = files[i];
                string source = Helper.CheckPath(fl.SourceDirectory) + fl.SourceFile;
                if (System.IO.File.Exists(source))
                    System.IO.File.Copy(source, dataFolder + fl.Id, true);
                else
                    missing.Add(source);
                bw.ReportProgress(i * 100 / files.Count);
            }
            new CabInfo(SettingsFile.Default.SetupFolder + "pack.cab").Pack(dataFolder);
            bw.ReportProgress(100);
            LogManager.AddLine("SetupBuilder: " + (files.Count - missing.Count) + " файлов в " + dataFolder);
            if (missing.Count > 0)
                throw new FileNotFoundException("Не найдены файлы:" + Environment.NewLine + string.Join(Environment.NewLine, missing));
        }
    }
}
