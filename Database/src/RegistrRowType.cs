namespace Calculation.Database
{
	/// <summary>
	/// Kind of a register record.
	/// </summary>
	public enum RegistrRowType
	{
		Income = 0,
		Added = 0,
		Calculated = 1,
		Result = 2
	}
}
