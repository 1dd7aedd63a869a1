/*
 * Builds the Gantt chart for the scheduler form's non-order view, and provides helpers that turn
 * operation time slots into table rows, warnings and a lateness flag. UpdateNotZakazMode clears
 * the chart and then walks orders, products, batches, operations and time slots. It creates one
 * series per batch and one element per positive-length slot, coloured by status, material deficit
 * and the deadline checks in IsNotTime. Within a batch, consecutive operations sharing a
 * ParentOper are nested under one element, and assembly slots are also placed in groups. It then
 * adds a series for each extra workplace, registers hourly date keys covering each drawn slot, and
 * sets the visible range from the earliest start and latest end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Service;
using GanttChart;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, Calculation.Controls.Interfaces.ICustomCreateDocuments
    {
        /// <summary>
        /// Creates a row in the table view's chapter for one operation time slot. Fields are set
        /// through dynamic access, so a missing field fails only when its assignment runs.
        /// </summary>
        Row CreateTableItem(POperTime time)
        {
            dynamic newRow = tableView.Chapter.CreateObject();
            newRow.OperTime = time.Row;
            newRow.TimeStart = time.TimeStart;
            newRow.TimeEnd = time.TimeEnd;
            // Operation, order and product links are filled only when the slot has a POper;
            // otherwise those fields stay unset.
            if (time.POper != null)
            {
                newRow.Oper = time.POper.Row;
                newRow.Zakaz = time.POper.Partia.PZakaz.Row;
                newRow.Izdelie = time.POper.PIzdelie.Row;
            }
            newRow.Kolvo = time.Kolvo;
            newRow.RabMesto = time.RabMesto;
            newRow.OperTimeType = time.OperTimeType;
            ((Row)newRow).Calculate();
            return (Row)newRow;
        }

        /// <summary>
        /// Builds newline-separated deadline and material warnings for a time slot. For an assembly
        /// slot (PSbor set), every operation of the assembly is checked; otherwise only the slot's
        /// own operation is checked. A deadline equal to IxsafenDateTime.MinValue counts as unset
        /// and is skipped.
        /// </summary>
        string GetWarnings(POperTime ot)
        {
            string warnings = "";
            List<POper> opers = new List<POper>();
            if (ot.PSbor != null)
            {
                // opers now refers to the assembly's own list, which this method only reads.
                opers = ot.PSbor.Opers;
            }
            else opers.Add(ot.POper);
            foreach (POper op in opers)
            {
                if (op != null)
                {
                    // The finish deadline is compared with the slot's end, not the operation's.
                    // With EndBeforeOper at 10:00 and a slot ending at 12:00, one line is added.
                    if (op.EndBeforeOper != IxsafenDateTime.MinValue && op.EndBeforeOper < ot.TimeEnd)
                    {
                        warnings += string.Format("Необходимо закончить не позже {0}", op.EndBeforeOper.ToDateTimeString()) + Environment.NewLine;
                    }
                    // Start deadlines for the operation, batch and order are each compared with
                    // that level's own TimeStart, so a late order start is reported once per
                    // operation checked.
                    if (op.StartBeforeOper != IxsafenDateTime.MinValue && op.StartBeforeOper < op.TimeStart)
                        warnings += string.Format("Необходимо начать операцию не позже {0}", op.StartBeforeOper.ToDateTimeString()) + Environment.NewLine;
                    if (op.Partia.StartBeforePartia != IxsafenDateTime.MinValue && op.Partia.StartBeforePartia < op.Partia.TimeStart)
                        warnings += string.Format("Необходимо начать партию изделий не позже {0}", op.Partia.StartBeforePartia.ToDateTimeString()) + Environment.NewLine;
                    if (op.PZakaz.StartBeforeZakaz != IxsafenDateTime.MinValue && op.PZakaz.StartBeforeZakaz < op.PZakaz.TimeStart)
                        warnings += string.Format("Необходимо начать заказ не позже {0}", op.PZakaz.StartBeforeZakaz.ToDateTimeString()) + Environment.NewLine;
                    // A deficit adds a line without a date. IsNotTime has no such check, so a
                    // deficit alone gives warning text while IsNotTime stays false.
                    if (op.Partia.HasDeficit)
                        warnings += string.Format("Недостаточно материалов") + Environment.NewLine;
                }
            }

            return warnings;
        }

        /// <summary>
        /// Returns true when any of the same four deadline checks used by GetWarnings fails for the
        /// slot's operations; material deficit is not considered. The result paints elements red.
        /// </summary>
        bool IsNotTime(POperTime ot)
        {
            List<POper> opers = new List<POper>();
            if (ot.PSbor != null)
            {
                opers = ot.PSbor.Opers;
            }
            else opers.Add(ot.POper);
            // res only ever turns true, so the result is the OR over all operations checked.
            bool res = false;
            foreach (POper op in opers)
            {
                if (op.EndBeforeOper != IxsafenDateTime.MinValue && op.EndBeforeOper < ot.TimeEnd) res = true;
                if (op.StartBeforeOper != IxsafenDateTime.MinValue && op.StartBeforeOper < op.TimeStart) res = true;
                if (op.Partia.StartBeforePartia != IxsafenDateTime.MinValue && op.Partia.StartBeforePartia < op.Partia.TimeStart) res = true;
                if (op.PZakaz.StartBeforeZakaz != IxsafenDateTime.MinValue && op.PZakaz.StartBeforeZakaz < op.PZakaz.TimeStart) res = true;
            }

            return res;
        }

        /// <summary>
        /// Rebuilds the whole chart from sd. When calculate is true, each shown order's content row
        /// is recalculated before it is read. filter, groups, ShowCompleted and the chart control
        /// are read or reset here.
        /// </summary>
        void UpdateNotZakazMode(bool calculate, List<DBWrapper> objects)
        {
            // The header width is fixed for this mode before anything is drawn.
            ganttChartControl.HeaderWidth = 450;
            needUpdateChart = false;
            ganttChartControl.ClearSelection();
            // CurrentTime is set only when it is still unset, so an earlier value survives
            // rebuilds.
            if (ganttChartControl.CurrentTime == DateTime.MinValue)
                ganttChartControl.CurrentTime = IxsafenDateTime.CurrentTime;
            // Headers, series, chart groups and the form's groups dictionary are all emptied, so
            // the rebuild starts from nothing; UpdateHeadersNotZakaz then refills the headers.
            ganttChartControl.Headers.Clear();
            ganttChartControl.Series.Clear();
            ganttChartControl.Groups.Clear();
            groups.Clear();
            // The bounds start at opposite extremes so the first drawn slot sets both. If nothing
            // is drawn, they are still MaxValue and MinValue when Start and End are set.
            DateTime mindate = DateTime.MaxValue;
            DateTime maxdate = DateTime.MinValue;
            Dictionary<Guid, POperTime> items = new Dictionary<Guid, POperTime>();
            Dictionary<Guid, POperTime> items2 = new Dictionary<Guid, POperTime>();
            UpdateHeadersNotZakaz();
            // Maps each batch's ObjectId to its series. It is filled in the first pass and looked
            // up in the second.
            Dictionary<Guid, Series> ss = new Dictionary<Guid, Series>();
            int dp = 0;
            foreach (var zakaz in sd.Zakazs)
            {
                // A non-null filter limits the chart to the orders it contains; a null filter
                // shows every order.
                if (filter != null && !filter.Contains(zakaz))
                    continue;
                if (calculate)
                    zakaz.ContentObjectRow.Calculate();
                foreach (var iz in zakaz.Izdelia)
                    foreach (var iz2 in iz.Partias)
                    {
                        // One series per batch, coloured with its product's colour, with the batch
                        // kept in Tag. A series that ends up with no elements is not added to the
                        // chart.
                        Series s = new Series();
                        ss[iz2.Row.ObjectId] = s;
                        s.Color = Color.FromArgb(iz2.PIzdelie.Color);
                        s.BorderColor = Color.Red;
                        s.Tag = iz2;
                        POper lastOp = null;
                        Element lastElement = null;
                        // lastOp and lastElement track runs of consecutive operations with the
                        // same ParentOper. On the first operation, or when the parent changes,
                        // lastElement is cleared. The first drawn elements of a run then go
                        // straight into the series, and later ones nest under one of them.
                        foreach (var op in iz2.Opers)
                        {
                            if (lastOp != null)
                            {
                                if (lastOp.ParentOper.ObjectId != op.ParentOper.ObjectId)
                                {
                                    lastOp = op;
                                    lastElement = null;
                                }
                            }
                            else
                            {
                                lastOp = op;
                                lastElement = null;
                            }
                            // Ordinary operations group their slots per workplace and draw each
                            // one; assembly operations take the else branch.
                            if (op.PSbor == null)
                            {
                                Element elem = null;
                                // drs is rebuilt for each operation, so grouping only merges slots
                                // of the same operation on the same workplace.
                                Dictionary<Guid, List<POperTime>> drs = new Dictionary<Guid, List<POperTime>>();
                                if (op.OperTimes.Count > 0)
                                {
                                    foreach (var ot in op.OperTimes)
                                    //добавляем записи в словарь сгруппированные по rabmestoguid
                                    {
                                        if (!drs.ContainsKey(ot.RabMestoGuid))
                                        {
                                            drs[ot.RabMestoGuid] = new List<POperTime>();
                                        }
                                        drs[ot.RabMestoGuid].Add(ot);
                                    }
                                }
                                foreach (var dr in drs)
                                {
                                    List<POperTime> lop = dr.Value;
                                    // Each workplace's slots are sorted with POperTimesComparer
                                    // before drawing. Child elements are therefore appended in
                                    // that order, and the neighbour linking below sees them in
                                    // sequence.
                                    lop.Sort(new POperTimesComparer());

                                    for (int i = 0; i < lop.Count; i++)
                                    {
                                        var ot = lop[i];
                                        dp++;

                                        // Slots rejected by CanShow stay out of items, the chart
                                        // and the date range.
                                        if (!ot.CanShow(sd, this)) continue;
                                        items[ot.Row.ObjectId] = ot;
                                        // Slots of zero or negative length are recorded in items
                                        // but are never drawn and do not widen the range.
                                        if ((ot.TimeEnd - ot.TimeStart).TotalSeconds > 0)
                                        {
                                            if (ot.TimeStart < mindate) mindate = ot.TimeStart;
                                            if (ot.TimeEnd > maxdate) maxdate = ot.TimeEnd;
                                            Guid rmg = ot.RabMestoGuid;
                                            // A slot without its own workplace falls back to the
                                            // operation's workplace as the element's row key.
                                            if (rmg == Guid.Empty)
                                                rmg = op.RabMestoGuid;
                                            Element e = new Element(ot.TimeStart, ot.TimeEnd, rmg);
                                            items2[rmg] = ot;
                                            // elem ends up as the last element drawn for this
                                            // workplace group.
                                            elem = e;
                                            if (ot.Row.DocumentType == GuidHelper.PodrazdDocDayPlane)
                                            {
                                                e.TopElement = TopElementStyle.None;
                                            }
                                            // Products from a "Det" chapter get a green border,
                                            // which the later status checks may replace.
                                            if (((Row)iz.Row).Chapter.Type == "Det")
                                            {
                                                e.BorderColor = Color.Green;
                                            }
                                            // Type 1 slots get gold diagonal hatching; a completed
                                            // slot clears the hatch style later.
                                            if (ot.OperTimeType == 1)
                                            {
                                                e.HatchColor = Color.Gold;
                                                e.HatchStyle = HatchStyle.ForwardDiagonal;
                                            }
                                            e.Tag = ot;
                                            // The caption quantity is op.Kolvo unless a schedule
                                            // exists, in which case GetCount1 supplies it. An
                                            // example caption is order--product--operation-5 шт.
                                            int kolvo = op.Kolvo;
                                            if (sd.PSchedule != null)
                                                kolvo = sd.PSchedule.GetCount1(op);
                                            e.Caption = iz2.PZakaz.Row.Caption + "--" + iz2.PIzdelie.Row.Caption + "--" + op.Name + "-" + kolvo.ToString() + " шт.";
                                            e.ToolTip = e.Caption + " приоритет: " + GetPrioretet(ot);
                                            // Inside a run, the element becomes a child of
                                            // lastElement. If the previously last child has an
                                            // equal Key, the two are linked as previous and next,
                                            // which forms a chain across the run.
                                            if (lastElement != null)
                                            {
                                                Element le = null;
                                                if (lastElement.Elements.Count > 0) le = lastElement.Elements.Last();
                                                lastElement.AddElement(e);
                                                if (le != null && le.Key.Equals(e.Key))
                                                {
                                                    le.NextElement = e;
                                                    e.PrevElement = le;
                                                }
                                            }
                                            else
                                            {
                                                s.AddElement(e);
                                            }
                                            // Styles are applied in order, and later steps
                                            // overwrite earlier ones. The border goes calculated
                                            // colour, then red for a manual edit or deficit,
                                            // yellow once any quantity is created, and green when
                                            // completed. The fill goes calculated colour for a
                                            // manual edit, NotResourceColor for a deficit, red
                                            // when late, StartedColor, then CompletedColor. A
                                            // late, started slot therefore shows StartedColor.
                                            if (ot.Row.FlagExist(ObjectFlags.Calculated))
                                            {
                                                e.BorderColor = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                            }
                                            if (ManualEdited(ot))
                                            {
                                                e.BorderColor = Color.Red;

                                                e.Color = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                            }
                                            bool notTime = IsNotTime(ot);
                                            if (iz2.HasDeficit)
                                            {
                                                e.BorderColor = Color.Red;
                                                e.Color = ProizvodstvoPlugin.Instance.Options.NotResourceColor;
                                            }
                                            if (notTime)
                                                e.Color = Color.Red;
                                            if (ot.POper.KolvoCreated > 0)
                                            {
                                                e.BorderColor = Color.Yellow;
                                            }
                                            if (ot.Started)
                                            {
                                                e.Color = ProizvodstvoPlugin.Instance.Options.StartedColor;
                                            }
                                            if (ot.Completed)
                                            {
                                                e.BorderColor = Color.Green;
                                                e.HatchColor = Color.Green;
                                                e.HatchStyle = null;
                                                e.Color = ProizvodstvoPlugin.Instance.Options.СompletedColor;
                                            }
                                            // Sets a Dates entry for every hourly key from the
                                            // start key to one hour past the end key. With keys of
                                            // 08:00 and 10:00, this sets 08, 09, 10 and 11.
                                            DateTime dt = ganttChartControl.CreateKey(ot.TimeStart);
                                            DateTime time2 = ganttChartControl.CreateKey(ot.TimeEnd).AddHours(1);
                                            while (dt <= time2)
                                            {
                                                ganttChartControl.Dates[dt] = null;
                                                dt = dt.AddHours(1);
                                            }
                                        }
                                    }
                                    // lastElement is set only while it is still null, so the first
                                    // group that drew an element fixes it. Later workplace groups
                                    // and later operations in the run then nest under that same
                                    // element.
                                    if (lastElement == null)
                                    {
                                        lastElement = elem;
                                    }
                                }
                            }
                            else
                            {
                                // Assembly operations: each positive-length slot of the assembly
                                // becomes a top-level element of the batch series, captioned with
                                // the assembly's name and also placed in groups.
                                foreach (POperTime ot in op.PSbor.OperTimes)
                                {
                                    items[ot.Row.ObjectId] = ot;

                                    if ((ot.TimeEnd - ot.TimeStart).TotalSeconds > 0)
                                    {
                                        if (ot.TimeStart < mindate) mindate = ot.TimeStart;
                                        if (ot.TimeEnd > maxdate) maxdate = ot.TimeEnd;
                                        Guid rmg = ot.RabMestoGuid;
                                        if (rmg == Guid.Empty)
                                            rmg = op.RabMestoGuid;

                                        Element e = new Element(ot.TimeStart, ot.TimeEnd, rmg);
                                        items2[rmg] = ot;
                                        // The border starts red for a manual edit, is replaced by
                                        // the calculated colour for calculated rows, and is set
                                        // red again, with a calculated-colour fill, for manual
                                        // edits. Red fill for lateness, StartedColor and the
                                        // completed style follow. Deficit and created quantity are
                                        // not checked here.
                                        if (ManualEdited(ot))
                                            e.BorderColor = Color.Red;
                                        e.Tag = ot;
                                        e.Caption = op.PSbor.Name;
                                        s.AddElement(e);
                                        if (ot.Row.DocumentType == GuidHelper.PodrazdDocDayPlane)
                                        {
                                            e.TopElement = TopElementStyle.None;
                                        }
                                        if (ot.Row.FlagExist(ObjectFlags.Calculated))
                                        {
                                            e.BorderColor = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                        }
                                        if (ManualEdited(ot))
                                        {
                                            e.BorderColor = Color.Red;
                                            e.Color = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                        }
                                        bool notTime = IsNotTime(ot);
                                        // Only assembly elements carry the warning text, as
                                        // NotifyMessage.
                                        e.NotifyMessage = GetWarnings(ot);
                                        if (notTime)
                                            e.Color = Color.Red;
                                        if (ot.Started)
                                        {
                                            e.Color = ProizvodstvoPlugin.Instance.Options.StartedColor;
                                        }
                                        if (ot.Completed)
                                        {
                                            e.BorderColor = Color.Green;
                                            e.HatchColor = Color.Green;
                                            e.HatchStyle = null;
                                            e.Color = ProizvodstvoPlugin.Instance.Options.СompletedColor;
                                        }
                                        DateTime dt = ganttChartControl.CreateKey(ot.TimeStart);
                                        DateTime time2 = ganttChartControl.CreateKey(ot.TimeEnd).AddHours(1);
                                        while (dt <= time2)
                                        {
                                            ganttChartControl.Dates[dt] = null;
                                            dt = dt.AddHours(1);
                                        }
                                        // groups is keyed by the slot row's ObjectId, so a slot
                                        // reached through several operations of the same assembly
                                        // reuses one GroupItem. That GroupItem sits on the slot's
                                        // workplace key and holds the assembly in Tag.
                                        if (!groups.ContainsKey(ot.Row.ObjectId))
                                        {
                                            groups[ot.Row.ObjectId] = new GroupItem(rmg);
                                            groups[ot.Row.ObjectId].Caption = op.PSbor.Name;
                                            groups[ot.Row.ObjectId].Tag = op.PSbor;
                                        }
                                        groups[ot.Row.ObjectId].AddElement(e);
                                    }
                                }
                            }
                        }
                        if (s.Elements.Count > 0)
                            ganttChartControl.Series.Add(s);
                    }
            }

            foreach (var zakaz in sd.Zakazs)
                foreach (var iz in zakaz.Izdelia)
                    foreach (var iz2 in iz.Partias)
                    {
                        if (ss.ContainsKey(iz2.Row.ObjectId))
                        {
                            Series s = ss[iz2.Row.ObjectId];
                            foreach (Link l in iz.Row.OwnLinks)
                            {
                                if (l.ChildChapter.Type == "Izdelie")
                                {
                                    foreach (Link l2 in ((Row)l.ChildRow).OwnLinks)
                                        if (l2.ChildChapter.Type == "IzdPartia")
                                        {
                                            if (ss.ContainsKey(l2.ChildRow.ObjectId))
                                            {
                                            }
                                        }
                                }
                            }
                        }
                    }

            //Дополнительный РМ
            foreach (var rm in sd.RabMesta)
            {
                // Each entry in sd.RabMesta gets its own dark gray series made from its own time
                // slots and keyed by the entry's Key. The selected line is not drawn for it.
                Series s = new Series();
                s.Color = Color.DarkGray;
                s.BorderColor = Color.Red;
                s.DrawSelectedLine = false;
                foreach (POperTime ot in rm.Value.OwnOperTimes)
                {
                    if ((ot.TimeEnd - ot.TimeStart).TotalSeconds > 0)
                    {
                        // Completed slots are hidden when ShowCompleted is false; in this method,
                        // this check exists only in this loop.
                        if (ot.Completed && ShowCompleted == false)
                            continue;

                        if (ot.TimeStart < mindate) mindate = ot.TimeStart;
                        if (ot.TimeEnd > maxdate) maxdate = ot.TimeEnd;
                        Element e = new Element(ot.TimeStart, ot.TimeEnd, rm.Key);

                        e.Tag = ot;
                        e.Caption = rm.Value.Name;
                        // These elements use TopElementStyle.NextElement and always have a red
                        // border.
                        e.TopElement = TopElementStyle.NextElement;
                        e.BorderColor = Color.Red;
                        s.AddElement(e);
                        // Remont and Prostoi slots take their styles from the plugin options, and
                        // CompletedColor then overrides the fill of finished slots.
                        if (ot.OperTimeType == (int)Enum_Enum_OperTimeType.Remont)
                            e.ApplyStyle(ProizvodstvoPlugin.Instance.Options.RemontStyle);
                        if (ot.OperTimeType == (int)Enum_Enum_OperTimeType.Prostoi)
                            e.ApplyStyle(ProizvodstvoPlugin.Instance.Options.ProstoiStyle);
                        if (ot.Completed)
                        {
                            e.Color = ProizvodstvoPlugin.Instance.Options.СompletedColor;
                        }
                        DateTime dt = ganttChartControl.CreateKey(ot.TimeStart);
                        DateTime time2 = ganttChartControl.CreateKey(ot.TimeEnd).AddHours(1);
                        while (dt <= time2)
                        {
                            ganttChartControl.Dates[dt] = null;
                            dt = dt.AddHours(1);
                        }
                    }
                }
                if (s.Elements.Count > 0)
                    ganttChartControl.Series.Add(s);
            }

            // Groups collected from assembly slots are added after all series.
            foreach (var gr in groups)
            {
                ganttChartControl.Groups.Add(gr.Value);
            }

            // The visible range starts at the key of the earliest drawn start and ends two hours
            // after the key of the latest drawn end, at scale 1.
            ganttChartControl.Start = ganttChartControl.CreateKey(mindate);
            ganttChartControl.End = ganttChartControl.CreateKey(maxdate).AddHours(2);
            ganttChartControl.XScale = 1;
            // RestoreSelection runs only after every series and group is in place, and Refresh
            // repaints last.
            RestoreSelection();
            ganttChartControl.Refresh();

        }

    }
}
