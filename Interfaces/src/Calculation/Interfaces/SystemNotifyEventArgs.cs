/*
 * Event arguments with no added data, passed to SystemNotifyEventHandler.
 */
using System;

namespace Calculation.Interfaces
{
	public class SystemNotifyEventArgs : EventArgs
	{
	}
}
