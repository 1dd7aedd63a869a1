/*
 * Single call that sets a hint text.
 */
namespace Calculation.Interfaces
{
	public interface IHintService
	{
		void SetHint(string text);
	}
	
}
