using Reports.Plugin.QuadeDor.Items.Service;

using Reports.Plugin.QuadeDor.Forms;
using Reports.Plugin.QuadeDor.Service;
using Service;
using Reports.Plugin.QuadeDor.Items;
using Reports.Plugin.QuadeDor.Service.DataProvider;
using Reports.Plugin.QuadeDor.UI;
using Reports.Plugin.QuadeDor.Items.Controls;

namespace QuadeDor.Items
{
    /// <summary>
    /// Placeholder type with no members.
    /// </summary>
    internal class PolyLineItem
    {
        public PolyLineItem()
        {
        }
    }
}
