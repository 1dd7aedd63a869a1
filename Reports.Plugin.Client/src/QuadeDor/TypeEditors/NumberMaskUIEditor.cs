/*
 * Supplies a modal property-grid editor for number masks. EditValue uses the current value when it
 * is a Mask, otherwise it builds a number-type mask whose string comes from Mask.GetString with an
 * empty input. It then hands the mask to EditFill, which opens MaskEditor.Execute and returns the
 * edited mask.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Drawing.Design;

namespace QuadeDor.TypeEditors
{
    public class NumberMaskUIEditor : UITypeEditor 
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object Value)
        {
            Reports.Plugin.QuadeDor.Items.Service.Mask mask = Value as  Reports.Plugin.QuadeDor.Items.Service.Mask;

            if (mask == null)
            {
                mask = new Reports.Plugin.QuadeDor.Items.Service.Mask();
                mask.MaskType = Reports.Plugin.QuadeDor.Items.Service.MaskType.Number;
                mask.MaskString = Reports.Plugin.QuadeDor.Items.Service.Mask.GetString("", Reports.Plugin.QuadeDor.Items.Service.MaskType.Number);
            }

            if (mask != null)
            {
                return EditFill(mask);
            }
            return Value;
        }
        public static Reports.Plugin.QuadeDor.Items.Service.Mask EditFill(Reports.Plugin.QuadeDor.Items.Service.Mask fill)
        {
            Reports.Plugin.QuadeDor.Items.Service.Mask mask = Reports.Plugin.QuadeDor.Designer.Forms.MaskEditor.Execute(fill, null, true);
            // When Execute returns null, the mask passed in is returned unchanged, so the property
            // keeps a usable value.
            if (mask != null)
            {
                return mask;
            }
            return fill;
        }
    }
}
