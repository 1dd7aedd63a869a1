namespace Calculation.Database
{
	/// <summary>
	/// Public access to members rows and links keep protected, so that the generated row and link
	/// classes can still override them.
	/// </summary>
	public static class ElementWithPropertiesExtensions
	{
		/// <summary>
		/// Sets the stored (database) value of the named property.
		/// </summary>
		public static void SetDBValue(this IElementWithProperties element, string name, object value)
		{
			element.SetDBValue(name, value);
		}
	}
}
