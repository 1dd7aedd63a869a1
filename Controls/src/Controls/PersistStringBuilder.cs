/*
 * Turns a type name and a set of string pairs into one text of the form "type~key:value@key:value"
 * and parses such text back into Type and Properties.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Controls
{
	public class PersistStringBuilder
	{
		private String type;
		private Dictionary<String, String> properties = new Dictionary<String, String>();

		public PersistStringBuilder()
		{
		}
		public PersistStringBuilder(String persistString)
		{
			this.SetString(persistString);
		}
		/// <summary>
		/// Type "A.B" with x=1 and y=2 gives "A.B~x:1@y:2"; with no properties the result is
		/// "A.B~".
		/// </summary>
		public String GetString()
		{
			String res = "";
			foreach (KeyValuePair<String,String> s in Properties)
			{
				res = res + s.Key + ":" + s.Value + "@";
			}
			if (Properties.Count > 0) res = res.Remove(res.Length - 1);
			return type + "~" + res;
		}
		/// <summary>
		/// Text without "~" leaves Type null and Properties empty. Each pair is split at its first
		/// ":", so values may contain ":". Pieces without ":" are ignored, and a repeated key makes
		/// Dictionary.Add throw.
		/// </summary>
		private void SetString(String persistString)
		{
			if (persistString == null) return;
			int idx = persistString.IndexOf('~');
			if (idx != -1)
			{
				type = persistString.Substring(0, idx);
				String propString = persistString.Substring(idx + 1);
				String[] ss = propString.Split(new char[] { '@' });
				foreach (String s in ss)
				{
					idx = s.IndexOf(':');
					if (idx != -1)
					{
						String key = s.Substring(0, idx);
						String value = s.Substring(idx + 1);
						this.Properties.Add(key, value);
					}
				}
			}

	 }
		public String Type
		{
			get { return type; }
			set { type = value; }
		}
		public Dictionary<String, String> Properties
		{
			get
			{
				return properties;
			}
			set { properties = value; }
		}
	
	}
}
