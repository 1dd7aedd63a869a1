/*
 * Named event hub: FireEvent raises an event name with SystemNotifyEventArgs, and handlers
 * subscribe or unsubscribe either for one name or through the overloads that take no name.
 */
namespace Calculation.Interfaces
{
	public interface ISystemNotifyService
	{
		// Methods (5) 

		void FireEvent(string eventName, SystemNotifyEventArgs e);
		/// <summary>
		/// The handler receives the event name as well, so one handler can tell apart the events it
		/// is registered for.
		/// </summary>
		void Subscribe(string eventName, SystemNotifyEventHandler eventHandler);
		void Unsubscribe(string eventName, SystemNotifyEventHandler eventHandler);
		void Subscribe(SystemNotifyEventHandler eventHandler);
		void Unsubscribe(SystemNotifyEventHandler eventHandler);
	}
}
