/*
 * Change history keyed by object Guid: add an entry with change text and type, optionally with old
 * and new values, read entries back as a DataTable for one object or for a start and end time, and
 * delete an object's entries.
 */
using System;
using System.Data;

namespace Calculation.Interfaces
{
	public interface IHistory
	{
		bool AddToHistory(Guid objectGuid, string change, string changeType);

		bool AddToHistory(Guid objectGuid, string change, string changeType, object oldValue, object newValue);

		DataTable GetHistory(Guid objectGuid);

		DataTable GetHistory(DateTime start, DateTime end);
	
		bool Delete(Guid objectGuid);
	}
}
