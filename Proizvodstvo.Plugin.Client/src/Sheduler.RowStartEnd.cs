/*
 * Widens a caller-supplied time window so it covers the start and end times of every child row
 * linked to a scheduler row through its "OperTime" chapter links.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using BaseControls;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using Service;
using Proizvodstvo.Plugin.Server;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using GanttChart;
using System.Linq.Expressions;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {
        /// <summary>
        /// Only extends from and to, never narrows them, so the caller must seed both beforehand;
        /// e.g. from 10:00 and to 12:00 with one child spanning 09:00–11:00 gives 09:00–12:00.
        /// </summary>
        void GetStartEnd(Row row, ref DateTime from, ref DateTime to)
        {
            foreach (dynamic d in row.OwnLinks.FindChapterLinks("OperTime"))
                if (d.ChildRow != null)
                {
                    // A start equal to MinValue counts as unset and is skipped, so it cannot drag
                    // from back.
                    if (d.ChildRow.TimeStart != Service.IxsafenDateTime.MinValue)
                    {
                        if (d.ChildRow.TimeStart < from) from = d.ChildRow.TimeStart;
                    }
                    // An end equal to MaxTime counts as unset and is skipped, so it cannot push to
                    // forward.
                    if (d.ChildRow.TimeEnd != Service.IxsafenDateTime.MaxTime)
                    {
                        if (d.ChildRow.TimeEnd > to) to = d.ChildRow.TimeEnd;
                    }
                }
        }
    }
}
