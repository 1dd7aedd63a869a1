/*
 * Packs the program's .pdb symbol files into a zip archive, which can be saved through a file
 * dialog, to a given path or to any stream. Save(Stream) copies the files into a temporary folder
 * and zips that folder into the stream.
 */
using System.IO;
using System.Collections.Generic;
using Calculation.Service;
using Service;

namespace Calculation.HelperClasses
{
    public class SavePDBHelper
    {
        public void Save()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Архивы (*.zip)|*.zip";
            saveFileDialog.FileName = "pdb.zip";
            // Nothing is written if the dialog is cancelled.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SaveToFile(saveFileDialog.FileName);
            }
        }

        public void SaveToFile(string path)
        {
            // The file is created or overwritten; the stream is closed even if Save throws.
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                Save(fileStream);
            }
        }

        public void Save(Stream stream)
        {
            string folder = ApplicationOptions.TempPath + "\\Application.PDB\\";
            // The folder is emptied first so files from an earlier run cannot end up in the
            // archive.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);

            string path = ApplicationOptions.ProgramPath;

            Dictionary<string, string> files = new Dictionary<string, string>();
            files.Add(path + "Database.pdb", "Database.pdb");
            files.Add(path + "Controls.pdb", "Controls.pdb");
            files.Add(path + "Alneza.pdb", "Alneza.pdb");
            files.Add(path + "VelraTro.pdb", "VelraTro.pdb");
            files.Add(path + "Service.pdb", "Service.pdb");
            files.Add(path + "BaseControls.pdb", "BaseControls.pdb");
            foreach (KeyValuePair<string, string> keyValue in files)
            {
                // Symbol files missing from the program folder are skipped, so the archive holds
                // only those that exist.
                if (File.Exists(keyValue.Key))
                {
                    File.Copy(keyValue.Key, folder + keyValue.Value, true);
                }
            }

            // The copied folder stays in place after zipping and is removed at the start of the
            // next save.
            ZipHelper.ZipFolder(folder, stream);
        }

    }
}
