/*
 * Builds the tree's columns through the inherited logic, then pins the third column to the left
 * edge.
 */
using Calculation.Controls;
using Calculation.Database;
using Calculation.Database.Filters;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    public partial class WorkerTabelTree : ObjectLinkTree
    {
        protected override void CreateColumns(bool createTypeColumn, bool createStatusColumn, BaseObjectLinkColumnFilter filter, IComparer<DBObject> comparer, List<ColumnInfo> userColumns)
        {
            base.CreateColumns(createTypeColumn, createStatusColumn, filter, comparer, userColumns);
            // This must follow the base call, which fills Columns. Indexing assumes at least three
            // columns exist. A left-fixed DevExpress column stays visible when the tree scrolls
            // horizontally.
            this.Columns[2].Fixed = DevExpress.XtraTreeList.Columns.FixedStyle.Left;

        }
    }
}
