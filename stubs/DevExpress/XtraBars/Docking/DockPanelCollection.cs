// Stands in for DevExpress.XtraBars.Docking.DockPanelCollection: dock panels of a manager, found by index or name.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars.Docking
{
    public class DockPanelCollection : Collection<DockPanel>
    {
        public DockPanel this[string name]
        {
            get
            {
                foreach (DockPanel p in this) if (p.Name == name) return p;
                return null;
            }
        }
    }
}
