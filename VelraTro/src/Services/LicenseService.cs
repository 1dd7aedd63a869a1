/*
 * Loads and checks the program's license against a certificate embedded in the assembly. The first
 * read of Instance creates the service and runs CheckLicense. CheckLicense resets the state, reads
 * the public key resource and parses license.lic from the program folder, leaving the license,
 * status and message in fields that the getters return. ActivateLicense writes a new license file
 * and runs the check again, while ParseLicenseFromBASE64String checks a given string without
 * changing that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QLicense;
using Service;
using CalculationServer;
using Calculation.Service;
using CalculationServer.Service;
using Calculation.Interfaces;
using Calculation.Database;

namespace CalculationServer.Services
{
    class LicenseService : ServerService, ILicenseService
    {
        private static LicenseService instance;
        private byte[] _certPubicKeyData;
        private string _msg;
        private QLicense.AlnezaLicense _lic;
        private LicenseStatus _status;
     

        public LicenseService()
        {

        }
        /// <summary>
        /// Only the instance made through this property is checked; a service built with the public
        /// constructor holds no key or license until ActivateLicense is called.
        /// </summary>
        internal static LicenseService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LicenseService();
                    instance.CheckLicense();
                }
                return LicenseService.instance;
            }
        }

        public AlnezaLicense License
        {
            get { return _lic; }
        }

        private void CheckLicense()
        {
            _lic = null;
            _msg = String.Empty;
            // Reset first, so values from an earlier check don't survive this one.
            _status = LicenseStatus.Invalid;

            Assembly curAsm = Assembly.GetExecutingAssembly();
            using (MemoryStream ms = new MemoryStream())
            {
                // The certificate is an embedded resource of this assembly, and its bytes are the
                // public key data used to verify licenses.
                curAsm.GetManifestResourceStream("CalculationServer.LicenseVerify.cer").CopyTo(ms);
                _certPubicKeyData = ms.ToArray();
            }

            if (File.Exists(ApplicationOptions.ProgramPath + "license.lic"))
            {
                // LicenseHandler fills in the status and message through the ref arguments.
                _lic = (AlnezaLicense)LicenseHandler.ParseLicenseFromBASE64String(typeof(AlnezaLicense),
                    File.ReadAllText(ApplicationOptions.ProgramPath + "license.lic"), _certPubicKeyData, ref _status, ref _msg);
            }
            else
            {
                _status = LicenseStatus.Invalid;
                _msg = "Файл лицензии не найден";
            }
        }

        public string GetLicenseInfo()
        {
            // With a parsed license, the message is appended in upper case on its own line;
            // without one, the message alone is returned.
            if (_lic != null)
                return _lic.GetLicenseInfo(null) + Environment.NewLine + _msg.ToUpper();
            else
                return _msg;
        }

        public LicenseStatus GetLicenseStatus()
        {
            return _status;
        }

       

        public byte[] GetPublicKeyData()
        {
            return _certPubicKeyData;
        }

        public void ActivateLicense(string licensestr)
        {
            File.WriteAllText(Path.Combine(ApplicationOptions.ProgramPath, "license.lic"), licensestr);
            // Re-running the check updates the license, status and message from the file just
            // written.
            CheckLicense();
        }

        public string GenerateUID(string appName)
        {
            return LicenseHandler.GenerateUID(appName);
        }

        public ParseLicenseData ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData)
        {
            ParseLicenseData result = new ParseLicenseData();
            string lStr="";
            LicenseStatus status = default(LicenseStatus);
            string msg = null;
            // The string is verified against the key loaded by CheckLicense and is always parsed
            // as an AlnezaLicense.
            AlnezaLicense lic = (AlnezaLicense)LicenseHandler.ParseLicenseFromBASE64String(typeof(AlnezaLicense),
                   licenseString, _certPubicKeyData, ref status, ref msg);

            if (lic != null)
                lStr= lic.GetLicenseInfo(null);
            else
                lStr="Лицензия не распознана";

            // The service's own license, status and message are left unchanged.
            result.LicenseStr = lStr;
            result.Message = msg;
            result.Status = status;

            return result;
        }
    }
}
