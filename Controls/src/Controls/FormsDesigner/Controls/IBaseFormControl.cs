/*
 * Internal contract for a form control that raises a Changed event.
 */
using System;

namespace Calculation.Controls.FormsDesigner.Controls
{
    internal interface IBaseFormControl
    {
        event EventHandler Changed;
    }
}
