/*
 * Contract for a grid-style view bound to a DBObjectList. It exposes the row source, the selection
 * and the owning chapter, and lets callers replace, add, delete and select rows with optional
 * refresh. It raises events when it needs a row source or its selection changes, and brackets
 * loading between BeginLoadData, which takes a cancel action, and EndLoadData.
 */
using System;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace Calculation.Controls.CommonControls
{
    public interface IView
    {
        Calculation.Database.DBObjectList Selected
        {
            get;
            set;
        }

        Calculation.Database.DBObjectList RowSource
        {
            get;
            set;
        }


        BaseChapter Chapter
        {
            get;
            set;
        }

        void AssignRowSource(DBObjectList rowSource);

        bool ReplaceObject(DBObject sObj);

        void AddToRowsource(ObjectBase obj, bool refresh);

        void DeleteFromRowsource(ObjectBase obj, bool refresh);

        void SelectRows(ObjectBaseList rows, bool refresh);

         event EventHandler NeedGridRowSource;

         event EventHandler SelectionChanged;

        void BeginLoadData(Action cancelAction);

        void EndLoadData();
    }
}
