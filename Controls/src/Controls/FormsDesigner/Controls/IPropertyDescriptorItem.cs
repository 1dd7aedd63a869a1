/*
 * Item exposing a property descriptor and the settable name of its property.
 */
using System.ComponentModel;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public interface IPropertyDescriptorItem
    {
        PropertyDescriptor PropertyDescriptor { get; }

        string PropName { get; set; }

    }
}
