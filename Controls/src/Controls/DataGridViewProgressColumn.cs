/*
 * Image column whose cell template is a DataGridViewProgressCell, so the column's cells are cloned
 * from it.
 */
using System.Windows.Forms;
using System.Security.Permissions;
using Calculation.Database;

namespace Calculation.Controls
{
    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        public DataGridViewProgressColumn()
        {
            CellTemplate = new DataGridViewProgressCell();
        }
    }
}
