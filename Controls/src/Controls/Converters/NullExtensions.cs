namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Null tests written as calls on the tested value.
	/// </summary>
	internal static class NullExtensions
	{
		public static bool IsNull(this object value)
		{
			return value == null;
		}

		public static bool IsNotNull(this object value)
		{
			return value != null;
		}
	}
}
