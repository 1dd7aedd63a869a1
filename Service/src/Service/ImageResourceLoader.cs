using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Service
{
    /// <summary>
    /// Изображения из ресурсов и из массивов байт
    /// </summary>
    public static class ImageResourceLoader
    {
        public static byte[] LoadImage(Type type, string resourceName)
        {
            Image image = ImageHelper.LoadImage(type, resourceName);
            return image == null ? null : SetImage(image);
        }

        public static Image GetImage(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (Image image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        /// <summary>
        /// Изображение в байты PNG
        /// </summary>
        public static byte[] SetImage(object image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ((Image)image).Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
