/*
 * Logs an ImportEvent, with an option to show a form, and clears logged items for a group name of
 * the kind ImportEvent.Group holds.
 */
namespace Calculation.Interfaces
{
	public interface IEventsService
	{
		void CreateLogItem(ImportEvent item, bool showForm);

		void Clear(string group);
	}
}
