/*
 * Builds the month's timesheet chapter rows. All TabelRow records dated within the month of Date
 * are loaded, grouped by the matching RabMesta workplace and then by date, and each group becomes
 * one protected chapter row. UpdateTabelRowWorkers fills that row's three shift slots. AddTabelRow
 * then indexes the row in tabelRows by workplace and date, and RemoveTabelRow takes it out again.
 * The calendars are reloaded for the same date range before any chapter row is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.Controls;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Enums;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    public partial class WorkerTabelTree : ObjectLinkTree
    {
        public void LoadMonthItems()
        {
            DateTime startDate = new DateTime(this.Date.Year, this.Date.Month, 1);
            // The range runs from the first to the last day of the month at midnight, so for
            // February 2024 it is 1 Feb to 29 Feb.
            DateTime endDate = new DateTime(this.Date.Year, this.Date.Month, DateTime.DaysInMonth(this.Date.Year, this.Date.Month));
            ObjectBaseList tabelRows = Query.Create("SELECT * FROM TabelRow WHERE Date >= ? AND Date <= ?", ObjectType.TabelRow, startDate, endDate).LoadRows();

            // Each record's key is the RabMesta entry equal to its RabMesto, or null when none
            // matches; null-keyed groups are skipped below.
            var tabelRowGroups = from x in tabelRows
                                 group x by RabMesta.Cast<Row>().FirstOrDefault(r => ObjectBase.IsEquals(r, (x as TabelRow).RabMesto)) into gr
                                 select new
                                 {
                                     RabMesto = gr.Key,
                                     Items = from y in gr.ToList() group y by (y as TabelRow).Date into dateGroup select new { Date = dateGroup.Key, Items = dateGroup.ToList() }
                                 };
            foreach (var calendar in this.calendars)
            {
                calendar.Value.LoadItems(startDate, endDate);
            }

            foreach (var rabMesto in tabelRowGroups)
            {
                if (rabMesto.RabMesto != null)
                {
                    foreach (var item in rabMesto.Items)
                    {
                        // A date group always holds at least one record, so this body runs once
                        // per workplace and date, and the whole group becomes the chapter row's
                        // Rows.
                        foreach (DBObject tabelRow in item.Items.Take(1))
                        {
                            ObjectBaseList rows = new ObjectBaseList(item.Items);

                            Row tabelChapterRow = (this.TabelChapter.CreateObject() as Row);
                            ((dynamic)tabelChapterRow).Rows = rows;
                            // Shift slots are read from Rows, so Rows must be assigned before this
                            // call.
                            UpdateTabelRowWorkers(tabelChapterRow);
                            tabelChapterRow.SetFlag(ObjectFlags.Protect);
                            tabelChapterRow.Tag = rows;
                            ((dynamic)tabelChapterRow).RabMesto = rabMesto.RabMesto;
                            ((dynamic)tabelChapterRow).Date = item.Date.Date;
                            UpdateTabelRow(tabelChapterRow);
                            // Cleared only after every assignment above, so the freshly built row
                            // starts out unchanged.
                            tabelChapterRow.IsChanged = false;
                            AddTabelRow(tabelChapterRow);
                        }
                    }

                    if (this.tabelRows != null)
                    {
                        // GetTabelRow is called once per day of the month for each workplace that
                        // had records, e.g. 31 calls for March.
                        for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
                        {
                            DateTime itemDate = new DateTime(this.Date.Year, this.Date.Month, i);
                            GetTabelRow(rabMesto.RabMesto, itemDate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps, per shift, the last record that is not deleted and has a worker; other shift
        /// values are ignored, and a shift with no match is set to null. Example: Smena1 A, Smena1
        /// B (deleted) and Smena2 C give Smena1Worker A, Smena2Worker C and Smena3Worker null.
        /// </summary>
        public static void UpdateTabelRowWorkers(Row tabelRow)
        {
            ObjectBaseList rows = ((dynamic)tabelRow).Rows;
            Row s1Worker = null, s1Row = null, s2Worker = null, s2Row = null, s3Worker = null, s3Row = null;
            foreach (TabelRow subRow in rows)
            {
                if (!subRow.Deleted && subRow.Worker != null)
                {
                    switch ((Proizvodstvo.Enums.Enum_Smena)subRow.Smena)
                    {
                        case Proizvodstvo.Enums.Enum_Smena.Smena1:
                            s1Worker = subRow.Worker;
                            s1Row = subRow;
                            break;
                        case Proizvodstvo.Enums.Enum_Smena.Smena2:
                            s2Worker = subRow.Worker;
                            s2Row = subRow;
                            break;
                        case Proizvodstvo.Enums.Enum_Smena.Smena3:
                            s3Worker = subRow.Worker;
                            s3Row = subRow;
                            break;
                    }
                }
            }
            ((dynamic)tabelRow).Smena1Worker = s1Worker;
            ((dynamic)tabelRow).Smena1Row = s1Row;
            ((dynamic)tabelRow).Smena2Worker = s2Worker;
            ((dynamic)tabelRow).Smena2Row = s2Row;
            ((dynamic)tabelRow).Smena3Worker = s3Worker;
            ((dynamic)tabelRow).Smena3Row = s3Row;
        }

        /// <summary>
        /// Creates the inner dictionary on first use, and a later row for the same workplace and
        /// date replaces the earlier one.
        /// </summary>
        private void AddTabelRow(Row tabelRow)
        {
            Row rabMesto = ((dynamic)tabelRow).RabMesto;
            DateTime date = ((dynamic)tabelRow).Date;
            if (rabMesto != null && this.tabelRows != null)
            {
                Dictionary<DateTime, Row> dict = null;
                if (!this.tabelRows.TryGetValue(rabMesto, out dict))
                {
                    dict = new Dictionary<DateTime, Row>();
                    this.tabelRows[rabMesto] = dict;
                }
                dict[date] = tabelRow;
            }
        }

        /// <summary>
        /// An unknown workplace or date changes nothing, and an emptied inner dictionary is left in
        /// place.
        /// </summary>
        private void RemoveTabelRow(Row tabelRow)
        {
            Row rabMesto = ((dynamic)tabelRow).RabMesto;
            DateTime date = ((dynamic)tabelRow).Date;
            if (rabMesto != null)
            {
                Dictionary<DateTime, Row> dict = null;
                if (this.tabelRows.TryGetValue(rabMesto, out dict))
                {
                    if (dict.ContainsKey(date)) dict.Remove(date);
                }
            }
        }
    }
}
