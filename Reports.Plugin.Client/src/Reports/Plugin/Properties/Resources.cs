using System.Drawing;

namespace Reports.Plugin.Properties
{
    /// <summary>
    /// The plugin's images, loaded by name from its embedded resources (a blank placeholder where one is absent).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap back_button24
        {
            get { return global::Service.ImageHelper.LoadImage(typeof(Resources), "Reports.Plugin.Resources.back_button24.png"); }
        }

        internal static Bitmap forward_button24
        {
            get { return global::Service.ImageHelper.LoadImage(typeof(Resources), "Reports.Plugin.Resources.forward_button24.png"); }
        }
    }
}
