// Stands in for DevExpress.XtraLayout.BaseItemCollection: the items of a layout group, each told which group it belongs to.
using System.Collections.ObjectModel;

namespace DevExpress.XtraLayout
{
    public class BaseItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutGroup owner;

        internal BaseItemCollection(LayoutGroup owner)
        {
            this.owner = owner;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem item in items) Add(item);
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            if (owner != null) item.Parent = owner;
            owner?.Owner?.PerformItemsLayout();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            owner?.Owner?.PerformItemsLayout();
        }
    }
}
