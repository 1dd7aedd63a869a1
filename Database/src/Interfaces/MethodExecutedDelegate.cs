using Calculation.Service;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Receives the answer of an ERP method run in the background.
	/// </summary>
	public delegate void MethodExecutedDelegate(DObject obj);
}
