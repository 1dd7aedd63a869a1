using Calculation.Service;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Connector to the external ERP system (1C): runs a named method with a DObject argument.
	/// </summary>
	public interface IERPConnector
	{
		DObject ExecuteMethod(string name, DObject obj, bool wait, bool visible = false);
		void ExecuteMethod(string name, DObject obj, MethodExecutedDelegate meth);
		void AddMethod(string name, MethodDelegate meth);
		bool CanExecuteMethod(string name, DObject obj);
		DObject CommonObjectMethod(string name, DObject obj);
		string CommonStringMethod(string name, string value, bool wait);
		void CommonMethod(string name);
	}
}
