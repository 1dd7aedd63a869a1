/*
 * A RectangleUI subclass that adds only an empty constructor.
 */
using System.Drawing.Design;
using QuadeDor.Items;

namespace QuadeDor.UI
{
    public class ChartUI : RectangleUI
    {
        public ChartUI()
        {
            
        }
    }
}
