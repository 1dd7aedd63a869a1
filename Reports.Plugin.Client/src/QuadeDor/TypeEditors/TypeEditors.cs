/*
 * Provides modal property-grid editors for Mask, ReferenceBase and FillBase values. Each EditValue
 * passes the current value to a static EditFill, which opens the matching dialog. EditFill returns
 * the dialog's result when there is one and otherwise returns the value it was given. The mask
 * editor also looks up the DocumentItem that owns the edited item and passes it to the dialog. The
 * reference and fill editors give the form a clone, so the original object is not touched unless
 * the dialog returns OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using Reports.Plugin.QuadeDor.Items.Service;
using Reports.Plugin.QuadeDor.Designer.Forms;
using QuadeDor.Items;
using QuadeDor.Forms;

namespace QuadeDor.TypeEditors
{
    /// <summary>
    /// Edits a Mask in a modal dialog and passes the owning DocumentItem to it when the edited
    /// object is a BaseTextItem.
    /// </summary>
    public class MaskUIEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object Value)
        {
            BaseTextItem item = null;
            DocumentItem doc = null;
            // For a single selection the grid passes the item itself, and for a multi-selection it
            // passes an object array. Only the first element of the array is used to find the
            // document.
            if (context != null)
            {
                if (context.Instance is BaseTextItem)
                    item = context.Instance as BaseTextItem;
                else
                    if (context.Instance is object[])
                        item = (context.Instance as object[])[0] as BaseTextItem;
            }

            if (item != null)
                doc = item.Document;

            Mask fill = Value as Mask;
            // A value that is not a Mask, including null, is replaced by Mask.Default before the
            // dialog opens.
            if (fill == null)
            {
                fill = Mask.Default;
            }

            if (fill != null)
            {
                return EditFill(fill, doc);
            }
            return Value;
        }

        public static Mask EditFill(Mask fill, DocumentItem documentItem)
        {
            // A null result from MaskEditor.Execute keeps the incoming mask as the property value.
            Mask res = MaskEditor.Execute(fill, documentItem, false);
            if (res != null)
                return res;
            return fill;
        }

    }

    public class ReferenceEditor : UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The base UITypeEditor returns None, so a multi-selection gets no editor button,
            // while a single object gets the modal dialog.
            if (context.Instance is object[])
                return base.GetEditStyle(context);
            else
                return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object Value)
        {
            // A value that is not a ReferenceBase reaches EditFill as null, and the form then
            // starts with no reference.
            ReferenceBase fill = Value as ReferenceBase;
            return EditFill(fill);
        }

        public static ReferenceBase EditFill(QuadeDor.Items.ReferenceBase fill)
        {
            using (ReferenceEditorForm form = new ReferenceEditorForm())
            {
                ReferenceBase newfill = null;
                // The form works on a clone, so closing without OK returns the original object
                // unchanged. For example, with null input and no OK, the property stays null.
                if (fill != null)
                    newfill = fill.Clone();
                form.Fill = newfill;
                if (form.ShowDialog() == DialogResult.OK)
                    return form.Fill;
            }
            return fill;
        }

    }

    public class FillEditor : UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context.Instance is object[])
                return base.GetEditStyle(context);
            else
                return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object Value)
        {
            FillBase fill = Value as FillBase;
            // Only FillBase values reach EditFill, which calls Clone on its argument. Any other
            // value, including null, is returned as it is.
            if (fill != null)
                return EditFill(fill);
            else
                return Value;
        }

        public static FillBase EditFill(FillBase fill)
        {
            using (FillEditorForm form = new FillEditorForm())
            {
                form.Fill = fill.Clone();
                if (form.ShowDialog() == DialogResult.OK)
                    return form.Fill;
            }
            return fill;
        }

    }

}
