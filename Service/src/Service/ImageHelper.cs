using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Calculation.Interfaces;

namespace Service
{
    /// <summary>
    /// Загрузка изображений из ресурсов сборок
    /// </summary>
    public class ImageHelper : IImageLoader
    {
        /// <summary>
        /// Loads the embedded resource from the assembly of type; a missing resource gives a blank
        /// 16x16 image.
        /// </summary>
        public static Bitmap LoadImage(Type type, string resourceName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return new Bitmap(16, 16);
                using (Image image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }

        byte[] IImageLoader.LoadImage(Type type, string path)
        {
            using (Bitmap image = LoadImage(type, path))
                return ((IImageLoader)this).SetImage(image);
        }

        /// <summary>
        /// The image stored in imageSource, null for no bytes.
        /// </summary>
        object IImageLoader.GetImage(byte[] imageSource)
        {
            if (imageSource == null || imageSource.Length == 0)
                return null;
            using (MemoryStream stream = new MemoryStream(imageSource))
            using (Image image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        /// <summary>
        /// The image as PNG bytes, null for no image.
        /// </summary>
        byte[] IImageLoader.SetImage(object image)
        {
            Image img = image as Image;
            if (img == null)
                return null;
            using (MemoryStream stream = new MemoryStream())
            {
                img.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
