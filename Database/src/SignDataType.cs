namespace Calculation.Database
{
	/// <summary>
	/// Part of a signature shown on a form.
	/// </summary>
	public enum SignDataType
	{
		None = 0,
		SignImage = 1,
		SignerName = 2,
		SignerPosition = 3,
		SignTime = 4,
		SignDataTime = 4,
		GraphName = 5
	}
}
