using System.Drawing;
using Service;

namespace Calculation.Properties
{
    /// <summary>
    /// Images of the program's own windows, loaded by name from the assembly's resources.
    /// </summary>
    internal class Resources
    {
        private static Bitmap Load(string name)
        {
            return (Bitmap)ImageHelper.LoadImage(typeof(Resources), "Calculation.Properties.Resources." + name + ".png");
        }

        internal static Bitmap bAdd_Values_Image
        {
            get { return Load("bAdd.Values.Image"); }
        }

        internal static Bitmap bCard_Values_Image
        {
            get { return Load("bCard.Values.Image"); }
        }

        internal static Bitmap bRemove_Values_Image
        {
            get { return Load("bRemove.Values.Image"); }
        }

        internal static Bitmap Card24
        {
            get { return Load("Card24"); }
        }

        internal static Bitmap Open2
        {
            get { return Load("Open2"); }
        }

        internal static Bitmap copy16
        {
            get { return Load("copy16"); }
        }

        internal static Bitmap paste16
        {
            get { return Load("paste16"); }
        }

        internal static Bitmap up
        {
            get { return Load("up"); }
        }

        internal static Bitmap down
        {
            get { return Load("down"); }
        }
    }
}
