using System.Collections.Generic;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// A view that offers its own reports.
	/// </summary>
	public interface ICustomCreateReports
	{
		List<ICustomCreateReport> GetReports();
	}
}
