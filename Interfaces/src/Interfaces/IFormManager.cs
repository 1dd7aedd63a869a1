/*
 * Looks up a form by name as an IFormControl.
 */
namespace Interfaces
{
	public interface IFormManager
	{
		IFormControl GetFormByName(string name);
	}
}
