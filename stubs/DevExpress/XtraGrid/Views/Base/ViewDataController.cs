// Stands in for the data controller of a DevExpress grid view: counts of the rows it built.
namespace DevExpress.XtraGrid.Views.Base
{
    public class ViewDataController
    {
        // Group rows are not built by the stand-in view.
        public int GroupRowCount
        {
            get { return 0; }
        }
    }
}
