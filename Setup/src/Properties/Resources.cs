using System.Drawing;

namespace Setup.Properties
{
    /// <summary>
    /// The wizard's banner images. The pictures are not part of the sources: each is a blank
    /// placeholder of banner size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap banner
        {
            get { return new Bitmap(164, 314); }
        }

        internal static Bitmap banner1
        {
            get { return new Bitmap(500, 60); }
        }

        internal static Bitmap banner2
        {
            get { return new Bitmap(164, 314); }
        }
    }
}
