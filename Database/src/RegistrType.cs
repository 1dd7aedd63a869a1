namespace Calculation.Database
{
	/// <summary>
	/// Kind of a register column.
	/// </summary>
	public enum RegistrType
	{
		Dimension = 0,
		Value = 1
	}
}
