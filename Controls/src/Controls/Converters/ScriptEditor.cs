namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Editor of the formula of a property template; edits as FormulaEditor does.
	/// </summary>
	public class ScriptEditor : FormulaEditor
	{
	}
}
