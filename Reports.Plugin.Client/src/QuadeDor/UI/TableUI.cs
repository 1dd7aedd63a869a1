/*
 * Tables use the rectangle editor's behaviour unchanged.
 */
namespace QuadeDor.UI
{
    public class TableUI: RectangleUI
    {
        
    }
}
