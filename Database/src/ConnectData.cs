/*
 * Holds the credentials, machine name and platform of a connection as plain get/set properties
 * over private fields, and is serializable so the values travel with the object.
 */
using System;
using System.Runtime.CompilerServices;
using Service;

namespace Calculation.Database
{
	[Serializable]
	public class ConnectData
	{
		private string userName;

		private string password;

		private string machineName;

		private Platform platform;

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public string MachineName
		{
			get
			{
				return machineName;
			}
			set
			{
				machineName = value;
			}
		}

		public Platform Platform
		{
			get
			{
				return platform;
			}
			set
			{
				platform = value;
			}
		}

		/// <summary>
		/// Only the user name and password are set here; MachineName and Platform keep their
		/// defaults until they are assigned.
		/// </summary>
		public ConnectData(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}
	}
}
