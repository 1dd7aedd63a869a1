// Stands in for DevExpress.XtraBars.Bars: the bars of a BarManager.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class BarsCollection : Collection<Bar>
    {
        private readonly BarManager manager;

        internal BarsCollection(BarManager manager)
        {
            this.manager = manager;
        }

        public Bar this[string barName]
        {
            get
            {
                foreach (Bar b in this) if (b.BarName == barName) return b;
                return null;
            }
        }

        public void AddRange(Bar[] bars)
        {
            foreach (Bar b in bars) Add(b);
        }

        protected override void InsertItem(int index, Bar item)
        {
            base.InsertItem(index, item);
            item.Manager = manager;
            item.Place();
        }
    }
}
