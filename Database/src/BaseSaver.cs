/*
 * Holds one DBObject together with a string-keyed dictionary of extra values. Both are plain
 * settable properties with no logic of their own.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Service;
using System.Xml.Serialization;

namespace Calculation.Database
{
	public class BaseSaver
	{
		DBObject obj;
		public virtual DBObject Obj
		{
			get { return obj; }
			set { obj = value;}
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		public Dictionary<string, object> Dictionary
		{
			get { return dictionary; }
			set { dictionary = value;}
		}
	}

}
