namespace Calculation.Controls.FormsDesigner.Controls
{
	using System.Drawing.Design;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Дизайнер пользовательских реальных контроллов.
	/// </summary>
	internal class FormUserControlDesigner : ScrollableControlDesigner
	{
	}
}
