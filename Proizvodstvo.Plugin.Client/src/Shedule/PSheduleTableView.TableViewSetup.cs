/*
 * Sets up the schedule table that this control shows and supplies the grid's row filters, sorting
 * rules, column setup and row hiding. SetTableView loads the table form once, docks it into
 * panel1, takes its grid and subscribes the handlers below to it. Until that has run, grid is not
 * assigned, so no handler can fire before then. When Form.DefaultSort is on, rows are grouped by
 * the workplace fields and ordered by SortIndex through CompareDocDayPlaneRows. GetDocuments and
 * GetReports each return one entry, and each entry's delegate points back to a method here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using Calculation.Database;
using Calculation.Controls;
using Calculation.Controls.Filters;
using Calculation.Controls.FormsDesigner.Controls;
using Proizvodstvo;
using Service;
using Proizvodstvo.ObjectTypes;
using Calculation.Database.Filters;
using Calculation.Controls.Interfaces;
using DevExpress.Utils;
using System.Windows.Forms.Design;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    /**
     * КЛАСС ЛОГИКИ ФОРМЫ ТАБЛИЦЫ УЧАСТКОВ
     *
     */ 
    public partial class PSheduleTableView : IxsafenUserControl
    {
        /// <summary>
        /// Keeps rows whose TimeEnd falls inside the current calendar day from
        /// IxsafenDateTime.CurrentTime. TimeEnd is read through dynamic at runtime. Both bounds are
        /// strict, so a TimeEnd of exactly today 00:00 fails, while 09:15 today passes.
        /// </summary>
        bool FilterCreatedToday(ObjectBase obj)
        {
            dynamic item = obj;
            DateTime today = Service.IxsafenDateTime.CurrentTime.Date;
            DateTime tomorrow = today.AddDays(1);
            return (item.TimeEnd > today) && (item.TimeEnd < tomorrow);
        }

        /// <summary>
        /// Passes only objects that have a nonzero ParentObjId and whose dynamically read Completed
        /// is false.
        /// </summary>
        bool FilterNotFinished(ObjectBase obj)
        {
            return obj.ParentObjId != 0 && ((dynamic)obj).Completed == false;
        }

        /**
         * Получить создаваемые документы с данной формы
         */
        public List<ICustomCreateDocument> GetDocuments()
        {
            List<ICustomCreateDocument> list = new List<ICustomCreateDocument>();
            // The chapter found by this name supplies the entry's type and caption. Its delegate
            // runs CreateDocument_ReportUchastokDocDayPlane, which just forwards to
            // CreateUchastokReport.
            BaseChapter chapter = Calculation.Database.Part.GetChapter("ReportUchastokDocDayPlane");
            list.Add(new CustomCreateDocument(
                chapter.Type,
                chapter.Caption,
                new CustomCreateDocument.CustomCreateDocumentExecute(CreateDocument_ReportUchastokDocDayPlane),
                null
            ));
            return list;
        }

        private void CreateDocument_ReportUchastokDocDayPlane()
        {
            CreateUchastokReport();
        }

        /**
         * Получить создаваемые отчеты с данной формы
         */
        public List<Calculation.Database.Interfaces.ICustomCreateReport> GetReports()
        {
            List<Calculation.Database.Interfaces.ICustomCreateReport> list = new List<Calculation.Database.Interfaces.ICustomCreateReport>();
            // The key "MaterialsReport" is the same name that CreateReport_MaterialsReport passes
            // to API.CreateReport.
            list.Add(new Calculation.Controls.Interfaces.CustomCreateReport(
                "MaterialsReport",
                "Отчет по материалам",
                new Calculation.Controls.Interfaces.CustomCreateReport.CustomCreateReportExecute(CreateReport_MaterialsReport),
                null
            ));
            return list;
        }

        private void CreateReport_DocPlane()
        {

        }

        private void CreateReport_MaterialsReport()
        {
            //////////////////////////// если выбран документ, то создаем отчет по выделенным документам
            Calculation.Database.ObjectBaseList ol = new ObjectBaseList(grid.SelectedChecked);
            // Checked rows take priority. When nothing is checked, every object visible in the
            // tree is used instead, so the list is empty only if the tree shows nothing.
            if (ol.Count == 0) ol = new ObjectBaseList(grid.Tree.VisibleObjects);

            // The object list goes in as the only element of the parameter array.
            Calculation.Database.Document doc = Calculation.Database.API.CreateReport("MaterialsReport", null, null, new object[] { ol });
        }

        /**
         * Установить форму таблицы на форму
         */
        private void SetTableView()
        {
            // Every later call only shows the existing form again. The form is built and the
            // handlers are subscribed on the first call only, so events are never attached twice.
            if (tableView != null)
            {
                tableView.Visible = true;
                return;
            }
            tableView = FormManager.Instance.GetFormByName("P.TableShedulleView");
            // If the form manager returns no form with this name, nothing is wired and grid keeps
            // whatever value it already had.
            if (tableView != null)
            {
                ((dynamic)tableView).View = this;
                panel1.Controls.Add(tableView);
                tableView.Dock = DockStyle.Fill;
                // grid must be taken from the table form here, because every following line uses
                // it.
                this.grid = ((dynamic)tableView).Grid;
                ((dynamic)tableView).SD = sd;///////////////////////////////////////////////// важно присваивать графику
                ((dynamic)this.tableView.Row).Uchastok = sd.PSchedule.Podrazd;/////////////////////// важно присваивать графику


                grid.Grid.Grid.CreateStatusColumn = false;
                grid.Grid.Grid.CreateTypeColumn = false;
                // The checkboxes fill SelectedChecked, which the materials report reads. AllowDrop
                // lets the DragOver and DragDrop handlers below receive drops.
                this.grid.ShowCheckBoxes = true;
                this.grid.Tree.AllowDrop = true;
                grid.Tree.SelectionInOrder = true;

                ////////////////////////////////////// отборы

                grid.Grid.GridFilters.Add(new FuncGridFilter("", "FilterSelectedDates", "Выбранные даты", new Predicate<ObjectBase>(FilterSelectedDates)));
                // Each filter is registered under a key and a caption, and its predicate is called
                // per object to decide whether that object passes.
                grid.Grid.GridFilters.Add(new FuncGridFilter("", "FilterKolvoLessPartia", "Количество меньше партии", new Predicate<ObjectBase>(FilterKolvoLessPartia)));
                grid.Grid.GridFilters.Add(new FuncGridFilter("", "FilterCanCreateToday", "Можно сделать сегодня", new Predicate<ObjectBase>(FilterCanCreateToday)));
                grid.Grid.GridFilters.Add(new FuncGridFilter("", "FilterCreatedToday", "Сделанные сегодня", new Predicate<ObjectBase>(FilterCreatedToday)));
                grid.Grid.GridFilters.Add(new FuncGridFilter("", "FilterNotFinished", "Не выполненные в составе планов", new Predicate<ObjectBase>(FilterNotFinished)));

                //////////////////////////////////////////////////////////////////////////
                grid.Grid.Grid.GetAllRowTagEvent += new CellTagEventHandler(Grid_GetAllRowTagEvent);///////////////////////// Тэг у строки

                this.grid.GetCellTagEvent += new CellTagEventHandler(grid_GetCellTagEvent);
                grid.Grid.Grid.PopupMenu = Form.PopupMenu;
                //////////////////////////////////////

                grid.Grid.GetCustomCard += new DBObjectEventHandler(Grid_GetCustomCard);
                grid.GridMouseDoubleClick += new MouseEventHandler(grid_GridMouseDoubleClick);
                grid.ValueChanged += new ValueChangedEventHandler(grid_ValueChanged);
                grid.Tree.MouseMove += new MouseEventHandler(Tree_MouseMove);
                grid.Tree.MouseDown += new MouseEventHandler(Tree_MouseDown);
                grid.Tree.DragOver += new DragEventHandler(Tree_DragOver);
                grid.Tree.DragDrop += new DragEventHandler(Tree_DragDrop);

                // BeforeCreateColumns adds SortIndex and sets the group levels, and
                // AfterCreateColumns then restricts sorting and grouping per column.
                grid.Tree.CustomObjectFilter += new DBObjectEventHandler(Tree_CustomObjectFilter);
                grid.Tree.BeforeCreateColumns += new EventHandler(Tree_BeforeCreateColumns);
                grid.Tree.AfterCreateColumns += new EventHandler(Tree_AfterCreateColumns); ;
                grid.CustomColumnSort += new SortObjectEventHandler(grid_CustomColumnSort);
                tableView.Chapter.FormName = "ShedullerTableView";
                tableView.Chapter.AfterCalculate = "AfterCalculate";
            }
        }

        void grid_CustomColumnSort(object sender, SortObjectsEventArgs e)
        {
            // The custom comparison runs only in default-sort mode and only for the SortIndex
            // column. In every other case Handled stays false and the grid sorts as usual.
            if (Form.DefaultSort)
            {
                if (e.ColumnName == "SortIndex")
                {
                    e.Handled = true;
                    e.Result = CompareDocDayPlaneRows(e.Object1, e.Object2);
                }
            }
        }

        void Tree_AfterCreateColumns(object sender, EventArgs e)
        {
            if (Form.DefaultSort)
            {
                // In default-sort mode only SortIndex.O stays sortable and only RabMesto.O stays
                // groupable. The else branch turns sorting back on for RabMesto.O after the first
                // check disabled it, so that column ends up both sortable and groupable.
                foreach (GridColumn col in grid.Tree.ColumnView.Columns)
                {
                    if (col.FieldName != "SortIndex.O")
                    {
                        col.OptionsColumn.AllowSort = DefaultBoolean.False;
                    }
                    if (col.FieldName != "RabMesto.O")
                    {
                        col.OptionsColumn.AllowGroup = DefaultBoolean.False;
                    }
                    else
                    {
                        col.OptionsColumn.AllowGroup = DefaultBoolean.True;
                        col.OptionsColumn.AllowSort = DefaultBoolean.True;
                    }
                }
            }
            // This minimum width is set in both modes, but only when the TimeStart.O column
            // exists.
            if (grid.Grid.Grid.ColumnView.Columns["TimeStart.O"] != null)
                grid.Grid.Grid.ColumnView.Columns["TimeStart.O"].MinWidth = 50;
        }

        void Tree_BeforeCreateColumns(object sender, EventArgs e)
        {
            // The Find check stops SortIndex from being added twice when the columns are rebuilt.
            // Its width is stored under the SortIndex.O key, the field name that
            // AfterCreateColumns looks for.
            if (grid.Tree.Filter.VisibleFields.Find(x => x.Name == "SortIndex") == null)
            {
                Prop p = new Prop("SortIndex", false);
                grid.Tree.Filter.VisibleFields.Add(p);
                grid.Tree.Filter.ColumnsWidths["SortIndex.O"] = 10;
            }

            if (Form.DefaultSort)
            {
                Prop rabMestoGroupCode = grid.Tree.Filter.VisibleFields.Find(x => x.Name == "RabMestoGroupCode");
                Prop rabMestoGroup = grid.Tree.Filter.VisibleFields.Find(x => x.Name == "RabMestoGroup");
                Prop rabMesto = grid.Tree.Filter.VisibleFields.Find(x => x.Name == "RabMesto");
                int start = 0;
                // All existing grouping is cleared first. Then group levels are numbered in the
                // fixed order RabMestoGroup, RabMestoGroupCode, RabMesto, counting only the fields
                // present. For example, if RabMestoGroupCode is absent, RabMestoGroup gets 0 and
                // RabMesto gets 1.
                foreach (Prop p in grid.Tree.Filter.VisibleFields)
                {
                    p.GroupIndex = -1;
                }
                if (rabMestoGroup != null)
                {
                    rabMestoGroup.GroupIndex = start;
                    start++;
                }
                if (rabMestoGroupCode != null)
                {
                    rabMestoGroupCode.GroupIndex = start;
                    start++;
                }
                if (rabMesto != null)
                {
                    rabMesto.GroupIndex = start;
                    start++;
                }
                // This sort name matches the SortIndex column that grid_CustomColumnSort handles.
                grid.SortName = "SortIndex";
            }
        }

        void Tree_CustomObjectFilter(object sender, DBObjectEventArgs e)
        {
            // With no PSchedule loaded, no row is hidden.
            if (sd.PSchedule != null)
            {
                 // Unless ShowCompleted is on, rows that are already applied or completed are
                 // dropped by setting Handled and Cancel together.
                 if (form.ShowCompleted == false && ((e.Object as DocDayPlane_Row).ItemApplied || (e.Object as DocDayPlane_Row).Completed))
                {
                    e.Handled = true;
                    e.Cancel = true;
                }
            }
        }
    }
}
