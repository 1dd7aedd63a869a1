/*
 * Serializable result of parsing a license that holds the license string, a message and a
 * LicenseStatus.
 */
using System;

namespace Calculation.Interfaces
{
	[Serializable]
	public class ParseLicenseData
	{
		private string licenseStr;

		public string LicenseStr
		{
			get { return licenseStr; }
			set { licenseStr = value; }
		}

		private string message;

		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		/// <summary>
		/// Stays UNDEFINED, value 0, until Status is set.
		/// </summary>
		private LicenseStatus status;

		public LicenseStatus Status
		{
			get { return status; }
			set { status = value; }
		}
	}
}
