/*
 * Declares an internal class with no state and only a parameterless constructor.
 */
using Reports.Plugin.QuadeDor.Items.Service;

using Reports.Plugin.QuadeDor.Service;
using Service;
using Reports.Plugin.QuadeDor.Items;

namespace QuadeDor.Items
{
    internal class PolyLineItem
    {
        public PolyLineItem()
        {
        }
    }
}
