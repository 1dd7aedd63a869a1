/*
 * Extra plugin hook, separate from IPlugin, for after a project is opened.
 */
namespace Calculation.Interfaces
{
	public interface IPlugin1
	{
		void AfterOpenProject();
	}
}
