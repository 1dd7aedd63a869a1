// Stands in for DevExpress.XtraBars.BarManagerItemsCollection: the items a BarManager owns.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class BarManagerItemsCollection : Collection<BarItem>
    {
        private readonly BarManager manager;

        internal BarManagerItemsCollection(BarManager manager)
        {
            this.manager = manager;
        }

        public BarItem FindById(int id)
        {
            foreach (BarItem item in this) if (item.Id == id) return item;
            return null;
        }

        public void AddRange(BarItem[] items)
        {
            foreach (BarItem item in items) Add(item);
        }

        protected override void InsertItem(int index, BarItem item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
            if (item.Id < 0) item.Id = manager.GetNewItemId();
        }
    }
}
