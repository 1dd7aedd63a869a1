/*
 * Drop-down editor for a string property. EditValue puts the current text into a DefValuesUI memo
 * box, waits for the drop-down to close, and returns whatever text the box then holds.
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
namespace Calculation.Controls.Converters
{
    class DefValuesEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            String temp = (String)value;
           
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            DefValuesUI ui = new DefValuesUI(edSvc);
 
            ui.Value = temp;

            edSvc.DropDownControl(ui);
            // There is no cancel path, so closing the drop-down always returns the box's text,
            // even when it is unchanged.
            return ui.Value;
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
            Rectangle r = e.Bounds;
            // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the frame
            // inside e.Bounds. For a 20×12 area it draws exactly 20×12 pixels.
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
