/*
 * Remotely callable endpoint for the mobile app. SendData takes a command name and a DObject
 * buffer carrying an integer Platform, and passes the request to a new
 * UpdateMobileApplicationService.
 */
using System;
using System.Data;
using System.Data.Common;
using Calculation.Database;
using Calculation.Service;
using Calculation.Interfaces;
using Zyan.Communication;
using System.Windows.Forms;

namespace CalculationServer.Services
{
    public class MobileZyanConnection : MarshalByRefObject, IUpdateMobileApplicationConnection
    {
        public byte[] SendData(string command, byte[] data)
        {
            byte[] result = null;
            // Requests to one instance are handled one at a time.
            lock (this)
            {
                if (command == "GETVERSION")
                {
                    // GETVERSION answers with a DObject buffer holding Version, which is an empty
                    // string when no installer is available.
                    DObject obj = DObject.Load(data);
                    int platform = Convert.ToInt32(obj.GetValue("Platform"));
                    UpdateMobileApplicationService s = new UpdateMobileApplicationService();
                    string ver = s.GetVersion((MobilePlatform)platform);
                    DObject rv = new DObject();
                    rv.SetValue("Version", ver);
                    result = rv.SaveBuffer();
                    return result;
                }
                else if (command == "UPDATE")
                {
                    //прием данных с телефона
                    DObject obj = DObject.Load(data);
                    int platform = Convert.ToInt32(obj.GetValue("Platform"));
                    UpdateMobileApplicationService s = new UpdateMobileApplicationService();
                    // UPDATE returns the raw installer bytes, or null when the file is missing.
                    result = s.GetInstaller((MobilePlatform)platform);
                    return result;
                }
                // Any other command name throws.
                throw new Exception("Комманда не распознана");
            }
        }
    }
}
