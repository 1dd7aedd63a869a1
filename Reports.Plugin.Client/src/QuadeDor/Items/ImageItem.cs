/*
 * Places a picture inside a report rectangle item and scales it to the item's padded bounds, both
 * on screen and in print. It also provides the property-grid editor and converter used to pick and
 * show that picture. ImageItem keeps the picture and a fit mode. For width-fitting modes,
 * UpdateLayout may grow the item's height before Paint draws it, converting the image's pixel size
 * to millimetres through its DPI and, on screen, to pixels through the page converter. The picture
 * is saved as a Base64 element and the fit mode as an integer attribute. ReportImageEditor loads a
 * bitmap from a file dialog, and ReportImageConverter shows the image as its format name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Reports.Plugin;
using Reports.Plugin.QuadeDor.Service;
using Service;
using Calculation.BaseControls;
using Reports.Plugin.QuadeDor.Items;
using Reports.Plugin.QuadeDor.Items.Service;



namespace QuadeDor.Items
{
    public class ImageItem : RectangleItem
    {
        /// <summary>
        /// Backing field for DrawableImage. It is set from the editor, from bound data in
        /// SetDataValue, by copying, or from the Base64 "Image" element.
        /// </summary>
        private Image drimage;
        /// <summary>
        /// Starts as NoFit, which is also the value WriteAttributes treats as the default when
        /// there is no template.
        /// </summary>
        private ImageFitType fitType = ImageFitType.NoFit;
        private byte[] imageSource = null;

        public ImageItem()
        {
        }

        /// <summary>
        /// Acts only for FitWidth and FitWidthIfLarger: it computes the height the image needs at
        /// the padded width and grows the item to that height. Example: padded width 50 mm, image
        /// 100 x 40 mm, padding 2 + 2 gives xscale 0.5 and h2 = 20 + 4 = 24, so an item 15 mm high
        /// becomes 24 mm (capped at MaxHeight). The item only grows, because h2 must exceed both
        /// Height and MinHeight, and a zero Height skips the resize.
        /// </summary>
        public override void UpdateLayout()
        {
            base.UpdateLayout();
            RectangleF r = GetPaddingBounds(GetBounds());

            if(FitType == ImageFitType.FitWidth || FitType == ImageFitType.FitWidthIfLarger)
            {
                if(DrawableImage != null)
                {
                    GraphicsUnit units = GraphicsUnit.Millimeter;
                    // GetBounds reports its unit through the ref argument. Bitmaps report pixels,
                    // which are converted to millimetres by the image's DPI so they compare with
                    // r.
                    RectangleF imageSize = DrawableImage.GetBounds(ref units);
                    if (units == GraphicsUnit.Pixel)
                    {
                        // X and width use HorizontalResolution; Y and height use
                        // VerticalResolution.
                        float x = UnitsConverter.PixelsToMm((int)imageSize.X, DrawableImage.HorizontalResolution);
                        float y = UnitsConverter.PixelsToMm((int)imageSize.Y, DrawableImage.VerticalResolution);
                        float w = UnitsConverter.PixelsToMm((int)imageSize.Width, DrawableImage.HorizontalResolution);
                        float h = UnitsConverter.PixelsToMm((int)imageSize.Height, DrawableImage.VerticalResolution);
                        imageSize = new RectangleF(x, y, w, h);
                        
                    }
                    float xscale = r.Width / imageSize.Width;
                    // With FitWidthIfLarger, an image narrower than the box keeps its natural size
                    // instead of being enlarged.
                    if (xscale > 1 && FitType == ImageFitType.FitWidthIfLarger) xscale = 1;
                    float h2 = imageSize.Height * xscale;
                    h2+= Padding.Top + Padding.Bottom;
                    if(h2 > Height && h2 > MinHeight && Height > 0)
                    {
                        if (h2 > MaxHeight) h2 = MaxHeight;
                        Height = h2;
                        // After MinHeight is pinned to the new height, the same h2 no longer
                        // exceeds MinHeight, so repeated UpdateLayout calls do not resize again.
                        MinHeight = Height;
                    }
                }
            }

        }

        /// <summary>
        /// Draws only in the content layout pass, and only for items that have bounds and are not
        /// hidden template items; it also skips printing when Print is off. Coordinates stay in
        /// millimetres when printing and are converted to screen pixels otherwise, so r and the
        /// image size share units before fitting.
        /// </summary>
        public override void Paint(PaintArgs e)
        {
            base.Paint(e);
            if (e.LayoutType != LayoutType.Content) return;

            if (GetBounds() == RectangleF.Empty) return;
            if(Template != null && !Visible)
            {
                return;
            }
            if (e.PaintMode == PaintMode.Print && !Print) return;
            RectangleF r = GetPaddingBounds(GetBounds());
            if (e.PaintMode != PaintMode.Print)
            {
                // On screen the Graphics works in pixels, so the padded box is converted with the
                // page's shared converter.
                r = Page.Converter.ConvertMMToPixelsF(r);
            }
            if (DrawableImage != null)
            {
                // The graphics state is saved so that the clip set in the NoFit case can be undone
                // after drawing.
                System.Drawing.Drawing2D.GraphicsState gs = e.Graphics.Save();
                GraphicsUnit units = GraphicsUnit.Millimeter;
                RectangleF imageSize = DrawableImage.GetBounds(ref units);
                if(units == GraphicsUnit.Pixel)
                {
                    float x = UnitsConverter.PixelsToMm((int)imageSize.X, DrawableImage.HorizontalResolution);
                    float y = UnitsConverter.PixelsToMm((int)imageSize.Y, DrawableImage.VerticalResolution);
                    float w = UnitsConverter.PixelsToMm((int)imageSize.Width, DrawableImage.HorizontalResolution);
                    float h = UnitsConverter.PixelsToMm((int)imageSize.Height, DrawableImage.VerticalResolution);
                    imageSize = new RectangleF(x, y, w, h);
                }

                if (e.PaintMode != PaintMode.Print)
                {
                    imageSize = Page.Converter.ConvertMMToPixelsF(imageSize);
                }

                switch (FitType)
                {
                    // NoFit draws the image at its natural size from the box's top-left corner. It
                    // centres the image along any axis where it is smaller and clips whatever
                    // overflows r. Example: box 60 x 40 and image 30 x 50 shift X by 15, leave Y
                    // unchanged and clip the lower 10 units.
                    case ImageFitType.NoFit:
                        e.Graphics.SetClip(r);
                        imageSize.Location = r.Location;
                        if (imageSize.Width < r.Width) imageSize.X += (r.Width - imageSize.Width) / 2;
                        if (imageSize.Height < r.Height) imageSize.Y += (r.Height - imageSize.Height) / 2;


                        e.Graphics.DrawImage(DrawableImage, imageSize);
                        e.Graphics.Restore(gs);
                        break;
                    // All four fit modes draw the same aspect-preserving fit here. The FitWidth
                    // modes differ only through the height growth done in UpdateLayout.
                    case ImageFitType.FitToSize:
                    case ImageFitType.FitToSizeIfLarger:
                    case ImageFitType.FitWidth:
                    case ImageFitType.FitWidthIfLarger:
                        bool onlyIfLarger = FitType == ImageFitType.FitToSizeIfLarger || FitType == ImageFitType.FitWidthIfLarger;
                        imageSize.Location = r.Location;

                        // Compares aspect ratios by cross-multiplication, avoiding division; the
                        // test is true when the image is relatively taller than the box, so its
                        // height is the limit. Example: box 100 x 50 and image 40 x 40 give 50*40
                        // = 2000 < 100*40 = 4000, so the image becomes 50 x 50 and is centred with
                        // an X offset of 25.
                        if (r.Height*imageSize.Width < r.Width*imageSize.Height)
                        {
                            float XYsize = (float)imageSize.Width / imageSize.Height;
                            // The IfLarger modes scale only an image that exceeds the box; a
                            // smaller image keeps its natural size and is only centred.
                            if (imageSize.Height > r.Height || !onlyIfLarger)
                            {
                                imageSize.Height = r.Height;
                                imageSize.Width = imageSize.Height * XYsize;
                            }

                            
                        }
                        else
                        {
                            float XYsize = (float)imageSize.Height / imageSize.Width;
                            if (imageSize.Width > r.Width || !onlyIfLarger)
                            {
                                imageSize.Width = r.Width;
                                imageSize.Height = imageSize.Width * XYsize;
                            }
                            
                        }

                        // Centring uses the final size, which may be the unscaled one.
                        imageSize.X += (r.Width - imageSize.Width) / 2;
                        imageSize.Y += (r.Height - imageSize.Height) / 2;

                        e.Graphics.DrawImage(DrawableImage, imageSize);

                        break;
                }
            }
        }

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
            Name = "Изображение";
        }

        /// <summary>
        /// Returns the item's icon from a per-type cache. On first use the icon is loaded from an
        /// embedded resource and registered for ImageItem.
        /// </summary>
        internal override Image Image
        {
            get
            {
                if (image == null)
                {
                    image = GetImage(typeof(ImageItem));
                    if (image == null)
                    {
                        base.Image = ImageHelper.LoadImage(this.GetType(), "Reports.Plugin.Resources.Image.png");
                        SetImage(typeof(ImageItem), image);
                    }
                }
                return (base.Image);
            }
            set
            {
                base.Image = value;
            }
        }
#region Properties


        [DisplayName("Способ отображения")]
        [Category("Внешний вид")]
        [Description("Способ отображения")]
        public ImageFitType FitType
        {
            get { return fitType; } 
            set { fitType = value; }
        }

        [Bindable(false)]
        public byte[] ImageSource
        {
            get { return imageSource; } 
            set { imageSource = value; }
        }

        [DisplayName("Изображение")]
        [Category("Внешний вид")]
        [Description("Изображение")]
        [Editor(typeof(ReportImageEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportImageConverter))]
        public Image DrawableImage
        {
            get { return drimage; }
            set { drimage = value; }
        }
#endregion




        /// <summary>
        /// Only an Image cell value replaces the picture; any other value leaves the current
        /// DrawableImage in place.
        /// </summary>
        public override void SetDataValue(TableCell cell)
        {
            base.SetDataValue(cell);
            if(cell.Value is Image)
                DrawableImage = cell.Value as Image;
        }

        /// <summary>
        /// Copies the image reference and the fit mode. The source must be an ImageItem, since the
        /// cast result is dereferenced without a check.
        /// </summary>
        protected override void CopyParams(BaseItem source)
        {
            base.CopyParams(source);
            ImageItem item = source as ImageItem;
            DrawableImage = item.DrawableImage;
            FitType = item.FitType;
        }
        /// <summary>
        /// Copies only the image, the data-bound part, and leaves the fit mode as it is.
        /// </summary>
        public override void CopyDataParams(BaseItem source)
        {
            base.CopyDataParams(source);
            ImageItem item = source as ImageItem;
            DrawableImage = item.DrawableImage;
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            

            // FitType is written only when it differs from NoFit, or, with a template, from the template's value;
            // the reader falls back to the template when the attribute is absent.
            if (Template == null ? FitType != ImageFitType.NoFit : (Template as ImageItem).FitType != FitType)
                writer.WriteAttributeString("FitType", ((int)FitType).ToString());

        }
        
        /// <summary>
        /// Writes an "Image" element holding Base64 bytes produced by the TypeConverter for the
        /// image's runtime type. No element is written when there is no image, so reading back
        /// leaves DrawableImage unchanged.
        /// </summary>
        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);

            if (DrawableImage != null)
            {
                System.ComponentModel.TypeConverter converter = TypeDescriptor.GetConverter(drimage.GetType());
                Byte[] imagebuf = (byte[])converter.ConvertTo(drimage, typeof(byte[]));
                String base64 = Convert.ToBase64String(imagebuf);
                writer.WriteElementString("Image", base64);
            }
        }

        /// <summary>
        /// The attribute holds the enum's integer value, parsed with the invariant culture. With no
        /// attribute and no template, the field keeps its current value.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string fitType_str = reader.GetAttribute("FitType");
            if (fitType_str != null)
                FitType = (ImageFitType)int.Parse(fitType_str,CultureInfo.InvariantCulture);
            else
            { if (Template != null)
                {
                    FitType = (Template as ImageItem).FitType;
                }
            }
        }

        /// <summary>
        /// Reverses WriteElements: the Base64 text is decoded and a Bitmap is built from a stream
        /// over the buffer. Any other element goes to the base reader.
        /// </summary>
        public override void ReadElement(System.Xml.XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Image":
                    // ReadElementString consumes the whole element, moving the reader past it.
                    string base64 = reader.ReadElementString();
                    byte[] buffer = Convert.FromBase64String(base64);
                    Image image = new Bitmap(new IxsafenStream(buffer));
                    DrawableImage = image;
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }
    }

    /// <summary>
    /// Property-grid editor for DrawableImage. A modal button opens a file dialog and returns a
    /// Bitmap loaded from the chosen file, and the grid shows a framed thumbnail of the current
    /// value.
    /// </summary>
    public class ReportImageEditor : UITypeEditor
    {
        /// <summary>
        /// Created on the first edit and reused for this editor instance's later edits, so its
        /// filter is built only once.
        /// </summary>
        internal System.Windows.Forms.FileDialog fileDialog;

        /// <summary>
        /// Joins the extensions as wildcard patterns; for example, {"bmp","gif"} with "," gives
        /// "*.bmp,*.gif". Returns null for a null or empty array.
        /// </summary>
        protected static string CreateExtensionsString(string[] extensions, string sep)
        {
            if ((extensions == null) || (extensions.Length == 0))
            {
                return null;
            }
            string str = null;
            for (int i = 0; i < (extensions.Length - 1); i++)
            {
                str = str + "*." + extensions[i] + sep;
            }
            return (str + "*." + extensions[extensions.Length - 1]);
        }

        /// <summary>
        /// Builds a FileDialog.Filter entry of the form "description(patterns)|patterns". The text
        /// before the pipe is shown to the user, and the semicolon-separated part after it is
        /// matched against file names.
        /// </summary>
        protected static string CreateFilterEntry(ReportImageEditor e)
        {
            string fileDialogDescription = e.GetFileDialogDescription();
            string extensionsString = CreateExtensionsString(e.GetExtensions(), ",");
            string str3 = CreateExtensionsString(e.GetExtensions(), ";");
            return (fileDialogDescription + "(" + extensionsString + ")|" + str3);
        }

        /// <summary>
        /// Edits only when an IWindowsFormsEditorService is available. In that case, and when the
        /// dialog is cancelled, the original value is returned unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((provider != null) && ((System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService))) != null)
            {
                if (fileDialog == null)
                {
                    fileDialog = new OpenFileDialog();
                    string str = CreateFilterEntry(this);
                    fileDialog.Filter = str;
                }
                // The dialog's own checks are off, so existence is tested below; a name that is
                // not an existing file yields null and clears the image.
                fileDialog.CheckFileExists = false;
                fileDialog.CheckPathExists = false;
                fileDialog.ValidateNames = false;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(fileDialog.FileName))
                    {
                        FileStream stream = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        value = (System.Drawing.Bitmap)LoadFromStream(stream);
                    }
                    else
                    {
                        value = null;
                    }
                }
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        protected virtual string[] GetExtensions()
        {
            return new string[] { "bmp", "gif", "jpg", "jpeg", "png", "ico" };
        }

        protected virtual string GetFileDialogDescription()
        {
            return "";
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        protected virtual Image LoadFromStream(Stream stream)
        {
            return new Bitmap(stream);
        }

        /// <summary>
        /// Draws only when the value is a Bitmap. The frame rectangle is shrunk by one pixel so
        /// that its right and bottom edges fall inside e.Bounds.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            System.Drawing.Image image = e.Value as System.Drawing.Bitmap;
            if (image != null)
            {
                Rectangle rect = e.Bounds;
                rect.Width--;
                rect.Height--;
                e.Graphics.DrawRectangle(System.Drawing.SystemPens.WindowFrame, rect);
                e.Graphics.DrawImage(image, e.Bounds);
            }
        }
    }


    /// <summary>
    /// Converter for DrawableImage that refuses typed text for the image and shows the image as its
    /// format name.
    /// </summary>
    public class ReportImageConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Returning false for string stops the grid from accepting typed text as an image.
            if (sourceType == typeof(string))
                return false;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null) throw new ArgumentNullException("destinationType");
            // A Bitmap is shown by the name ImageFormatConverter gives its RawFormat. Other Image
            // types, or a non-string result, give an empty string.
            if (destinationType == typeof(string) && value is Image)
            {
                Image i = value as Bitmap;
                string resultImage = "";
                if (i != null)
                {
                    System.Drawing.ImageFormatConverter converter = new System.Drawing.ImageFormatConverter();
                    converter.ConvertTo(i.RawFormat, destinationType);
                    object o = converter.ConvertTo(i.RawFormat, destinationType);
                    if (o is string)
                        resultImage = (string)o;
                }
                return resultImage;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returning false keeps the grid from expanding the image into sub-properties, despite the
        /// expandable base class.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return base.GetProperties(context, value, attributes);
        }
    }
}
