/*
 * Adds a control, passed as object, as a document.
 */
namespace Interfaces
{
	public interface IDockHost
	{
		void AddDocument(object control);
	}
}
