namespace Calculation.Interfaces
{
	/// <summary>
	/// The outcome recorded on an ImportEvent; None is the last value.
	/// </summary>
	public enum EventResult
	{
		Ok,
		Error,
		Warning,
		None
	}
}
