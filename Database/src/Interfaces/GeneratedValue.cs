namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// A value made by ICounterGenerator: the text and the counter numbers it used.
	/// </summary>
	[System.Serializable]
	public class GeneratedValue
	{
		public string Value { get; set; }
		public long CounterValue { get; set; }
		public long GlobalCounterValue { get; set; }
	}
}
