// Stand-in for QLicense's LicenseHandler. There is no verification key here, so every licence is refused.
using System;
using System.Security.Cryptography;
using System.Text;
using Calculation.Interfaces;

namespace QLicense
{
    public static class LicenseHandler
    {
        /// <summary>
        /// Always refuses: the status becomes Invalid and no licence object is returned.
        /// </summary>
        public static object ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData, ref LicenseStatus licStatus, ref string validationMsg)
        {
            licStatus = LicenseStatus.Invalid;
            validationMsg = "Лицензия не может быть проверена";
            return null;
        }

        /// <summary>
        /// A machine id for the application: MD5 of the application and machine names, in hex.
        /// </summary>
        public static string GenerateUID(string appName)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(appName + "|" + Environment.MachineName));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
