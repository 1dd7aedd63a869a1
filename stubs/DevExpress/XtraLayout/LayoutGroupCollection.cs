// Stands in for DevExpress.XtraLayout.LayoutGroupCollection: the tab pages (layout groups) of a tabbed group.
using System.Collections.ObjectModel;

namespace DevExpress.XtraLayout
{
    public class LayoutGroupCollection : Collection<LayoutGroup>
    {
        private readonly TabbedControlGroup owner;

        internal LayoutGroupCollection(TabbedControlGroup owner)
        {
            this.owner = owner;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem item in items) Add((LayoutGroup)item);
        }

        protected override void InsertItem(int index, LayoutGroup item)
        {
            base.InsertItem(index, item);
            item.Parent = owner.Parent;
            owner.Owner?.PerformItemsLayout();
        }
    }
}
