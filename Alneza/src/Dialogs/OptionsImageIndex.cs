namespace Calculation.Dialogs
{
	/// <summary>
	/// Image indexes of the options tree.
	/// </summary>
	static class OptionsImageIndex
	{
		public const int Global = 0;
	}
}
