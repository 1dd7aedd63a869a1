using System;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Calculation.Controls
{
    /// <summary>
    /// A value edited in one of several selected rows is written to the same column of every
    /// selected row.
    /// </summary>
    public class MultiSelectionEditingHelper : IDisposable
    {
        GridView view;
        bool applying = false;

        public MultiSelectionEditingHelper(GridView view)
        {
            this.view = view;
            if (view != null) view.CellValueChanged += new CellValueChangedEventHandler(view_CellValueChanged);
        }

        void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (applying || e.Column == null) return;
            applying = true;
            try
            {
                foreach (int rowHandle in view.GetSelectedRows())
                {
                    if (rowHandle != e.RowHandle)
                        view.SetRowCellValue(rowHandle, e.Column, e.Value);
                }
            }
            finally
            {
                applying = false;
            }
        }

        public void Dispose()
        {
            if (view != null) view.CellValueChanged -= new CellValueChangedEventHandler(view_CellValueChanged);
            view = null;
        }
    }
}
