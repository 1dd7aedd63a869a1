using System;
using System.Drawing;
using System.IO;

namespace Service
{
    /// <summary>
    /// Загрузка изображений из ресурсов сборок
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Loads the embedded resource from the assembly of type; a missing resource gives a blank
        /// 16x16 image.
        /// </summary>
        public static Image LoadImage(Type type, string resourceName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return new Bitmap(16, 16);
                using (Image image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }
    }
}
