/*
 * Gives a minimal ITypeDescriptorContext that carries only the target object and one property
 * descriptor. Container and GetService always return null. OnComponentChanging always allows the
 * change, and OnComponentChanged does nothing, so no change notifications are sent on.
 */
using System;
using System.ComponentModel;

namespace Calculation.Controls.DataGrid.Editor
{
   public class GridEditorDescriptorContext:ITypeDescriptorContext
    {
       /// <summary>
       /// These public fields hold the same values that the Instance and PropertyDescriptor
       /// properties return.
       /// </summary>
       public object instance;
       public PropertyDescriptor propDesc;
       public  GridEditorDescriptorContext(object Instance, PropertyDescriptor PropertyDescriptor)
        {
            instance = Instance;
            propDesc = PropertyDescriptor;
        }
        #region ITypeDescriptorContext Members

        public IContainer Container
        {
            get { return null; }
        }

        public object Instance
        {
            get { return instance; }
        }

        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return propDesc; }
        }
        #endregion

        #region IServiceProvider
        public object GetService(Type serviceType)
        {
            return null;
        }
        #endregion
    }
}
