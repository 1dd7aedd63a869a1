// Stands in for DevExpress.XtraGrid.Views.Base.FilterControlEventHandler: the handler of FilterEditorCreated.

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void FilterControlEventHandler(object sender, FilterControlEventArgs e);
}
