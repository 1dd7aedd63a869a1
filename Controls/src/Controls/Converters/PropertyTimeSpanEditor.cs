/*
 * Drop-down editor for a TimeSpan property. EditValue seeds a PropertyTimeSpanUI with the stored
 * span, or with a default when none is set, then returns the control's value once the drop-down
 * closes.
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
    class PropertyTimeSpanEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The arguments are hours, minutes and seconds, so a null value starts the control at
            // one minute. Unlike the date editors, no minimum-value substitution is made.
            TimeSpan temp = new TimeSpan(0,1,0);
            if (value != null) temp = (TimeSpan)value;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            PropertyTimeSpanUI ui = new PropertyTimeSpanUI(edSvc);
            ui.Value = temp;
            // The call blocks until the drop-down closes, so the following read gets the final
            // span.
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
            // Shrinking the rectangle by one pixel keeps DrawRectangle's outline, which extends
            // one pixel past Width and Height, within e.Bounds.
            Rectangle r = e.Bounds;
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
