namespace Calculation.Database
{
	/// <summary>
	/// Work shift of a calendar day; the value indexes the day's three period slots.
	/// </summary>
	public enum WorkPeriodType
	{
		Smena1 = 0,
		First = 0,
		Work = 0,
		Smena2 = 1,
		Second = 1,
		Rest = 1,
		Smena3 = 2,
		Third = 2,
		Tonus = 2
	}
}
