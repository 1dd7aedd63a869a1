namespace Calculation.Database
{
	/// <summary>
	/// How a condition joins the one before it.
	/// </summary>
	public enum LogicalOperators
	{
		NONE = 0,
		None = 0,
		Empty = 0,
		AND = 1,
		And = 1,
		and = 1,
		opAnd = 1,
		OR = 2
	}
}
