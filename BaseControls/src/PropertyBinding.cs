using System.Collections;
using System.ComponentModel;

namespace Calculation.BaseControls
{
    /// <summary>
    /// The named property of one or more objects: read from the first, written to all.
    /// </summary>
    internal class PropertyBinding
    {
        private IList objects;

        public PropertyDescriptor Descriptor { get; private set; }

        public bool CanWrite
        {
            get { return Descriptor != null && !Descriptor.IsReadOnly; }
        }

        public void Bind(IList objects, string propName)
        {
            this.objects = objects;
            Descriptor = objects == null || objects.Count == 0 || objects[0] == null || string.IsNullOrEmpty(propName)
                ? null
                : TypeDescriptor.GetProperties(objects[0])[propName];
        }

        public object GetValue()
        {
            return Descriptor == null ? null : Descriptor.GetValue(objects[0]);
        }

        public void SetValue(object value)
        {
            foreach (object obj in objects)
                Descriptor.SetValue(obj, value);
        }
    }
}
