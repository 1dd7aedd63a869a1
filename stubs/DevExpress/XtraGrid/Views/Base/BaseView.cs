// Stands in for DevExpress.XtraGrid.Views.Base.BaseView: a view that shows the data of its GridControl.
using System.ComponentModel;

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component
    {
        private GridControl gridControl;
        private int updateCount;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                if (gridControl == value) return;
                gridControl = value;
                if (value != null && value.MainView == null) value.MainView = this;
                LayoutChanged();
            }
        }

        public bool IsLocked
        {
            get { return updateCount > 0; }
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            if (updateCount == 0) LayoutChanged();
        }

        // Shows the view again from its settings and the data.
        public virtual void LayoutChanged()
        {
        }

        // The hit test of the grid view (other views have none).
        public object CalcHitInfo(System.Drawing.Point pt)
        {
            return (this as Grid.GridView)?.CalcHitInfo(pt);
        }

        public virtual void RefreshData()
        {
            LayoutChanged();
        }
    }
}
