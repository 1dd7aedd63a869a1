/*
 * Base for report items placed on a page. It accepts only other page elements as children and
 * finds its page by walking up the parent chain.
 */
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using Reports.Plugin.QuadeDor.Service;
using Service;
using Reports.Plugin.QuadeDor.Items;

namespace QuadeDor.Items
{
    public class PageElementItem : BaseItem
    {
        public PageElementItem():base()
        {
        }

        public override bool CanAddItem(BaseItem item)
        {
            if (!(item is PageElementItem)) return false;
            return base.CanAddItem(item);
        }
        /// <summary>
        /// Nearest PageItem among the ancestors. The search starts from Parent, so the item itself
        /// is never returned; the result is null when no page is found.
        /// </summary>
        [DebugBrowsable]
        public PageItem Page
        {
            get
            {
                BaseItem parent = Parent;
                while (parent != null)
                {
                    if (parent is PageItem)
                        return parent as PageItem;
                    parent = parent.Parent;
                }
                return null;
            }
        }
    }
}
