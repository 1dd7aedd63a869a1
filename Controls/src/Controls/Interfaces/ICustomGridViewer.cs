/*
 * Grid extension contract: it is initialized with the grid, supplies user properties, and handles
 * cell and whole-row tag events.
 */
using System.Collections.Generic;
using Calculation.Database.Filters;

namespace Calculation.Controls.Interfaces
{
    public interface ICustomGridViewer
    {
        List<Prop> GetUserProps();

        void OnGetCellTagEvent(CellTagEventArgs e);

        void OnGetAllRowTagEvent(CellTagEventArgs e);

        void Init(IxsafenDataGridView grid);
    }
}
