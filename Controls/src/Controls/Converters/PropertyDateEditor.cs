/*
 * Drop-down editor for a date property. EditValue starts from the stored DateTime, or from the
 * current time when the value is null. It shows that value in a PropertyDateUI and returns what
 * the picker holds once the drop-down closes.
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
    class PropertyDateEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            DateTime temp = IxsafenDateTime.CurrentTime;
            // A non-null value must be a boxed DateTime, because the cast throws for any other
            // type.
            if (value!=null) temp = (DateTime)value;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            PropertyDateUI ui = new PropertyDateUI(edSvc);
            // A stored value equal to IxsafenDateTime.MinValue is treated as unset and replaced by
            // the current time.
            if (temp == IxsafenDateTime.MinValue) temp = (DateTime)IxsafenDateTime.CurrentTime;
            ui.Value = temp;
            // DropDownControl blocks until the drop-down closes, so the next line sees the final
            // choice. With no cancel path, the picked value is always returned.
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
            // DrawRectangle's outline is one pixel wider and taller than its rectangle, so
            // shrinking by one keeps the frame inside e.Bounds.
            Rectangle r = e.Bounds;
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
