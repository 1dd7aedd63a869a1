/*
 * Drop-down editor for a date-and-time property. A null value starts at the current time;
 * otherwise the stored DateTime goes into a PropertyDateTimeUI. EditValue returns the picker's
 * value after the user closes the drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Interfaces;
using Service;

namespace Calculation.Controls.Converters
{
    class PropertyDateTimeEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DateTime temp = IxsafenDateTime.CurrentTime;
            // The cast requires a boxed DateTime, so any other non-null type throws here before
            // any UI is shown.
            if (value != null) temp = (DateTime)value;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            PropertyDateTimeUI ui = new PropertyDateTimeUI(edSvc);
            // IxsafenDateTime.MinValue counts as unset and is replaced by the current time before
            // it reaches the picker.
            if (temp == IxsafenDateTime.MinValue) temp = (DateTime)IxsafenDateTime.CurrentTime;
            ui.Value = temp;
            // This call blocks until the drop-down closes. Whatever the picker then holds is
            // returned, even when the user changed nothing.
            edSvc.DropDownControl(ui);
            temp = ui.Value;

            ObjectBase ob = context.Instance as ObjectBase;
            return temp;
        }
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }
        public override void PaintValue(PaintValueEventArgs e)
        {
            // The width and height are reduced by one because DrawRectangle paints one pixel past
            // them. A 16×16 bounds area therefore gets a 16×16 frame.
            Rectangle r = e.Bounds;
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
