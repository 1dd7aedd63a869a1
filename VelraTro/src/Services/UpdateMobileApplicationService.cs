/*
 * Serves the Android installer package kept in the program folder. GetInstaller returns the file's
 * bytes, and GetVersion derives a version string from the file's last write time.
 */
using System;
using Calculation.Database;
using System.IO;
using Calculation.Database.Interfaces;
using Calculation.Service;
using Calculation.Interfaces;
using Service;

namespace CalculationServer.Services
{
    internal class UpdateMobileApplicationService: ServerService, IUpdateMobileApplication
    {
        string pathToFile = "";
        public UpdateMobileApplicationService()
        {
            // The file path is fixed once, at construction, from ApplicationOptions.ProgramPath.
            string path = global::Service.ApplicationOptions.ProgramPath + "\\AlnezaAndroid.AlnezaAndroid.apk";
            if (global::Service.ApplicationOptions.InstanceName.ToLower().Contains("test") )
            {
            }
            pathToFile = path;
        }

        #region IUpdateMobileApplication Members

        public byte[] GetInstaller(MobilePlatform platform)
        {
            byte[] result = null;
            string file = pathToFile;
            if (File.Exists(file))
                result = File.ReadAllBytes(file);
            return result;
        }

        public string GetVersion(MobilePlatform platform)
        {
            string file = pathToFile;
            // In debug mode, or when the file is missing, the version is an empty string.
            if (File.Exists(file) && !global::Service.ApplicationOptions.DebugMode)
            {
                DateTime dt = File.GetLastWriteTime(file);
                Calculation.Service.LogManager.Add("Запросили версию обновления android " + file + " - " + dt.ToString(), false);
                // The version is the write time in ticks, so a newer copy of the file gives a
                // larger number.
                return dt.Ticks.ToString();
            }
            return "";
        }

        #endregion
    }
}
