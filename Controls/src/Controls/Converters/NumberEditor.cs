/*
 * Edits an int or double property in a drop-down calculator. EditValue seeds a NumberUI with the
 * current value and blocks in DropDownControl until the drop-down closes. It then reads the result
 * back from the calculator.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System;

namespace Calculation.Controls.Converters
{
    public class NumberEditor : PropertyUIEditor
    {
        public override bool IsDropDownResizable => base.IsDropDownResizable;

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // A null value starts the calculator at 0.
            double number = 0;
            // Integer mode follows the property's declared type. An int value on a double property
            // is still read with Convert.ToInt32, but the calculator stays in non-integer mode.
            bool bInteger = context.PropertyDescriptor.PropertyType == typeof(int);

            if (value != null)
            {
                if (bInteger || value is int)
                    number = Convert.ToInt32(value);
                else
                {
                    // Any other non-null value is unboxed straight to double, so it must be a
                    // boxed double.
                    number = (double)value;
                }
            }

            var edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            var ui = new NumberUI();
            ui.Calculator.SetInteger(bInteger);
            ui.Start(edSvc, number);
            edSvc.DropDownControl(ui);

            if (bInteger)
                return (int)ui.Calculator.Value;
            else
                return ui.Calculator.Value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
