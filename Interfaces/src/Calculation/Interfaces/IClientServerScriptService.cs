/*
 * Calls a named method of a named script with an argument array and returns the result as object.
 */
namespace Calculation.Interfaces
{
		// Methods (1) 

	public interface IClientServerScriptService
	{
		object ExecuteMethod(string scriptName, string methodName, object[] values);
	}
}
