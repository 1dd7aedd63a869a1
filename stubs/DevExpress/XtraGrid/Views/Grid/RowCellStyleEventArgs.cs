// Stands in for DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs: lets the owner colour one cell.
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            Appearance = appearance;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object CellValue { get; }

        public AppearanceObject Appearance { get; }

        // Takes over the colours and font that are set in the given appearance.
        public void CombineAppearance(AppearanceObject appearance)
        {
            if (appearance == null) return;
            if (!appearance.BackColor.IsEmpty) Appearance.BackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty) Appearance.ForeColor = appearance.ForeColor;
            if (appearance.Options.UseFont) Appearance.Font = appearance.Font;
        }
    }
}
