/*
 * An item type that adds no members beyond its base class.
 */
namespace QuadeDor.Items
{
    public class BandItem : BaseItem
    {
        public BandItem()
        {

        }
    }
}
