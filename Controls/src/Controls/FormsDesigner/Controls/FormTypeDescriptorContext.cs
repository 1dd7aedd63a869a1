/*
 * Supplies a minimal descriptor context that carries only the edited object and its property
 * descriptor, as type editors and converters expect. It offers no container and no services.
 */
using System;
using System.ComponentModel;

namespace Calculation.Controls.FormsDesigner.Controls {
    public class FormTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider {

        public object instance;
        public PropertyDescriptor propDesc;

        public FormTypeDescriptorContext(object Instance, PropertyDescriptor PropertyDescriptor)
        {
            instance = Instance;
            propDesc = PropertyDescriptor;
        }

        public IContainer Container {
            get { return null; }
        }

        public object Instance {
            get { return instance; }
        }

        public void OnComponentChanged() { }
        /// <summary>
        /// Returning true lets every pending change go ahead without a veto.
        /// </summary>
        public bool OnComponentChanging()
        {
            return true;
        }

        public PropertyDescriptor PropertyDescriptor {
            get { return propDesc; }
        }

        /// <summary>
        /// Each lookup yields null, so callers find no services here.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
