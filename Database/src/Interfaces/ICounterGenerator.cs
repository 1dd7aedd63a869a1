using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Server service for counters and document numbers.
	/// </summary>
	public interface ICounterGenerator
	{
		GeneratedValue GenerateCounter(string formula, string counterName, string globalCounterName = null, ObjectBase obj = null, DateTime? date = null);
		string GenerateDocumentNumber(string pattern, ObjectBase obj);
	}
}
