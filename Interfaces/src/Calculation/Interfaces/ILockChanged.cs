/*
 * LockChanged and UnlockChanged calls alongside a read-only IsChangedLock state.
 */
namespace Calculation.Interfaces
{
	public interface ILockChanged
	{
		void LockChanged();

		void UnlockChanged();

		bool IsChangedLock { get; }
	}
}
