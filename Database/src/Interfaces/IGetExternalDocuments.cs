using System.Collections.Generic;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Chapter script that lists the external documents of a row.
	/// </summary>
	public interface IGetExternalDocuments
	{
		List<string> GetExternalDocuments(Row row);
	}
}
