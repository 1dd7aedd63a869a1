/*
 * Read-write flag for locking messages.
 */
namespace Calculation.Interfaces
{
	public interface IMessagesLocked
	{
		bool LockMessages { get;set;}
	}
}
