using System.Drawing;

namespace QuadeDor.Items
{
    /// <summary>
    /// Drawing defaults of the layout items.
    /// </summary>
    public static class DrawUtils
    {
        /// <summary>
        /// The font a new text item gets; an item with this font does not write it to the layout.
        /// </summary>
        public static readonly Font DefaultFont = new Font("Arial", 8f);
    }
}
