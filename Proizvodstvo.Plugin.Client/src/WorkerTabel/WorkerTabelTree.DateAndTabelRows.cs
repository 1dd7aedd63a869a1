using System;
using System.Collections.Generic;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    public partial class WorkerTabelTree
    {
        // The day of the focused day column; the day columns follow its month.
        public DateTime Date
        {
            get { return date; }
            set
            {
                bool month = value.Year != date.Year || value.Month != date.Month;
                date = value;
                if (month)
                    UpdateUserProps();
            }
        }

        // The departments, sections and work places with their calendars, and the sheet of the month of the day.
        public void LoadData(DateTime day)
        {
            Podrazds = Query.CreateNormal("SELECT * FROM Podrazd").LoadRows();
            Uchastki = Query.CreateNormal("SELECT * FROM Uchastok").LoadRows();
            RabMesta = Query.CreateNormal("SELECT * FROM RabMesto").LoadRows();
            calendars.Clear();
            foreach (Row rabMesto in RabMesta)
                calendars[rabMesto] = WorkCalendar.LoadObjectWorkCalendar(rabMesto);
            tabelRows = new Dictionary<Row, Dictionary<DateTime, Row>>();
            // the sheet's nodes are these rows, not their links
            ShowLinks = false;
            Date = day.Date;
            LoadMonthItems();
            UpdateZakazTree(false, true);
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

        // Shows the day row's shift workers again, with the shifts and days off of the work place's calendar.
        private void UpdateTabelRow(Row tabelRow)
        {
            UpdateTabelRowWorkers(tabelRow);
            dynamic r = tabelRow;
            Row rabMesto = r.RabMesto;
            WorkCalendar calendar;
            if (rabMesto != null && calendars.TryGetValue(rabMesto, out calendar))
            {
                WorkCalendarItem item = calendar.GetItemByDate((DateTime)r.Date);
                r.Smena1Work = item.UsePeriod(WorkPeriodType.Work);
                r.Smena2Work = item.UsePeriod(WorkPeriodType.Rest);
                r.Smena3Work = item.UsePeriod(WorkPeriodType.Tonus);
                r.Holiday = item.Holiday;
                r.Celebration = item.Celebration;
            }
            Invalidate();
        }
    }
}
