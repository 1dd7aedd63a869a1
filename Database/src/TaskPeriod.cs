namespace Calculation.Database
{
	/// <summary>
	/// Repeat period of a background task.
	/// </summary>
	public enum TaskPeriod
	{
		Day = 0,
		Hour = 1,
		Minute = 2
	}
}
