// Stands in for DevExpress.Utils.Serializing.XtraSerializablePropertyAttribute: marks a property saved with a layout.
using System;

namespace DevExpress.Utils.Serializing
{
    [AttributeUsage(AttributeTargets.Property)]
    public class XtraSerializablePropertyAttribute : Attribute
    {
    }
}
