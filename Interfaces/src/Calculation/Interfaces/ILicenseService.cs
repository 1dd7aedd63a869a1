/*
 * License status codes and the server service that reports license info and status, supplies
 * public key bytes, activates a license string, generates a UID for an app name and parses a
 * Base64 license string into ParseLicenseData.
 */
using System;

namespace Calculation.Interfaces
{
    public enum LicenseStatus
    {
        UNDEFINED = 0,
        VALID = 0x1,
        INVALID = 0x2,
        /// <summary>
        /// CRACKED and EXPIRED both equal 4, as do Expired and Trial2, so a status of 4 matches all
        /// four names, while Trial, NotActive and Invalid all equal INVALID, 2.
        /// </summary>
        CRACKED = 4,
        EXPIRED = 4,
        Registered = VALID,
        Active = VALID,
        Invalid = INVALID,
        NotActive = INVALID,
        Trial = INVALID,
        Expired = EXPIRED,
        Trial2 = EXPIRED
    }

	[ComonServerService]
	public interface ILicenseService
	{
		string GetLicenseInfo();
		LicenseStatus GetLicenseStatus();
		byte[] GetPublicKeyData();
		void ActivateLicense(string licensestr);
		string GenerateUID(string appName);
		ParseLicenseData ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData);
	}
}
