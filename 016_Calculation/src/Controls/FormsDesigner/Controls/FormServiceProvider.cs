using System;
using System.Collections.Generic;

namespace Calculation.Controls.FormsDesigner.Controls {
    public class FormServiceProvider : IServiceProvider {
        public Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered type instead of returning null as
        /// callers of IServiceProvider may expect.
        /// </summary>
        public object GetService(System.Type serviceType)
        {
            return Services[serviceType];
        }
    }
}
