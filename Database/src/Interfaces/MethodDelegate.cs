using Calculation.Service;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// A handler of a method called from the ERP system: takes its data, returns the answer.
	/// </summary>
	public delegate DObject MethodDelegate(DObject obj);
}
