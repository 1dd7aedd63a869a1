using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Service;
using System;
using System.IO;
using System.Linq;


namespace Calculation.Controls.Service
{
    public class LogHelper : ILogHelper
    {
        public static void CreateLog(Exception ex = null, bool silent = true, string name = "")
        {
            // The dialog is never shown here; it only captures the screenshot and serializes it
            // into the stream.
            CommonErrorDialog dlg = new CommonErrorDialog(null, "");
            dlg.CreateScreenshot();
            IxsafenStream ms = new IxsafenStream();
            dlg.Save(ms);
            CreateLog(ms, silent, name);
        }

        void ILogHelper.CreateLog(Exception ex = null, bool silent = true, string name = "")
        {
            CreateLog(ex, silent, name);
        }

        /// <summary>
        /// Создает лог в базе данных (раздел WorkLog)
        /// </summary>
        /// <param name="ms">Поток с данными лога. После записи закрывается</param>
        /// <param name="silent">Если true, то сообщение об отсутствии подключения не выводится</param>
        /// <param name="name">Имя записи лога</param>
        public static void CreateLog(IxsafenStream ms, bool silent, string name)
        {
            // The stream is rewound after the dialog has written to it, so reading starts from the
            // beginning.
            ms.Position = 0;

            if (Part.ActivePart != null)
            {
                BaseChapter chap = Part.GetChapter("WorkLog");

                if (chap != null)
                {
                    dynamic wl = chap.CreateObject();
                    wl.ComputerName = Environment.MachineName;
                    wl.Name = name;

                    // The record is saved first, so it exists before the binary property is
                    // attached to it as its parent and saved separately.
                    wl.Save();

                    BinaryProperty prop = new BinaryProperty
                    {
                        Name = "WorkLog"
                    };
                    try
                    {
                        prop.DataValue = ms.ToArray();
                    }
                    finally
                    {
                        // The stream is closed even if copying fails; when there is no active part
                        // or no WorkLog chapter, it is closed at the end of the method.
                        ms.Close();
                    }

                    prop.Parent = wl;
                    DatabaseHelper.Connector.SaveProperty(prop);
                }
            }
            else
            {
                // Without an active part nothing is stored, and the error message appears only
                // when silent is false.
                if (!silent)
                    IxsafenMessage.ShowError("Нет подключения к базе данных");
            }
            ms.Close();
        }

        public static void SaveLog(DBObject obj, string path)
        {
            BinaryProperty prop = DatabaseHelper.Connector.LoadProperty(obj, "WorkLog", obj.ObjectType) as BinaryProperty;
            // Nothing is written when the record has no WorkLog data; otherwise FileMode.Create
            // overwrites any existing file at path.
            if (prop!=null && prop.DataValue!=null)
            {
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    fs.Write(prop.DataValue, 0, prop.DataValue.Length);
                }
            }
        }
    }
}
