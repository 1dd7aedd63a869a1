using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of a section icon: shows the size of the image, the image itself is painted by
	/// ImageEditor.
	/// </summary>
	public class ImageConverter : DisplayTextConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Image image = value as Image;
			if (destinationType == typeof(string) && image != null)
				return image.Width + " x " + image.Height;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
