/*
 * Builds a month timesheet grid: the tree shows a caption column plus one column per day. Each day
 * cell of a workplace row holds that day's timesheet row. UpdateZakazTree rebuilds the columns and
 * data inside an unbound-load and update bracket. It keeps the horizontal scroll or focused day
 * column, the selection and the top visible node, and then expands every node. Dispose stops the
 * reload task and detaches the drawing and focus handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Controls.DataGrid;
using Calculation.Controls;
using Calculation.Database.Filters;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Calculation.Interfaces;
namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    /// <summary>
    /// Дерево табеля работников
    /// </summary>


    public partial class WorkerTabelTree : ObjectLinkTree
    {
        /// <summary>
        /// Returning true for caption and day columns skips the base lookup. Other columns fall
        /// through to the base implementation.
        /// </summary>
        protected override bool GetCellTagData(DBObject obj, RowTag rowTag, CellTag cellTag)
        {
            if (cellTag.ColumnName == "Caption.O")
            {
                cellTag.Value = obj;
                cellTag.DisplayText = Convert.ToString(obj.Caption) ;
            }
            // Day cells get a Row value, or null when the object is not a workplace row or has no
            // timesheet row for that date. The display text is left unset here.
            if (cellTag.ColumnName.StartsWith("Day"))
            {
               DateTime date = GetDate(cellTag.ColumnName);

                Row row = obj as Row;
                Row tabelRow = null;
                // Only rows whose chapter element type is "RabMesto" look up a timesheet entry.
                if (row != null && row.ChapterElement.Type == "RabMesto")
                {
                    tabelRow = GetTabelRow(row, date);
                }
                
                
                
                
                    cellTag.Value = tabelRow;
                return true;

                
            }
            return base.GetCellTagData(obj, rowTag, cellTag);
        }

        /// <summary>
        /// Turns a column name into a day of the month held by Date. For example, "Day_15.O"
        /// becomes "15", which gives day 15. A number past the month's length makes the DateTime
        /// constructor throw.
        /// </summary>
        private DateTime GetDate(string columnName)
        {
            string a = columnName.Replace("Day_", "");
            a = a.Replace(".O", "");
            int b = Convert.ToInt32(a);
            return new DateTime(Date.Year,Date.Month,b);
        }




        /// <summary>
        /// Reset runs before the base reload so any cached state is cleared first. Reset currently
        /// has an empty body.
        /// </summary>
        public override void RefreshData()
        {
            Reset();
            base.RefreshData();
        }

        void Reset()
        {
        }

        public override void LoadFilter()
        {
      
        }



        /// <summary>
        /// Обновление дерева
        /// </summary>


        public void UpdateZakazTree(bool restoreSelection, bool restoreFocus)
        {
            Reset();

            // Scroll position and top node are captured before the rebuild so they can be restored
            // in the finally block.
            int left = LeftCoord;
            int topInd = TopVisibleNodeIndex;



            SuspendUpdateExpanding = true;
            List<string> selectedPathes = new List<string>();
            List<string> expandedPathes = new List<string>();

            UpdateTree();


            LockSelected();

            BeginUnboundLoad();
            BeginUpdate();

            foreach (TreeListNode node in Selection)
            {
                string path = GetSelectionPath(node);
                selectedPathes.Add(path);
            }


            // Records only the deepest expanded nodes, those with no expanded child.
            foreach (TreeListNode node in this.AllNodes())
            {
                if (node.Expanded)
                {
                    bool hasNotExpandedChildren = true;
                    foreach (TreeListNode childNode in node.Nodes)
                    {
                        if (childNode.Expanded)
                        {
                            hasNotExpandedChildren = false;
                            break;
                        }
                    }
                    if (hasNotExpandedChildren)
                    {
                        string path = GetSelectionPath(node);

                        expandedPathes.Add(path);
                    }
                }
            }



            try
            {
                CreateTreeColumns();
                // Assigning the data source after CreateTreeColumns binds the rebuilt columns.
                DataSource = 0;


 
            }
            finally
            {
                // Focus goes to the column of the current day. Otherwise the horizontal offset
                // saved earlier is restored.
                if (restoreFocus)
                    FocusedColumn = Columns["Day_" + date.Day+ ".O"];
                else
                    LeftCoord = left;



                EndUpdate();
                EndUnboundLoad();
                RefreshDataSource();

                // Selection is cleared only when paths were saved, so an empty earlier selection
                // leaves the current one alone.
                if (selectedPathes.Count > 0)
                    Selection.Clear();

                foreach (string s in selectedPathes)
                {
                    RestoreSelection(s);
                }
                SuspendUpdateExpanding = false;

                UnLockSelected();






                // Raised after UnLockSelected so listeners see the restored selection.
                OnSelectedChanged(EventArgs.Empty);

                ExpandAll();


                // Set after ExpandAll because expanding changes the node indices.
                TopVisibleNodeIndex = topInd;





                Refresh();
            }
            


        }
        protected override void OnSelectedChanged(EventArgs e)
        {
            base.OnSelectedChanged(e);

       

        }
        /// <summary>
        /// Builds one caption property and one property per calendar day. A 30-day month gives
        /// Day_1 to Day_30, 31 properties in all.
        /// </summary>
        void UpdateUserProps()
        {
            UserProps.Clear();

            {
                UserProps.Add(new Prop("Caption", "Заголовок", false) {Width = 250 });
            }

            for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
            {
                DateTime date1 = new DateTime(date.Year, date.Month, i);
                UserProps.Add(new Prop("Day_" + i, date1.ToShortDateString(), false) {Width = 100 });
            }

          
        }

        /// <summary>
        /// The timesheet collections and handlers are released before base disposal so late events
        /// cannot reach this tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (reloadTask != null)
            {
                reloadTask.Abort();
            }
            Uchastki = null;
            RabMesta = null;
            Podrazds = null;
            tabelRows = null;



            CustomDrawNodeCell -=new CustomDrawNodeCellEventHandler(WorkerTabelTree_CustomDrawNodeCell);
            FocusedColumnChanged -= new FocusedColumnChangedEventHandler(WorkerTabelTree_FocusedColumnChanged);
            base.Dispose(disposing);
        }
    }
}
