using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Server service that reports the current configuration version.
	/// </summary>
	public interface ICurrentVersionService
	{
		Version GetCurrentVersion();
		Version GetCurrentConfigVersion(int partId);
	}
}
