using System.Drawing;
using Calculation.Interfaces;
using Xunit;

namespace Service.Tests
{
    public class ImageHelperTests
    {
        [Fact]
        public void ImageLoaderPassesImagesAsBytes()
        {
            IImageLoader loader = new ImageHelper();
            Bitmap source = new Bitmap(5, 3);
            source.SetPixel(4, 2, Color.Red);

            Bitmap copy = (Bitmap)loader.GetImage(loader.SetImage(source));

            Assert.Equal(new Size(5, 3), copy.Size);
            Assert.Equal(Color.Red.ToArgb(), copy.GetPixel(4, 2).ToArgb());
            Assert.Null(loader.GetImage(null));
            Assert.Null(loader.SetImage(null));
            // A resource the assembly lacks comes as a blank 16x16 image.
            Bitmap missing = (Bitmap)loader.GetImage(loader.LoadImage(typeof(ImageHelper), "Service.Resources.none.png"));
            Assert.Equal(new Size(16, 16), missing.Size);
        }
    }
}
