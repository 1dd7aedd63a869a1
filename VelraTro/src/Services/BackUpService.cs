/*
 * Makes database backups for the server and restores MariaDB dumps. BackUp(force, all, hided) uses
 * the stored BackUpDate property and BackUpOptions to decide whether a backup is due. It then
 * picks the target folder, rewrites a drive letter through its DOS device mapping, and runs
 * BackUp(folder, all) either directly or on a BackgroundWorker. That method copies the file for
 * Access or Jet, issues BACKUP DATABASE for MS SQL or runs mysqldump for MySql, optionally
 * includes the recycle database, and records the new BackUpDate. Restore feeds dump files back
 * through the mysql client, and MappedDriveResolver turns drive-letter paths into UNC form through
 * WMI.
 */
using Calculation.Controls;
using Calculation.Controls.Setting;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Calculation.Service;
using CalculationServer.Properties;
using Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace CalculationServer.Services
{
    internal class BackUpService:ServerService,IBackUpService
    {
        /// <summary>
        /// Backing field for Instance; it is created on first access and reused afterwards.
        /// </summary>
        private static BackUpService instance;

        /// <summary>
        /// Resolves paths on mapped drives to UNC paths by querying Win32_LogicalDisk through WMI;
        /// paths that start with \\ are treated as UNC already.
        /// </summary>
        public class MappedDriveResolver
        {
            public String ResolveToUNC(String pPath)
            {
               
                if (pPath.StartsWith(@"\\"))
                {
                    // wasn't really a path on a mapped drive, we'll just return the path we were passed
                    return pPath;
                }
                else
                {

                    // The root is the provider name for a drive whose DriveType is 4, and the
                    // drive root such as C:\ otherwise, so a path on any other drive already
                    // starts with it and is returned unchanged.
                    String sRootUNCPath = ResolveToRootUNC(pPath);

                    if (pPath.StartsWith(sRootUNCPath))
                    {
                        return pPath;
                    }
                    else
                    {
                        // Example: for Z:\Data\a.txt with root \\host\share, the drive spec Z: is
                        // replaced, giving \\host\share\Data\a.txt.
                        return pPath.Replace(GetDriveLetter(pPath), sRootUNCPath);
                    }

                }
            }

            public String ResolveToRootUNC(String pPath)
            {
                System.Management.ManagementObject mo = new System.Management.ManagementObject();
                if (pPath.StartsWith (@"\\"))
                {
                    // For UNC input the root comes from Directory.GetDirectoryRoot, with no WMI
                    // query.
                    return System.IO.Directory.GetDirectoryRoot(pPath);
                }
                else
                {
                    String driveSpec = GetDriveLetter(pPath);
                    // The WMI object is keyed by the drive spec without a trailing separator, for
                    // example Z:.
                    mo.Path = new System.Management.ManagementPath(String.Format("Win32_LogicalDisk='{0}'", driveSpec));


                    uint driveType = Convert.ToUInt32(mo["DriveType"]);
                    String driveProvider = Convert.ToString(mo["ProviderName"]);

                    mo = null;

                    // Only DriveType 4 yields ProviderName; any other type yields the drive spec
                    // followed by the directory separator, for example C:\.
                    if (driveType == 4)
                    {
                        return driveProvider;
                    }
                    else
                    {
                        return driveSpec + System.IO.Path.DirectorySeparatorChar;
                    }
                }
            }

            public bool isNetworkDrive(String pPath)
            {
                System.Management.ManagementObject mo = new System.Management.ManagementObject();
                // UNC paths count as network paths without a WMI query; other paths are checked
                // for DriveType 4.
                if (pPath.StartsWith(@"\\"))
                {
                    return true;
                }
                else
                {
                    String driveSpec = GetDriveLetter(pPath);
                    mo.Path = new System.Management.ManagementPath(String.Format("Win32_LogicalDisk='{0}'", driveSpec));
                    uint driveType = Convert.ToUInt32(mo["DriveType"]);
                    mo = null;
                    return (driveType == 4);
                }
            }
            public string GetDriveLetter(string pPath)
            {
                if (pPath.StartsWith(@"\\"))
                {
                    throw new ArgumentException("A UNC path was passed to GetDriveLetter");
                }
                else
                {
                    // GetDirectoryRoot of C:\a\b is C:\, and stripping the separator leaves C:.
                    return System.IO.Directory.GetDirectoryRoot(pPath).Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "");
                }
            }

        }
       
        /// <summary>
        /// Win32 imports; GetDriveMapping uses QueryDosDevice to read the device target of a drive
        /// letter.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool DefineDosDevice(int flags, string devname, string path);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int QueryDosDevice(string devname, StringBuilder buffer, int bufSize);

        /// <summary>
        /// Created on the first read and returned on every later read.
        /// </summary>
        internal static BackUpService Instance
        {
            get
            {

                if (instance == null)
                    instance = new BackUpService();
                return instance;

            }


        }

        /// <summary>
        /// Returns the device target of a drive letter with its first four characters removed. It
        /// returns an empty string when QueryDosDevice fails with error 2, and throws a
        /// Win32Exception built from the last Win32 error on other failures. BackUp uses the result
        /// only when its second character is a colon.
        /// </summary>
        public static string GetDriveMapping(char letter)
        {
            const int MAX_DEVICE_PATH = 259;
            StringBuilder target = new StringBuilder(MAX_DEVICE_PATH);
            if (QueryDosDevice(devName(letter), target, target.Capacity) == 0)
            {
                int error = Marshal.GetLastWin32Error();
                if (error == 2) return "";
                throw new System.ComponentModel.Win32Exception();
            }
            return target.ToString().Substring(4);
        }
        private static string devName(char letter)
        {
            // Builds the device name that QueryDosDevice expects; for example 'z' becomes Z:.
            return new string(char.ToUpper(letter), 1) + ":";
        }

        public string BackUp(bool force, bool all, bool hided)
        {
            // The non-short-circuit | evaluates both sides. A forced backup runs even when Days is
            // 0 or less; otherwise Days must be positive.
            if (BackUpOptions.Instance.Days > 0 | force)
            {
                IUserPropertiesService propertyService = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<IUserPropertiesService>();
                DateTime backUpDate = IxsafenDateTime.MinValue;
                // The last backup time is kept as a property of user 0. BackUp(folder, all) writes
                // it in the invariant culture and it is parsed back the same way; when no value is
                // stored, the minimum date makes the backup due at once.
                var value = propertyService.GetProperty(0, "BackUpDate");
                if (value != null)
                {
                    backUpDate = DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
                // Example: with Days 7 and the last backup at 10:00 on some day, a non-forced call
                // runs only after 10:00 seven days later.
                if (force || DateTime.Now > backUpDate.AddDays(BackUpOptions.Instance.Days))
                {
                    string path = BackUpOptions.Instance.Path;

                    // A path of \ or null falls back to the database folder.
                    if (path == @"\" || path == null)
                    {
                        path = ApplicationOptions.DatabasePath;
                    }



                    LogManager.Add("Создаем бекап БД " + path);
                    // An empty path skips the backup, and the method returns an empty string.
                    if (path.Length > 0)
                    {
                        // On Windows NT the drive letter of the path is looked up; other platforms
                        // get an empty mapping, which skips the rewrite.
                        string ddName = Environment.OSVersion.Platform == PlatformID.Win32NT ? GetDriveMapping(path[0]) : "";
                        // Only a mapping to another drive letter is applied by swapping the first
                        // two characters for it; for example, the path Z:\Back with the mapping
                        // C:\Data becomes C:\Data\Back.
                        if (ddName.Length > 1 && ddName[1] == ':')
                        {
                            path = path.Remove(0, 2);
                            path = path.Insert(0, ddName);

                        }

                        // In hidden mode the backup runs on a BackgroundWorker and the caller gets
                        // an empty string at once; file names are then discarded and errors only
                        // reach the log through bw_DoWork.
                        if (hided)
                        {
                            BackgroundWorker bw = new BackgroundWorker();
                            bw.DoWork += bw_DoWork;
                            // The argument order (path, then all) must match the indexes that
                            // bw_DoWork reads.
                            bw.RunWorkerAsync(new object[] { path, all });
                            return "";
                        }
                        else
                        {
                            return BackUp(path, all);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns null when the folder does not exist. Otherwise it returns the created file names
        /// separated by newlines, which is empty when no branch matches the database type. Any
        /// exception is logged and rethrown.
        /// </summary>
        public string BackUp(string folder,bool all)
        {
            try
            {
                string result = "";
                if (System.IO.Directory.Exists(folder))
                {
                    // The file check matters only for Access and Jet, which are backed up by
                    // copying the database file.
                    string databasePath = ApplicationOptions.DatabasePath + Settings.Default.DatabaseName;
                    string newName =  "";

                    if (File.Exists(databasePath))
                    {
                        if (DatabaseHelper.DBType == DBType.Access || DatabaseHelper.DBType == DBType.Jet)
                        {
                            var ext = Path.GetExtension(Settings.Default.DatabaseName);
                            var name = Path.GetFileNameWithoutExtension(Settings.Default.DatabaseName);

                            // The time stamp uses dots, which keeps colons out of the file name
                            // because Windows does not allow them there. For example, data.mdb
                            // becomes folder\data(dd.MM.yyyy HH.mm.ss).mdb with the current time,
                            // and File.Copy overwrites a file of the same name.
                            newName = folder + String.Format("\\{0}({1}){2}", name, DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss"), ext);
                            result += newName;
                            File.Copy(databasePath, newName, true);
                        }

                    }


                    if (DatabaseHelper.DBType == DBType.MsSql)
                    {
                        // The LocalConnector's main connection is cast to SqlConnection; BACKUP
                        // DATABASE writes the .bak file on the SQL Server machine, so the path is
                        // resolved there.
                        SqlConnection conn = (DataSchema.Instance.Connector as LocalConnector).Connection as SqlConnection;

                            // The database name passed to BACKUP is the configured name without
                            // its extension.
                            var name = Path.GetFileNameWithoutExtension(Settings.Default.DatabaseName);

                            newName = folder + String.Format("\\{0}({1}).bak", name, DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss"));
                            result += newName;

                            SqlCommand com = new SqlCommand("", conn);
                            com.CommandText = "BACKUP DATABASE @name TO DISK=@path;";
                            com.Parameters.AddWithValue("@name", name);
                            com.Parameters.AddWithValue("@path", newName);
                            // CommandTimeout is in seconds, so this long limit keeps a large
                            // backup from hitting the default timeout.
                            com.CommandTimeout = 200000;
                            com.ExecuteNonQuery1();

                        LogManager.Add("Создана резервнаяя копия " + newName);

                        // The recycle database is included when BackUpAll or the all argument is
                        // set, a recycle name is configured and Connection1 exists; its file name
                        // is appended on a new line of the result.
                        if (BackUpOptions.Instance.BackUpAll | all)
                        {
                            if (!String.IsNullOrEmpty(Settings.Default.RecycleDatabaseName) && (DataSchema.Instance.Connector as LocalConnector).Connection1 != null)
                            {
                                conn = (DataSchema.Instance.Connector as LocalConnector).Connection1 as SqlConnection;

                                name = Path.GetFileNameWithoutExtension(Settings.Default.RecycleDatabaseName);

                                newName = folder + String.Format("\\{0}({1}).bak", name, DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss"));
                                result += Environment.NewLine + newName;

                                com = new SqlCommand("", conn);
                                com.CommandText = "BACKUP DATABASE @name TO DISK=@path;";
                                com.Parameters.AddWithValue("@name", name);
                                com.Parameters.AddWithValue("@path", newName);
                                com.CommandTimeout = 200000;
                                com.ExecuteNonQuery1();
                                LogManager.Add("Создана резервная копия " + newName);
                            }

                        }
                       
                    }
                    // MariaDB: a dump of each database made by mysqldump.
                    if (DatabaseHelper.DBType == DBType.MySql)
                    {
                        // Unlike the MS SQL branch, the dump file name keeps the configured
                        // DatabaseName as it stands, followed by the time stamp and .sql.
                        newName = folder + String.Format("\\{0}({1}).sql", Settings.Default.DatabaseName, DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss"));
                        result += newName;
                        DumpDatabase(Settings.Default.DatabaseName, newName);
                        if ((BackUpOptions.Instance.BackUpAll | all) && !String.IsNullOrEmpty(Settings.Default.RecycleDatabaseName) && (DataSchema.Instance.Connector as LocalConnector).Connection1 != null)
                        {
                            newName = folder + String.Format("\\{0}({1}).sql", Settings.Default.RecycleDatabaseName, DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss"));
                            result += Environment.NewLine + newName;
                            DumpDatabase(Settings.Default.RecycleDatabaseName, newName);
                        }
                    }
                    // BackUpDate is updated whenever the folder exists and nothing threw, even if
                    // no branch above produced a file.
                    IUserPropertiesService propertyService = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<IUserPropertiesService>();
                    propertyService.SetProperty(0, "BackUpDate", DateTime.Now.ToString(CultureInfo.InvariantCulture));


                    return result;
                }
                return null;

            }
            catch (Exception ex)
            {
                LogManager.Instance.AddLine("ОШИБКА создания резервной копии " + ExceptionHelper.GetErrorText(ex, true), true);
                // Rethrows after logging, so direct callers see the error; on the background path
                // bw_DoWork catches it again.
                throw;
            }

        }

        /// <summary>
        /// Writes the dump of a MariaDB database of the settings' server into a file.
        /// </summary>
        private static void DumpDatabase(string databaseName, string fileName)
        {
            // The program's paths join with '\'; the tool gets the file name of this system.
            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            // Host and user come from the settings. --single-transaction dumps transactional
            // tables from one consistent snapshot, and --result-file makes mysqldump write the
            // file itself.
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("mysqldump",
                String.Format("-h {0} -u {1} --single-transaction --result-file=\"{2}\" {3}", Settings.Default.Server, Settings.Default.DatabaseUserName, fileName, databaseName));
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            // The decrypted password reaches the child process through the MYSQL_PWD environment
            // variable rather than through the argument list.
            info.EnvironmentVariables["MYSQL_PWD"] = SecureIt.DecryptString(Settings.Default.DataBasePassword);
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
            {
                // Standard error is read to the end before WaitForExit, so the child cannot block
                // on a full stderr pipe while the parent waits.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit code throws with the captured stderr text, which aborts BackUp
                // and passes through its log-and-rethrow.
                if (process.ExitCode != 0)
                    throw new Exception("mysqldump: " + error);
            }
            LogManager.Add("Создана резервная копия " + fileName);
        }

        /// <summary>
        /// Restores the databases from the files a backup wrote (on MariaDB the dumps of BackUp): the main database from
        /// file, the recycle database from recycleFile when one is chosen.
        /// </summary>
        public void Restore(string file, string recycleFile)
        {
            // Only MySql databases are restored; for any other type the call returns without doing
            // anything.
            if (DatabaseHelper.DBType != DBType.MySql)
                return;
            // The main database is restored first, so a failure throws before the recycle database
            // is touched.
            RestoreDatabase(Settings.Default.DatabaseName, file);
            if (!String.IsNullOrEmpty(recycleFile) && !String.IsNullOrEmpty(Settings.Default.RecycleDatabaseName))
                RestoreDatabase(Settings.Default.RecycleDatabaseName, recycleFile);
        }

        /// <summary>
        /// Reads a dump into a MariaDB database of the settings' server.
        /// </summary>
        private static void RestoreDatabase(string databaseName, string fileName)
        {
            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            // The mysql client runs the dump's SQL against the named database, reading it from
            // standard input.
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("mysql",
                String.Format("-h {0} -u {1} {2}", Settings.Default.Server, Settings.Default.DatabaseUserName, databaseName));
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MYSQL_PWD"] = SecureIt.DecryptString(Settings.Default.DataBasePassword);
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
            {
                // Standard error is drained asynchronously before the dump is written to standard
                // input, so neither pipe can stall the other.
                var error = process.StandardError.ReadToEndAsync();
                using (FileStream dump = File.OpenRead(fileName))
                    dump.CopyTo(process.StandardInput.BaseStream);
                // Closing standard input signals the end of the dump; without it mysql would keep
                // waiting and WaitForExit would not return.
                process.StandardInput.Close();
                process.WaitForExit();
                // The asynchronous read finishes once the process exits, so Result holds the full
                // stderr text.
                if (process.ExitCode != 0)
                    throw new Exception("mysql: " + error.Result);
            }
            LogManager.Add("Восстановлена база данных " + databaseName + " из " + fileName);
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Unpacks the object[] built in BackUp(force, all, hided): index 0 is the folder
                // and index 1 is the all flag.
                string path = (string)(e.Argument as Array).GetValue(0);
                bool all = (bool)(e.Argument as Array).GetValue(1);
                BackUp(path, all);
            }
            catch (Exception ex)
            {
                // No RunWorkerCompleted handler is attached, so errors are logged here and the
                // returned file names are discarded.
                Program.LogManager.AddLine(CommonErrorDialog.GetErrorText(ex), true);
            }
        }






    }
}
