/*
 * Base editor for custom property descriptors. It paints a marker icon in the grid cell for
 * properties flagged PropertyFromCode. When a template names a PropertyChapter, it switches
 * editing to Modal and lets API.SelectObject choose an object from that chapter, whose Caption
 * becomes the value. The flag is checked for both CustomPropPropertyDescriptor, through its
 * BaseProperty, and PropPropertyDescriptor, through its element and name; the chapter is checked
 * only for PropPropertyDescriptor. GetPaintValueSupported and PaintValue share the GetImage
 * lookups, so painting is requested only where an icon exists.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using Service;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
    public class PropertyUIEditor : UITypeEditor
    {
        public override void PaintValue(PaintValueEventArgs e)
        {
            Rectangle bounds = e.Bounds;
            // Centres a square as tall as the cell. For example, bounds 40 wide and 16 high give a
            // left offset of 12 and a 16x16 square, drawn at 15x15.
            int nBoundWidth = bounds.Width - bounds.Height;
            int left = nBoundWidth / 2;

            Rectangle rect = new Rectangle(bounds.X + left, bounds.Y, bounds.Height, bounds.Height);
            rect.Width--;
            rect.Height--;

            Image img = null;
            if (e.Context.PropertyDescriptor is CustomPropPropertyDescriptor)
            {
                BaseProperty prop = (e.Context.PropertyDescriptor as CustomPropPropertyDescriptor).Property;
                img = GetImage(prop);
            }

            if (e.Context.PropertyDescriptor is PropPropertyDescriptor)
            {
                img = GetImage((e.Context.PropertyDescriptor as PropPropertyDescriptor).Elem, (e.Context.PropertyDescriptor as PropPropertyDescriptor).Name);
            }

            if (img != null)
                e.Graphics.DrawImage(img, rect);
        }

        /// <summary>
        /// Both overloads return the same icon when PropertyFromCode is set and null otherwise;
        /// null means nothing is painted.
        /// </summary>
        private Image GetImage(BaseProperty prop)
        {
            if (prop.FlagExist(PropertyFlags.PropertyFromCode))
                return IxsafenIcons.Imported;
            return null;
        }

        private Image GetImage(IElementWithProperties elem, string name)
        {
            if (elem.PropertyFlagExist(name, PropertyFlags.PropertyFromCode))
                return IxsafenIcons.Imported;
            return null;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                // Only a PropPropertyDescriptor whose template has a chapter gets Modal;
                // everything else falls back to the base style.
                if (context.PropertyDescriptor is PropPropertyDescriptor)
                {
                    PropertyTemplate propTemplate = (context.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate;

                    if (propTemplate.PropertyChapter != null) 
                    { 
                        return UITypeEditorEditStyle.Modal;
                    }
                }

            }

            return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
                if (context.PropertyDescriptor is PropPropertyDescriptor)
                {
                    PropertyTemplate propTemplate = (context.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate;

                    if (propTemplate.PropertyChapter != null)
                    {
                        // A null result keeps the old value. Otherwise the property receives the
                        // object's Caption string, not the object itself.
                        ObjectBase obj = API.SelectObject(propTemplate.PropertyChapter, false, "");
                        if (obj != null)
                            return obj.Caption;
                        return value;
                    }
                }
            // Properties without a chapter get the base behaviour, which NumberEditor replaces
            // with its calculator drop-down.
            return base.EditValue(context, provider, value);
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Returns true only when GetImage finds an icon for either descriptor type, matching
            // what PaintValue would draw.
            if (context.PropertyDescriptor is CustomPropPropertyDescriptor)
            {
                BaseProperty prop = (context.PropertyDescriptor as CustomPropPropertyDescriptor).Property;
                Image img = GetImage(prop);
                if (img!=null)
                    return true;
            }

            if (context.PropertyDescriptor is PropPropertyDescriptor)
            {
                Image img = GetImage((context.PropertyDescriptor as PropPropertyDescriptor).Elem, (context.PropertyDescriptor as PropPropertyDescriptor).Name);
                if (img != null)
                    return true;
            }

            return false;
        }
    }
}
