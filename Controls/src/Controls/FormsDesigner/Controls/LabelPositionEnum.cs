/*
 * Label placement choices for a form control, displayed through a custom enum converter.
 */
using System.ComponentModel;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [TypeConverter(typeof(global::Service.EnumCustomConverter))]
    public enum LabelPositionEnum
    {
        Top, 
        Bottom, 
        Left, 
        Right,
        General
    }
}
