namespace Calculation.Database
{
	/// <summary>
	/// How a property is optimised: for writing or for the user interface.
	/// </summary>
	public enum OptimizationType
	{
		Normal = 0,
		Write = 1,
		UserInterface = 2
	}
}
