namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	/// <summary>
	/// Выбор видимых разделов связей: типы выбранных разделов через ';'.
	/// </summary>
	internal class FormLinkGridVisibleLinksEditor : FormChildGridVisibleChaptersEditor
	{
	}
}
