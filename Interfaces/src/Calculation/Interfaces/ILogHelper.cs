/*
 * Logs an exception, with every parameter optional: no exception, silent, and an empty name by
 * default.
 */
using System;

namespace Calculation.Interfaces
{
	public interface ILogHelper
	{
		/// <summary>
		/// Default values are built into each call site, so changing them takes effect only where
		/// callers are recompiled.
		/// </summary>
		void CreateLog(Exception ex = null, bool silent = true, string name = "");
	}
}
