using System;
using System.Collections.Generic;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    public partial class WorkerTabelTree
    {
        // The day of the focused day column.
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        // The chapter of the day rows of the sheet (a work place, a date, the workers of its shifts).
        public Chapter TabelChapter
        {
            get
            {
                if (tabelChapter == null)
                    tabelChapter = Part.ActivePart.FindChapter("WorkerTabel") as Chapter;
                return tabelChapter;
            }
        }

        // The day row of a work place; an empty one is made for a day without entries.
        private Row GetTabelRow(Row rabMesto, DateTime day)
        {
            if (tabelRows == null)
                return null;
            Dictionary<DateTime, Row> dict;
            Row tabelRow;
            if (tabelRows.TryGetValue(rabMesto, out dict) && dict.TryGetValue(day.Date, out tabelRow))
                return tabelRow;
            tabelRow = TabelChapter.CreateObject() as Row;
            ((dynamic)tabelRow).Rows = new ObjectBaseList();
            tabelRow.SetFlag(ObjectFlags.Protect);
            tabelRow.Tag = ((dynamic)tabelRow).Rows;
            ((dynamic)tabelRow).RabMesto = rabMesto;
            ((dynamic)tabelRow).Date = day.Date;
            UpdateTabelRow(tabelRow);
            tabelRow.IsChanged = false;
            AddTabelRow(tabelRow);
            return tabelRow;
        }

        // Shows the day row's shift workers again.
        private void UpdateTabelRow(Row tabelRow)
        {
            UpdateTabelRowWorkers(tabelRow);
            Invalidate();
        }
    }
}
