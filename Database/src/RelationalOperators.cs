namespace Calculation.Database
{
	/// <summary>
	/// Comparison of a condition.
	/// </summary>
	public enum RelationalOperators
	{
		Equal = 0,
		EqualTo = 0,
		eq = 0,
		EQU = 0,
		NotEqual = 1,
		Less = 2,
		LessOrEqual = 3,
		Greater = 4,
		GreaterOrEqual = 5,
		Between = 6,
		In = 7,
		StartString = 8,
		EndString = 9,
		Substring = 10,
		NotStartString = 11,
		NotEndString = 12,
		NotSubstring = 13
	}
}
