namespace Calculation.Database
{
	/// <summary>
	/// Outcome of a logged system event.
	/// </summary>
	public enum SystemEventResult
	{
		None = 0,
		Ok = 1,
		Success = 1,
		Warning = 2,
		Error = 3
	}
}
