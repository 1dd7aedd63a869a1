/*
 * Keeps an in-process table of notification handlers keyed by event name, where the empty name
 * holds handlers for every event. Subscribing combines delegates into the entry for a name, and
 * unsubscribing removes them, dropping the entry once it is empty; both run under a lock on the
 * table. FireEvent calls the handlers for the exact name first and then the catch-all ones,
 * synchronously on the caller's thread. Instance creates one shared service under a lock.
 */
using System;
using System.Linq;
using Calculation.Interfaces;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Database.Interfaces;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс, реализующий работу с отложенными сообщениями средствами БД
	/// </summary>
	public class SystemNotifyService : ISystemNotifyService
	{
		/// <summary>
		/// Also serves as the lock for every read and change of the handler table.
		/// </summary>
		private Dictionary<string, SystemNotifyEventHandler> activeHandlers = new Dictionary<string, SystemNotifyEventHandler>();

		static SystemNotifyService inst = null;
		private static readonly object instLock = new object();

		public static SystemNotifyService Instance
		{
			get
			{
				lock (instLock)
				{
					if(inst == null)
						inst = new SystemNotifyService();
					return inst;
				}
			}
		}

		/// <summary>
		/// Запускает событие с заданным именем для клиентов, которые подписаны на него
		/// </summary>
		/// <param name="eventName"></param>
		/// <param name="e"></param>
		public void FireEvent(string eventName, SystemNotifyEventArgs e)
		{
			TryInvokeHandler(activeHandlers, eventName, e);
		}

		/// <summary>
		/// Подписывает клиента на получение события с заданным именем
		/// </summary>
		public void Subscribe(string eventName, SystemNotifyEventHandler eventHandler)
		{
			InternalSubscribe(eventName, eventHandler, activeHandlers);
		}

		/// <summary>
		/// Подписывает клиента на получение любого события
		/// </summary>
		public void Subscribe(SystemNotifyEventHandler eventHandler)
		{
			// Same as subscribing to the empty name, which FireEvent treats as every event.
			InternalSubscribe("", eventHandler, activeHandlers);
		}

		private void InternalSubscribe(string eventName, SystemNotifyEventHandler eventHandler, Dictionary<string,SystemNotifyEventHandler> handlers)
		{
			lock (handlers)
			{
				if (handlers.ContainsKey(eventName))
					handlers[eventName] = (SystemNotifyEventHandler)Delegate.Combine(handlers[eventName], eventHandler);
				else
					handlers.Add(eventName, eventHandler);
			}
		}

		/// <summary>
		/// Отписывает клиента от получения любого события
		/// </summary>
		public void Unsubscribe(SystemNotifyEventHandler eventHandler)
		{
			InternalUnsubscribe("", eventHandler, activeHandlers);
		}

		/// <summary>
		/// Отписывает клиента от получения события с заданным именем
		/// </summary>
		public void Unsubscribe(string eventName, SystemNotifyEventHandler eventHandler)
		{
			InternalUnsubscribe(eventName, eventHandler, activeHandlers);
		}

		private void InternalUnsubscribe(string eventName, SystemNotifyEventHandler eventHandler, Dictionary<string, SystemNotifyEventHandler> handlers)
		{
			lock (handlers)
			{			
				if (handlers.ContainsKey(eventName))
				{
					// Delegate.Remove drops the last matching occurrence, so a handler added twice
					// stays once after one Unsubscribe. A null result removes the key; removing an
					// unknown handler leaves the entry unchanged.
					SystemNotifyEventHandler temp = (SystemNotifyEventHandler)Delegate.Remove(handlers[eventName], eventHandler);
					if (temp != null)
						handlers[eventName] = temp;
					else
						handlers.Remove(eventName);
				}
			}
		}


		private void TryInvokeHandler(Dictionary<string, SystemNotifyEventHandler> handlers, string eventName, SystemNotifyEventArgs e)
		{
			SystemNotifyEventHandler sh = null;
			// The delegate is read under the lock and handlers run outside it, so a handler may
			// subscribe or unsubscribe without blocking other threads.
			lock (handlers)
			{
				handlers.TryGetValue(eventName, out sh);
			}
			if (sh != null)
				foreach (Delegate d in sh.GetInvocationList())
				{
					sh = null;
					lock (handlers)
					{
						handlers.TryGetValue(eventName, out sh);
					}
					// Before each call the current entry is reread, so a handler removed by an
					// earlier handler during this dispatch is skipped; handlers added meanwhile
					// wait for the next event. Delegate equality compares target and method. An
					// exception from any handler stops the rest, since nothing catches it.
					if (sh != null && sh.GetInvocationList().Contains(d))
						InvokeDelegate(d, eventName, e);
				}
			sh = null;
			lock (handlers)
			{
				handlers.TryGetValue("", out sh);
			}
			if (sh != null)
				foreach (Delegate d in sh.GetInvocationList())
				{
					sh = null;
					lock (handlers)
					{
						handlers.TryGetValue("", out sh);
					}
					if (sh != null && sh.GetInvocationList().Contains(d))
						InvokeDelegate(d, eventName, e);
				}
		}

		/// <summary>
		/// Casts to SystemNotifyEventHandler and invokes it directly, passing the event name so
		/// catch-all handlers can tell events apart.
		/// </summary>
		private void InvokeDelegate(Delegate @delegate, string eventName, SystemNotifyEventArgs e)
		{
			bool anonymous = true;
			if (anonymous)
			{
				(@delegate as SystemNotifyEventHandler).Invoke(eventName, e);
			}
		}
	}
}
