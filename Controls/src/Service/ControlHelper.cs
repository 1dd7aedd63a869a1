/*
 * Provides WinForms helpers and a designer type converter for RectangleF. HasParent walks a
 * control's Parent chain. FindFocusedControl descends through the active controls of nested
 * containers. RectangleFConverter turns a rectangle into a culture-specific "X, Y, Width, Height"
 * string and back, emits constructor-based instance descriptors for designer serialization, and
 * lets a property grid edit the four components individually and rebuild the value from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;

namespace Calculation.Service
{
    public class ControlHelper
    {
        /// <summary>
        /// A control counts as its own parent, so HasParent(c, c) is true; a null child gives
        /// false.
        /// </summary>
        public static bool HasParent(Control child, Control parent)
        {
            for (Control c = child; c != null; c = c.Parent)
            {
                if (c == parent) return true;
            }
            return false;
        }

        /// <summary>
        /// Follows ActiveControl through nested ContainerControls until it reaches a control that
        /// is not a container. If a container has no active control, the result is null.
        /// </summary>
        public static Control FindFocusedControl(Control control)
        {
            for (ContainerControl container = control as ContainerControl;
                 container != null;
                 container = control as ContainerControl)
            {
                control = container.ActiveControl;
            }
            return control;
        }
    }

    public class RectangleFConverter : TypeConverter
    {

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Conversion to string needs no entry here because the base TypeConverter already supports
        /// it.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Empty or whitespace text yields null. Otherwise the text is split on the first character
        /// of the culture's list separator and each part is parsed as a float. With ',' as the
        /// separator, "1, 2, 30, 40" gives X=1, Y=2, Width=30, Height=40. Any count other than four
        /// throws ArgumentException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string text = ((string)value).Trim();

                if (text.Length == 0)
                {
                    return null;
                }
                else
                {
                    if (culture == null)
                    {
                        culture = CultureInfo.CurrentCulture;
                    }
                    char sep = culture.TextInfo.ListSeparator[0];
                    string[] tokens = text.Split(sep);
                    float[] values = new float[tokens.Length];
                    TypeConverter floatConverter = TypeDescriptor.GetConverter(typeof(float));
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = (float)floatConverter.ConvertFromString(context, culture, tokens[i]);
                    }

                    if (values.Length == 4)
                    {
                        return new RectangleF(values[0], values[1], values[2], values[3]);
                    }
                    else
                    {
                        throw new ArgumentException("Несоответствует формат");
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (value is RectangleF)
            {

                if (destinationType == typeof(string))
                {
                    RectangleF rectangle = (RectangleF)value;

                    if (culture == null)
                    {
                        culture = CultureInfo.CurrentCulture;
                    }
                    // The separator gets a trailing space for readability; ConvertFrom splits on
                    // its first character only, so its output parses back.
                    string sep = culture.TextInfo.ListSeparator + " ";
                    TypeConverter floatConverter = TypeDescriptor.GetConverter(typeof(float));
                    string[] args = new string[4];
                    int num = 0;
                    args[num++] = floatConverter.ConvertToString(context, culture, rectangle.X);
                    args[num++] = floatConverter.ConvertToString(context, culture, rectangle.Y);
                    args[num++] = floatConverter.ConvertToString(context, culture, rectangle.Width);
                    args[num++] = floatConverter.ConvertToString(context, culture, rectangle.Height);
                    return string.Join(sep, args);
                }
                // Describes the four-float constructor so designer-generated code can recreate the
                // value as new RectangleF(x, y, width, height).
                if (destinationType == typeof(InstanceDescriptor))
                {
                    RectangleF rect = (RectangleF)value;

                    ConstructorInfo ctor = typeof(RectangleF).GetConstructor(
                        new Type[] { typeof(float), typeof(float), 
                                     typeof(float), typeof(float)
                        } );
                    if (ctor != null)
                    {
                        return new InstanceDescriptor(ctor, new object[] { rect.X, rect.Y, rect.Width, rect.Height });
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Rebuilds the rectangle after a property grid edits a component. All four values must be
        /// present and boxed floats; otherwise ArgumentException is thrown.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            if (propertyValues == null)
            {
                throw new ArgumentNullException("propertyValues");
            }

            object x = propertyValues["X"];
            object y = propertyValues["Y"];
            object width = propertyValues["Width"];
            object height = propertyValues["Height"];
            if (x == null || y == null || width == null || height == null ||
                !(x is float) || !(y is float) || !(width is float) || !(height is float))
            {
                throw new ArgumentException("Несоответствие типов");
            }
            return new RectangleF((float)x, (float)y, (float)width, (float)height);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Sorted so the grid lists the components in the same X, Y, Width, Height order as the
        /// string form.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(RectangleF), attributes);
            return props.Sort(new string[] { "X", "Y", "Width", "Height"});
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

    }
}
