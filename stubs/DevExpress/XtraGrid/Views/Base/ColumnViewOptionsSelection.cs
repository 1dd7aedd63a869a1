// Stands in for DevExpress.XtraGrid.Views.Base.ColumnViewOptionsSelection: whether several rows can be selected.
namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }
}
