/*
 * Loads an embedded image by file name, first under the Calculation.Controls.Resources. prefix and
 * then under Controls.Resources. when that returns null; null comes back when neither prefix
 * matches.
 */
using System.Drawing;
using System.Resources;

namespace Calculation.Controls
{
    public class ImageLoader
    {
        public static Image LoadImage(string image)
        {
            const string resourcePath = "Calculation.Controls.Resources.";
            Image img = global::Service.ImageHelper.LoadImage(typeof(ImageLoader), resourcePath + image);
            if (img == null)
            {
                const string resourcePath2 = "Controls.Resources.";
                img = global::Service.ImageHelper.LoadImage(typeof(ImageLoader), resourcePath2 + image);
            }
            return img;
        }
    }
}
