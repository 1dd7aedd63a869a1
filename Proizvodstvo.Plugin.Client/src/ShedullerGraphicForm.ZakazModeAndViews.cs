/*
 * Builds the header tree and the bars of a Gantt chart for production scheduling, and switches the
 * form between the chart and two table views. UpdateHeadersNotZakaz groups work places under
 * division and section headers. UpdateHeaders walks an order's tree, makes one header per product
 * and per item link, and records the item headers in a dictionary. UpdateZakazMode then uses that
 * dictionary to place the operation-time elements of every batch. A set sd.PSchedule filters what
 * is shown in both modes, through its Podrazd, its RabMestoGroup and GetCount1 returning -1. The
 * table-view methods show one control, hide the others and repoint the shared grid field.
 */
using Calculation;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.Interfaces;
using Proizvodstvo.Plugin.Client.Shedule;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Proizvodstvo.ObjectTypes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using GanttChart;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
        /// <summary>
        /// Rebuilds ganttChartControl.Headers as a tree of division, then section, then one leaf
        /// per work place. The local dictionary, keyed by ProductId or by the emptyPodrazd and
        /// emptyUchastok keys, makes sure each division and section header is created once and then
        /// reused.
        /// </summary>
        private void UpdateHeadersNotZakaz()
        {
            // Divisions and the empty-division placeholder are orange, and sections are dark
            // khaki. Work-place leaves get no explicit color.
            Color emptyPodrazdColor = Color.Orange;
            Color noEmptyPodrazdColor = Color.DarkKhaki;

            // Группы - словарь идентификаторов и групп
            Dictionary<Guid, Header> groups = new Dictionary<Guid, Header>();
            ganttChartControl.Headers.Clear();

            // Sorting a copy leaves sd.RabMesta untouched. The comparer's order decides the order
            // in which headers are appended.
            List<PRabMesto> rabMestaCopy = sd.RabMesta.Values.ToList();
            rabMestaCopy.Sort(new HeadersNotZakazComparer());
            // Проходим по всем рабочим местам и составляем иерархию
            foreach (PRabMesto c in rabMestaCopy)
            {
                // Work places with an empty name get no header at all.
                if (c.Name == string.Empty) continue;
                var uchastok = c.Uchastok;
                // podrazd is null both when there is no section and when the section has no
                // Podrazd, so both cases fall into the empty-division branch.
                Row podrazd = uchastok == null ? null : ((dynamic)uchastok).Podrazd;
                Header head = null;
                Header group;
                if (podrazd != null)
                {
                    if (sd.PSchedule != null)
                    {
                        // A filter may name either a division or a section. A work place is
                        // skipped only when both its division and its section differ from the
                        // filter.
                        if (sd.PSchedule.Podrazd != null
                            && sd.PSchedule.Podrazd != podrazd
                            && sd.PSchedule.Podrazd != uchastok)
                            continue;

                        // When the filter is not a Podrazd, and so is a section, the work place
                        // must also match the schedule's RabMestoGroup.
                        if (sd.PSchedule.Podrazd != null
                            && !(sd.PSchedule.Podrazd is Podrazd)
                            && sd.PSchedule.RabMestoGroup != c.RabMestoGroup)
                            continue;
                    }
                    if (groups.ContainsKey(podrazd.ProductId))
                        head = groups[podrazd.ProductId];
                    else
                    {
                        group = new Header { Key = podrazd.ProductId, Caption = ((dynamic)podrazd).Caption, Tag = podrazd };
                        group.Color = emptyPodrazdColor;
                        ganttChartControl.Headers.Add(group);
                        groups[podrazd.ProductId] = group;
                        head = group;
                    }
                }
                else
                {
                    // Without a division, a work place is kept only when there is no filter, or
                    // when the filter equals its section and its RabMestoGroup matches.
                    if (sd.PSchedule != null
                        && sd.PSchedule.Podrazd != null
                        && (sd.PSchedule.Podrazd != uchastok || sd.PSchedule.RabMestoGroup != c.RabMestoGroup))
                        continue;
                    if (groups.ContainsKey(emptyPodrazd))
                        head = groups[emptyPodrazd];
                    else
                    {
                        Header gr = new Header { Key = emptyPodrazd, Caption = "Пустое подразделение" };
                        gr.Color = emptyPodrazdColor;
                        ganttChartControl.Headers.Add(gr);
                        groups[emptyPodrazd] = gr;
                        head = gr;
                    }

                }

                if (uchastok != null)
                {
                    if (sd.PSchedule != null)
                    {
                        if (sd.PSchedule.Podrazd != null
                            && sd.PSchedule.Podrazd != podrazd
                            && sd.PSchedule.Podrazd != uchastok)
                            continue;
                    }
                    // A section header is attached to the current division only when first
                    // created. Later work places in the same section reuse it under that first
                    // parent.
                    Header uch;
                    if (groups.ContainsKey(uchastok.ProductId))
                        uch = groups[uchastok.ProductId];
                    else
                    {
                        uch = new Header { Key = uchastok.ProductId, Caption = ((dynamic)uchastok).Caption, Tag = uchastok };
                        uch.Color = noEmptyPodrazdColor;
                        ganttChartControl.Headers.Add(uch);
                        groups[uchastok.ProductId] = uch;
                        uch.ParentHeader = head;
                        uch.Level = head.Level + 1;
                        head.Childs.Add(uch);
                    }
                    head = uch;

                }
                else
                {
                    // All work places without a section share one "Пустой участок" header. Its
                    // parent is the division of the first such work place, and both branches leave
                    // head pointing at it.
                    if (groups.ContainsKey(emptyUchastok))
                        head = groups[emptyUchastok];
                    else
                    {
                        Header uch = new Header { Key = emptyUchastok, Caption = "Пустой участок" };
                        uch.Color = noEmptyPodrazdColor;
                        ganttChartControl.Headers.Add(uch);
                        groups[emptyUchastok] = uch;
                        uch.ParentHeader = head;
                        uch.Level = head.Level + 1;
                        head.Childs.Add(uch);
                        head = uch;
                    }
                }


                // The caption prefers ShortName over Name, followed by InvNomer. For example,
                // ShortName "T1" and InvNomer "17" give "T1 17", while an empty ShortName with
                // Name "Lathe" gives "Lathe 17".
                string workCaption = c.Name + " " + c.InvNomer;
                if (c.ShortName != null && c.ShortName != string.Empty)
                    workCaption = c.ShortName + " " + c.InvNomer;

                // The leaf is keyed by the work place's row ProductId and tagged with the work
                // place object, then nested one level below its section.
                group = new Header { Key = c.Row.ProductId, Caption = workCaption, Tag = c };
                ganttChartControl.Headers.Add(group);
                group.ParentHeader = head;
                group.Level = head.Level + 1;
                head.Childs.Add(group);

            }


        }

        /// <summary>
        /// Создание групп: проходим по дереву вниз и находим все родительские объекты на нужном уровне
        /// </summary>
        private void UpdateHeaders(Row r, Link l, Header parent, Dictionary<Guid, List<IzdClass>> izdelia)
        {
            // A Zakaz row recurses into its Product links with no parent, so each product becomes
            // a top-level header. Products recurse into Izdelie links, and items recurse into
            // their own Izdelie links.
            if (r.ChapterElement.Type == "Zakaz")
            {
                foreach (Link rl in r.OwnLinks.FindChapterLinks("Product"))
                {
                    UpdateHeaders(rl.ChildRow as Row, rl, null, izdelia);
                }
            }
            if (r.ChapterElement.Type == "Product")
            {
                string caption = r.Caption;
                // The product header is keyed by the link's ObjectId, and the link is kept in Tag.
                Header group = new Header { Key = l.ObjectId, Caption = caption, Tag = l };
                group.ParentHeader = parent;
                if (parent != null) parent.Childs.Add(group);
                ganttChartControl.Headers.Add(group);
                foreach (Link rl in r.OwnLinks.FindChapterLinks("Izdelie"))
                {
                    UpdateHeaders(rl.ChildRow as Row, rl, group, izdelia);
                }
            }
            if (r.ChapterElement.Type == "Izdelie")
            {
                // When the schedule's GetCount1 gives -1, the item gets no header. Its sub-items
                // then attach to the item's parent header, moving up one level.
                bool notZero = true;
                if (sd.PSchedule != null)
                {
                    if (sd.PSchedule.GetCount1(r) == -1)
                    {
                        notZero = false;
                    }
                }
                Header group = parent;
                if (notZero)
                {
                    if (!izdelia.ContainsKey(r.ObjectId))
                    {
                        izdelia[r.ObjectId] = new List<IzdClass>();
                    }
                    // The same item row can sit under several links, so each occurrence gets a
                    // fresh Guid key. The key is also stored in the link's Tag. The header and
                    // link are collected under the item's ObjectId so that UpdateZakazMode can
                    // draw the item's batches on every occurrence.
                    Guid id = Guid.NewGuid();
                    group = new Header { Key = id, Caption = r.Caption };
                    izdelia[r.ObjectId].Add(new IzdClass(group, l));
                    group.Tag = l;
                    l.Tag = id;
                    group.ParentHeader = parent;
                    // parent here is the product or item header that the recursion passed in.
                    group.Level = parent.Level + 1;
                    parent.Childs.Add(group);
                    ganttChartControl.Headers.Add(group);
                }
                foreach (Link rl in r.OwnLinks.FindChapterLinks("Izdelie"))
                {
                    UpdateHeaders(rl.ChildRow as Row, rl, group, izdelia);
                }
            }
        }

        /// <summary>
        /// Clears the chart and builds headers from ActiveZakaz. It recalculates first when asked,
        /// then creates one Series per batch for each header occurrence of each item. Finally it
        /// sets the visible range from the earliest start and latest end drawn.
        /// </summary>
        private void UpdateZakazMode(bool calculate, List<DBWrapper> objects)
        {
            ganttChartControl.HeaderWidth = 300;

            needUpdateChart = false;
            ganttChartControl.ClearSelection();
            ganttChartControl.CurrentTime = IxsafenDateTime.CurrentTime;
            ganttChartControl.Headers.Clear();
            ganttChartControl.Series.Clear();
            ganttChartControl.Groups.Clear();
            groups.Clear();


            // These start at opposite extremes so the first drawn time sets both. If nothing is
            // drawn, the extremes themselves go to Start and End.
            DateTime minTime = DateTime.MaxValue;
            DateTime maxTime = DateTime.MinValue;

            // Группы для Header 
            Dictionary<Guid, List<IzdClass>> izdelia = new Dictionary<Guid, List<IzdClass>>();
            UpdateHeaders(ActiveZakaz.Row, null, null, izdelia);

            PZakaz zakaz = ActiveZakaz;
            // Random only colors operations past the end of the colors palette.
            Random r = new Random();
            if (calculate)
                zakaz.ContentObjectRow.Calculate();
            foreach (PIzdelie izd in zakaz.Izdelia)
            {
                // Items without a header, such as those hidden by GetCount1 returning -1, are not
                // drawn.
                if (!izdelia.ContainsKey(izd.Row.ObjectId))
                {
                    continue;
                }
                var izds = izdelia[izd.Row.ObjectId];
                foreach (var data in izds)
                {
                    Guid groupId = (Guid)data.Header.Key;
                    bool needAdd = true;
                    foreach (PIzdPartia partia in izd.Partias)
                    {
                        Series series1 = new Series();
                        series1.Color = Color.FromArgb(partia.PIzdelie.Color);
                        series1.Tag = partia;
                        POper currentPOper = null;
                        Element currentPOperElement = null;
                        // opernum counts only operations that pass the filter. For example, with
                        // ops A (hidden), B and C, B gets colors[0] and C gets colors[1].
                        int opernum = -1;
                        foreach (POper oper in partia.Opers)
                        {
                            if (sd.PSchedule != null)
                            {
                                if (sd.PSchedule.GetCount1(oper) == -1)
                                {
                                    continue;
                                }
                            }
                            opernum++;

                            Color color = Color.Black;
                            if (opernum < colors.Length)
                            {
                                color = colors[opernum];
                            }
                            else
                            {
                                // Next's upper bound is exclusive, so each channel lies in
                                // 125–249, giving light random shades.
                                color = Color.FromArgb(r.Next(125, 250), r.Next(125, 250), r.Next(125, 250));
                            }
                            // consecutive operations sharing a ParentOper form a run, and a change
                            // of ParentOper starts a new run with no container element.
                            if (currentPOper != null)
                            {
                                if (currentPOper.ParentOper.ObjectId != oper.ParentOper.ObjectId)
                                {
                                    currentPOper = oper;
                                    currentPOperElement = null;
                                }
                            }
                            else
                            {
                                currentPOper = oper;
                                currentPOperElement = null;
                            }


                            Element lastPOperElement = null;
                            foreach (POperTime time in oper.OperTimes)
                            {
                                if (!needAdd) continue;
                                // Zero- or negative-length times are neither drawn nor counted in
                                // the range.
                                if ((time.TimeEnd - time.TimeStart).TotalSeconds <= 0) continue;
                                if (time.TimeStart < minTime)
                                    minTime = time.TimeStart;

                                if (time.TimeEnd > maxTime)
                                    maxTime = time.TimeEnd;

                                // groupId places the element on this header occurrence's row.
                                Element element = new Element(time.TimeStart, time.TimeEnd, groupId);

                                // Times from day-plan documents get a thicker top marker.
                                if (time.Row.DocumentType == GuidHelper.PodrazdDocDayPlane)
                                {
                                    element.TopElement = TopElementStyle.TopWidth3;
                                }

                                lastPOperElement = element;


                                element.Tag = time;
                                // The schedule's count overrides oper.Kolvo. For example, item
                                // "Shaft", operation "Turning" and count 5 give "Shaft--Turning-5
                                // шт.".
                                int count = oper.Kolvo;
                                if (sd.PSchedule != null)
                                    count = sd.PSchedule.GetCount1(oper);

                                element.Caption = partia.PIzdelie.Row.Caption + "--" + oper.Name + "-" + count + " шт.";
                                element.ToolTip = element.Caption + "приоритет:" + GetPrioretet(time);

                                // Within a run, the first operation's elements go straight into
                                // the series. Its last element then holds the elements of the
                                // following operations. For ops X1 and X2 under P and then Y1
                                // under Q, X2's bars nest in X1's last bar, and Y1's bars go into
                                // the series.
                                if (currentPOperElement != null)
                                {
                                    currentPOperElement.AddElement(element);
                                }
                                else
                                {
                                    series1.AddElement(element);
                                }
                                // Later assignments win: palette, calculated border, manual edit,
                                // IsNotTime error color, deficit, started, and finally completed.
                                // A completed time therefore always shows the completed fill with
                                // a green border.
                                bool add = IsNotTime(time);
                                element.Color = color;
                                if (time.Row.FlagExist(ObjectFlags.Calculated))
                                {
                                    element.BorderColor =
                                        ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                }
                                if (ManualEdited(time))
                                {
                                    element.BorderColor = Color.Red;
                                    element.Color =
                                        ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                                }
                                if (add)
                                {
                                    element.Color = ProizvodstvoPlugin.Instance.Options.ErrorColor;
                                }
                                if (partia.HasDeficit)
                                {
                                    element.BorderColor = Color.Red;
                                    element.Color = ProizvodstvoPlugin.Instance.Options.NotResourceColor;
                                }
                                if (time.Started)
                                    element.Color =
                                        ProizvodstvoPlugin.Instance.Options.StartedColor;



                                if (time.Completed)
                                {
                                    element.BorderColor = Color.Green;
                                    element.HatchColor = Color.Green;
                                    element.HatchStyle = null;
                                    element.Color =
                                        ProizvodstvoPlugin.Instance.Options.СompletedColor;
                                }


                                // Writes each hourly key from CreateKey(start) through
                                // CreateKey(end) plus one hour. For example, keys 10:00 and 12:00
                                // mark 10, 11, 12 and 13.
                                DateTime loopStart = ganttChartControl.CreateKey(time.TimeStart);
                                for (DateTime i = ganttChartControl.CreateKey(time.TimeEnd).AddHours(1); loopStart <= i; loopStart = loopStart.AddHours(1))
                                {
                                    ganttChartControl.Dates[loopStart] = null;
                                }
                            }

                            // If the run's first operation drew nothing, lastPOperElement is null,
                            // so the next operation in the run also goes to the series.
                            if (currentPOperElement == null)
                            {
                                currentPOperElement = lastPOperElement;
                            }

                        }
                        // Batches with no drawable time add no series.
                        if (series1.Elements.Count > 0)
                            ganttChartControl.Series.Add(series1);
                    }
                }
            }

            foreach (var v in groups)
            {
                ganttChartControl.Groups.Add(v.Value);
            }

            // Задаем минимальное и максимальное время
            ganttChartControl.Start = ganttChartControl.CreateKey(minTime);
            // Two hours of padding are left after the last end.
            ganttChartControl.End = ganttChartControl.CreateKey(maxTime).AddHours(2);
            ganttChartControl.XScale = 1.0;
            RestoreSelection();

            ganttChartControl.Refresh();
        }

        /// <summary>
        /// Reuses the table view or creates it once from the form "ShedullerTableView", setting its
        /// script names and grid events. If the form is not found, it returns without hiding
        /// anything. Otherwise it hides the schedule table and the chart.
        /// </summary>
        private void SetTableView()
        {
            if (tableView != null)
            {
                tableView.Visible = true;
                // grid is reassigned here because SetDocPlanesView may have pointed it at another
                // grid.
                grid = ((dynamic)tableView).Grid;
            }
            else
            {
                tableView = FormManager.Instance.GetFormByName("ShedullerTableView");
                if (tableView != null)
                {
                    tableView.Chapter.FormName = "ShedullerTableView";
                    tableView.Chapter.ScriptName = "ShedullerTableView";
                    tableView.Chapter.AfterCalculate = "AfterCalculate";
                    this.Controls.Add(tableView);
                    tableView.Dock = DockStyle.Fill;
                    grid = ((dynamic)tableView).Grid;

                    grid.Grid.Grid.CreateStatusColumn = false;
                    grid.Grid.Grid.CreateTypeColumn = false;

                    // Handlers are attached only in the creation branch, so repeated calls do not
                    // subscribe twice.
                    grid.Grid.Grid.GetAllRowTagEvent += Grid_GetAllRowTagEvent;
                    grid.Grid.Grid.PopupMenu = this.PopupMenu;
                    grid.Grid.GetCustomCard += Grid_GetCustomCard;
                    grid.GridMouseDoubleClick += new MouseEventHandler(grid_GridMouseDoubleClick);
                }
                else
                    return;
            }

            if (pTableView != null) pTableView.Visible = false;
            ganttChartControl.Visible = false;
        }


        /// <summary>
        /// Shows the schedule's table view only when sd.PSchedule is set, creating
        /// PSheduleTableView on first use and taking its grid. The other table view and the chart
        /// are hidden in either case.
        /// </summary>
        private void SetDocPlanesView()
        {


            if (sd.PSchedule != null)
            {
                if (pTableView != null)
                {
                    pTableView.Visible = true;
                }
                else
                {
                    pTableView = new PSheduleTableView(this);
                    this.Controls.Add(pTableView);
                    pTableView.Dock = DockStyle.Fill;
                    grid = pTableView.grid;
                }
            }
            if (tableView != null)
                tableView.Visible = false;
            ganttChartControl.Visible = false;
        }

        /// <summary>
        /// Opens the card for the selection only when at least one row is selected in whichever
        /// grid the field currently holds.
        /// </summary>
        void grid_GridMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (grid.Selected.Count > 0)
            {
                grid.Grid.Execute(new Command("OpenCard"));
            }
        }
    }
}
