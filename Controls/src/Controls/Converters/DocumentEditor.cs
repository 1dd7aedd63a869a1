/*
 * Drop-down editor for a string property of a Document. EditValue hands the edited Document and
 * its current value to a DocumentUI, whose buttons save the document's content to a file or load
 * it from one. It returns the control's Value after the drop-down closes.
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
    class DocumentEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            String temp = (String)value;
            Document doc = context.Instance as Document;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            DocumentUI ui = new DocumentUI(edSvc);
            // The Document must be set before the drop-down opens, because the save and load
            // handlers use its name and content. A load also assigns the chosen file's short name
            // to Value, which then becomes the result.
            ui.Document = doc;
            ui.Value = temp;
            
            edSvc.DropDownControl(ui);;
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
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
