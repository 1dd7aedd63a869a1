/*
 * Watches the configured import-update folder and loads each DObject file created or changed there
 * into the active part. Both watcher events go through AutoLoad0, which filters by extension,
 * drops repeated events for the same path within five seconds and then calls AutoLoad. AutoLoad
 * reads the file as a DObject. When the import-changes chapter exists, it also records the file as
 * a new row holding its bytes. It then passes the object and the row to DObjectImportForm.Execute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Service;
using Service;

namespace Calculation.Forms.Import
{
    class DObjectListener
    {
        #region fields

        internal static DObjectListener Instance;
        FileSystemWatcher fw;
        /// <summary>
        /// Maps each path to the time of its last accepted event. Entries are never removed, so it
        /// holds one entry for every distinct file path seen.
        /// </summary>
        Dictionary<string, DateTime> lastTimes = new Dictionary<string, DateTime>();

        #endregion
        #region methods

        public DObjectListener()
        {
            fw = new FileSystemWatcher();
            // If the folder does not exist, the watcher is never enabled and no file is loaded
            // automatically.
            if (Directory.Exists(Options.Instance.ConnectOptions.PathImportUpdateFolder))
            {
                fw.Path = Options.Instance.ConnectOptions.PathImportUpdateFolder;
                fw.EnableRaisingEvents = true;
                fw.NotifyFilter =
                    NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.Size |
                    NotifyFilters.LastWrite | NotifyFilters.LastAccess;
                fw.Created += new FileSystemEventHandler(fw_Created);
                fw.Changed += new FileSystemEventHandler(fw_Changed);
            }
        }

        void fw_Changed(object sender, FileSystemEventArgs e)
        {
            AutoLoad0(e.FullPath);
        }

        void fw_Created(object sender, FileSystemEventArgs e)
        {
            AutoLoad0(e.FullPath);
        }

        public void AutoLoad(string path)
        {
            // Any exception, from loading, saving or Execute, is discarded, so a file that fails
            // ends the call without a message.
            try
            {
                if (!path.EndsWith(DObject.Extension))
                    return;

                if (Part.ActivePart == null) return;

                DObject obj = DObject.Load(path);
                Calculation.Database.Row row = null;
                // Without an import-changes chapter no record is written, and Execute gets a null
                // row.
                if (Part.ActivePart.FindChapter(GuidHelper.ImportChanges) != null)
                {
                    row = Part.ActivePart.FindChapter(GuidHelper.ImportChanges).CreateObject() as Calculation.Database.Row;
                    row.CreationTime = IxsafenDateTime.CurrentTime;
                    // Applyed starts false here; DObjectImportHelper sets it true once an import
                    // completes.
                    row["Applyed"] = false;
                    row["Name"] = System.IO.Path.GetFileNameWithoutExtension(path);
                    row["ImportType"] = obj.GetValue("FileType");
                    row = DatabaseHelper.Connector.CreateRow(row, true) as Calculation.Database.Row;

                    //работаем через MemoryStream инчае проблема: System.ConstraintException   {"Input data is larger than 15000 bytes. Use corresponding FileItem Service methods to access big size data."}= "Input data is larger than 15000 bytes. Use corresponding FileItem Service methods to access big size data."
                    BinaryProperty prop = new BinaryProperty();
                    prop.Name = Calculation.Forms.Import.DObjectImportForm.ImportBody;
                    FileStream fs = new FileStream(path, FileMode.Open);
                    try
                    {
                        byte[] bytes = new byte[fs.Length];
                        fs.Position = 0;
                        IxsafenStream stream = new IxsafenStream();
                        fs.CopyTo(stream);
                        stream.Position = 0;
                        prop.DataValue = new Calculation.Service.DataFile(stream).DataStream.GetBuffer();
                    }
                    finally
                    {
                        fs.Close();
                    }


                    prop.Parent = row;
                    DatabaseHelper.Connector.SaveProperty(prop);

                    row.CheckIn(false);
                }

                Calculation.Forms.Import.DObjectImportForm.Execute(obj, row, false);

            }
            catch
            {
            }
        }

        void AutoLoad0(string path)
        {
            try
            {
                if (!path.EndsWith(DObject.Extension))
                    return;

                if (Part.ActivePart == null) return;

                DateTime now = System.DateTime.Now;
                // Events within 5 seconds of the last accepted one for the same file are dropped;
                // other files are still loaded.
                lock (lastTimes)
                {
                    // The lock is needed because FileSystemWatcher raises events on thread-pool
                    // threads, so calls for several files can overlap.
                    DateTime last;
                    // Example: an event at t=0 s is accepted and stored. One at t=3 s is dropped
                    // (3 < 5) and does not update the stored time. One at t=6 s is accepted, since
                    // 6 s have passed since the last accepted event.
                    if (lastTimes.TryGetValue(path, out last) && (now - last).TotalSeconds < 5) return;
                    lastTimes[path] = now;
                }
                Thread.Sleep(100);
                AutoLoad(path);
            }
            catch
            {
            }
        }

        #region eventhandlers
        #endregion
    }
    #endregion


}
