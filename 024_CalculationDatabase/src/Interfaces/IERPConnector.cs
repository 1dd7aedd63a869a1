using Calculation.Service;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Connector to the external ERP system (1C): runs a named method with a DObject argument.
	/// </summary>
	public interface IERPConnector
	{
		DObject ExecuteMethod(string name, DObject obj, bool wait, bool visible = false);
	}
}
