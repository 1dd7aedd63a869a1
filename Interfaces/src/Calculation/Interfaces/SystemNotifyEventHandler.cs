/*
 * Handler signature that receives the event name, so one handler can serve several events.
 */
namespace Calculation.Interfaces
{
	public delegate void SystemNotifyEventHandler(string eventName, SystemNotifyEventArgs e);
}
