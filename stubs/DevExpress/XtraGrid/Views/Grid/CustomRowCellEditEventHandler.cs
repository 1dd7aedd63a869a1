// Stands in for DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler: the handler of CustomRowCellEdit and CustomRowCellEditForEditing.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);
}
