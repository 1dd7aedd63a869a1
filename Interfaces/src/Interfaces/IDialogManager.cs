/*
 * Looks up a dialog by name as an IFormControl, with a mainThread flag that defaults to false.
 */
namespace Interfaces
{
	public interface IDialogManager
	{
		IFormControl GetDialogByName(string name, bool mainThread = false);
	}
}
