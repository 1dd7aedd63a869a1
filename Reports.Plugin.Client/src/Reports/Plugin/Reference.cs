/*
 * Wraps a database object with optional string attributes, whose dictionary is created only on the
 * first SetAttribute call.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;

namespace Reports.Plugin
{
	public class Reference
	{
		private DBObject obj;

		internal Dictionary<string, string> additionalAttrs = null;

		public Reference(DBObject obj)
		{
			this.obj = obj;
		}

		public DBObject Object
		{
			get
			{
				return obj;
			}
			set
			{
				obj = value;
			}
		}

		public string GetAttribute(string name)
		{
			// Returns null both for an unknown name and before any attribute was set.
			if (additionalAttrs != null && additionalAttrs.ContainsKey(name))
				return additionalAttrs[name];
			else
				return null;
		}

		public void SetAttribute(string name, string value)
		{
			if (additionalAttrs == null)
				additionalAttrs = new Dictionary<string, string>();
			additionalAttrs[name] = value;
		}
	}
}
