/*
 * Answers service requests from a type-keyed dictionary that callers fill directly before lookups.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Controls.FormsDesigner.Controls {
    public class FormServiceProvider : IServiceProvider {
        public Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>
        /// An unregistered type returns null.
        /// </summary>
        public object GetService(System.Type serviceType)
        {
            object service;
            // Only the exact Type key matches; base classes or interfaces of a registered service
            // are not searched.
            return Services.TryGetValue(serviceType, out service) ? service : null;
        }
    }
}
