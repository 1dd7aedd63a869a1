/*
 * Keeps one process-wide registry that maps an exact Type to a service object. AddService replaces
 * any earlier entry, and lookups of unregistered types return null.
 */
using System;
using System.Collections.Generic;


namespace Service
{
	public class ServiceProvider
	{
		static Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static T GetService<T>()
		{
			// The cast throws InvalidCastException when the object registered under typeof(T) is
			// not a T.
			var obj = GetService(typeof(T));
			if (obj != null)
				return (T)obj;
			return default(T);
		}

		public static object GetService(Type serviceType)
		{
			if (services.ContainsKey(serviceType))
				return services[serviceType];
			return default(object);
		}

		public static void AddService<T>(object service)
		{
			AddService(typeof(T), service);
		}

		public static void AddService(Type serviceType, object service)
		{
			services[serviceType] = service;
		}
	}
}
