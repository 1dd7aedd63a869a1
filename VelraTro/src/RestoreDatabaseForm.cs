/*
 * Lets the user pick a backup file for the database and one for the recycle bin, returning OK from
 * the Restore button so the caller can read DBFile and RecycleFile. Both pickers share one
 * pattern: once an existing file is chosen, its path goes into the text box; if it is an .mdf, the
 * matching log combo box is enabled and filled with the .ldf files from the same folder. Any other
 * extension leaves the log combo disabled, which is also how the constructor starts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors.Controls;

namespace CalculationServer
{
    public partial class RestoreDatabaseForm : Form
    {
        public RestoreDatabaseForm()
        {
            // The log combo boxes are disabled after InitializeComponent, so they stay unusable
            // until an .mdf has been chosen.
            InitializeComponent();
            pcbDBLogFile.Enabled = false;
            pcbRecycleLogFile.Enabled = false;
        }

        /// <summary>
        /// The chosen backup of the database and of the recycle bin ("" when none).
        /// </summary>
        public string DBFile
        {
            get { return ptbDBFIle.Text; }
        }

        public string RecycleFile
        {
            get { return ptbRecycleFile.Text; }
        }

        private void ptbDBFIle_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Резервная копия БД (*.bak;*.sql)|*.bak;*.sql|Файл БД (*.mdf)|*.mdf";
            // With name validation off, the dialog can return a typed name that does not exist, so
            // the File.Exists check below decides whether anything changes. Cancelling or picking
            // a missing file keeps the previous choice.
            openFileDialog.ValidateNames = false;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (openFileDialog.FileName != String.Empty && File.Exists(openFileDialog.FileName))
                {
                    ptbDBFIle.Text = openFileDialog.FileName;
                    pcbDBLogFile.Items.Clear();
                    // The comparison is case-sensitive, so "Calc.MDF" gives ".MDF" and leaves the
                    // log combo disabled.
                    if (Path.GetExtension(openFileDialog.FileName) == ".mdf")
                    {
                        pcbDBLogFile.Enabled = true;
                        string dir = Path.GetDirectoryName(openFileDialog.FileName);
                        IEnumerable<string> files = Directory.EnumerateFiles(dir, "*.ldf");
                        int selIndex = 0;
                        foreach (string file in files)
                        {
                            string fileName = Path.GetFileName(file);
                            // This is a substring match, and each hit overwrites selIndex, so the
                            // last matching file wins. For D:\db\Calc.mdf with Calc_log.ldf and
                            // Other.ldf, Calc_log.ldf is preselected. If nothing matches, index 0
                            // is selected.
                            if (fileName.Contains(Path.GetFileNameWithoutExtension(openFileDialog.FileName)))
                                selIndex = pcbDBLogFile.Properties.Items.Add(fileName);
                            else
                                pcbDBLogFile.Properties.Items.Add(fileName);
                        }
                        pcbDBLogFile.SelectedIndex = selIndex;
                    }
                    else
                        pcbDBLogFile.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Same steps as the database picker, applied to the recycle-bin text box and its log combo
        /// box.
        /// </summary>
        private void ptbRecycleFile_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Резервная копия БД (*.bak;*.sql)|*.bak;*.sql|Файл БД (*.mdf)|*.mdf";
            openFileDialog.ValidateNames = false;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (openFileDialog.FileName != String.Empty && File.Exists(openFileDialog.FileName))
                {
                    ptbRecycleFile.Text = openFileDialog.FileName;
                    pcbRecycleLogFile.Items.Clear();
                    if (Path.GetExtension(openFileDialog.FileName) == ".mdf")
                    {
                        pcbRecycleLogFile.Enabled = true;
                        string dir = Path.GetDirectoryName(openFileDialog.FileName);
                        IEnumerable<string> files = Directory.EnumerateFiles(dir, "*.ldf");
                        int selIndex = 0;
                        foreach (string file in files)
                        {
                            string fileName = Path.GetFileName(file);
                            if (fileName.Contains(Path.GetFileNameWithoutExtension(openFileDialog.FileName)))
                                selIndex = pcbRecycleLogFile.Properties.Items.Add(fileName);
                            else
                                pcbRecycleLogFile.Properties.Items.Add(fileName);
                        }
                        pcbRecycleLogFile.SelectedIndex = selIndex;
                    }
                    else
                        pcbRecycleLogFile.Enabled = false;
                }
            }
        }
    }
}
