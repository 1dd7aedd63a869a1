// Stands in for DevExpress.XtraBars.BarDockControls: the four dock controls of a BarManager.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class BarDockControlsCollection : Collection<BarDockControl>
    {
        private readonly BarManager manager;

        internal BarDockControlsCollection(BarManager manager)
        {
            this.manager = manager;
        }

        protected override void InsertItem(int index, BarDockControl item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
        }
    }
}
