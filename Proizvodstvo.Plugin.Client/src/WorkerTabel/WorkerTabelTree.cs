/*
 * Sets up a tree list that, outside the designer, adds a 250-wide caption column, uses fixed
 * 66-pixel rows, disables editing, allows multi-select and auto filtering, and hooks custom cell
 * drawing. Focusing a column whose name starts with "Day" turns that name into a date through
 * GetDate and assigns it to Date. Fields keep per-row calendars and rows looked up by row and
 * date.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Calculation.Database;
using Calculation.Database.Filters;
using System.Drawing;
using Calculation.Forms;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
	public partial class WorkerTabelTree : ObjectLinkTree
	{
		#region Свойства
        internal WorkerTabelForm form = null;
        private DateTime date;
		#endregion

		#region Построение
        public WorkerTabelTree()
            : base()
        {
            // Skips setup at design time, so the designer neither subscribes handlers nor adds
            // columns.
            if (!DesignMode)
            {
                UserProps.Add(new Prop("Caption", "Заголовок", false) { Width = 250 });
                RowHeight = 66;
                OptionsBehavior.AutoNodeHeight = false;
                EnableEditing = false;
                CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(WorkerTabelTree_CustomDrawNodeCell);
                FocusedColumnChanged += new FocusedColumnChangedEventHandler(WorkerTabelTree_FocusedColumnChanged);
                MultiSelect = true;
                AutoFilter = true;
            }
        }

        void WorkerTabelTree_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            // A null column is ignored, and so is any column not named with the "Day" prefix; Date
            // keeps its previous value.
            if (e.Column != null)
            {
                if (e.Column.Name.StartsWith("Day"))
                {
                    DateTime date = GetDate(e.Column.Name);
                    Date = date;
                }
            }
        }
		#endregion
        private Dictionary<Row, WorkCalendar> calendars = new Dictionary<Row, WorkCalendar>();
        private Task reloadTask = null;
        private Chapter tabelChapter;
        private bool showEmptyInvNomer = false;
        /// <summary>
        /// Moves each RGB channel halfway toward white and keeps alpha; R=100 gives
        /// 155*0.5+100=177.5, cast to 177.
        /// </summary>
        Color GetSelColor(Color color)
        {
            float x = 0.5f;

            float r = (255 - color.R) * x + color.R;
            float g = (255 - color.G) * x + color.G;
            float b = (255 - color.B) * x + color.B;
            return Color.FromArgb(color.A, (int)r, (int)g, (int)b);
        }
        ObjectBaseList selectedUchastoks = null;
        ObjectBaseList podrazds = new ObjectBaseList();
        ObjectBaseList uchastki = new ObjectBaseList();
        ObjectBaseList rabMesta = new ObjectBaseList();
        /// <summary>
        /// The outer key is a row and the inner key a date, giving one row per row/date pair.
        /// </summary>
        private Dictionary<Row, Dictionary<DateTime, Row>> tabelRows = new Dictionary<Row, Dictionary<DateTime, Row>>();
        ObjectBaseList rows1 = new ObjectBaseList();
    }
}
