/*
 * Lets the work calendar chapter be edited and viewed through one shared editor that opens a
 * docked form. It also paints one month of one or more work calendars onto a month calendar
 * control. UpdateWorkCalendar clears the control's dates, then merges every calendar's item for
 * each day of the selected month into one background and font color. A day where the calendars
 * disagree is shown gray instead. A date item is added only for a day that has a color or exists
 * in some calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using AlnezaMonthWorkCalendar;

namespace Calculation.Controls
{
	public class WorkCalendarEditor : Editors.EditorBase
	{
		/// <summary>
		/// Created on first access to Instance and reused afterwards.
		/// </summary>
		private static WorkCalendarEditor instance;

		public static WorkCalendarEditor Instance
		{
			get
			{
				if (instance == null) {
					instance = new WorkCalendarEditor();
                }
				return instance;
			}
		}

		public override bool CanEdit(DBObject obj)
		{
            // Editing needs both the work calendar chapter and modify rights; anything else falls
            // back to the base rules.
            if ((obj is ObjectBase) && ((obj as ObjectBase).ChapterId == global::Service.GuidHelper.WorkCalendar) && obj.CanModify())
            {
				return true;
			}
			return base.CanEdit(obj);
		}

		public override void Edit(DBObject obj)
		{
			var editor = new WorkCalendarEditorForm(ServiceManager.Instance.MainForm);
			editor.WorkCalendarRow = obj as Row;
			// The form opens as a document tab in the main form.
			ServiceManager.Instance.MainForm.AddDockControl(editor, DockState.Document);
		}

        public override bool CanView(DBObject obj)
        {
            // Unlike CanEdit, viewing checks only the chapter, not CanModify.
            if ((obj is ObjectBase) && ((obj as ObjectBase).ChapterId == global::Service.GuidHelper.WorkCalendar))
            {
                return true;
            }
            return base.CanView(obj);
        }

        public override void View(DBObject obj)
        {
            // Viewing opens the same editor form as editing.
            Edit(obj);
        }

		/// <summary>
		/// These shared static colors are read by UpdateWorkCalendar, so changing one affects every
		/// later update.
		/// </summary>
		public static System.Drawing.Color HolidayColor = System.Drawing.Color.Yellow;
		public static System.Drawing.Color ProgulColor = System.Drawing.Color.LightGreen;
		public static System.Drawing.Color CelebrationColor = System.Drawing.Color.Red;
		public static System.Drawing.Color SecondSmena = System.Drawing.Color.Gray;
		public static System.Drawing.Color NigthColor = System.Drawing.Color.Blue;

		public static void UpdateWorkCalendar(AlnezaWorkCalendar monthWorkCalendar, List<WorkCalendar> calendars)
		{
			// Clearing first keeps items from a previously shown month from staying on the
			// control.
			monthWorkCalendar.Dates.Clear();
			int year = monthWorkCalendar.SelectedDate.Year;
			int month = monthWorkCalendar.SelectedDate.Month;
			int daysInMonth = DateTime.DaysInMonth(year, month);
			for (int day = 1; day <= daysInMonth; day++)
			{
				DateTime date = new DateTime(year, month, day);
				System.Drawing.Color dayFontColor = System.Drawing.Color.Empty;
				System.Drawing.Color dayColor = System.Drawing.Color.Empty;

				bool font = false;
				bool enableFont = false;

                // The first calendar's item is the reference that every calendar is compared
                // against below.
                WorkCalendarItem firstItem = calendars.FirstOrDefault().GetItemByDate(date);
				foreach(WorkCalendar calendar in calendars)
				{
					if (calendar != null)
					{
                        WorkCalendarItem item = calendar.GetItemByDate(date);
						// Later checks overwrite earlier ones, so Progul beats Holiday; a holiday
						// item with Progul 3 ends up ProgulColor.
						if (item.Holiday)
							dayColor = HolidayColor;
                        if (item.Progul != -1)
							dayColor = ProgulColor;
                        if (item.Celebration)
							dayFontColor = CelebrationColor;
						// Bold is applied if any calendar has this date.
						if (calendar.DateExist(date))
							enableFont = true;


                        // Any non-null calendar that differs from the first sets this flag, and
                        // later passes keep it set.
                        font |= !(item.Holiday == firstItem.Holiday && item.Progul == firstItem.Progul && item.Celebration == firstItem.Celebration)
                            || (calendar.DateExist(date) != calendars.FirstOrDefault().DateExist(date));
					}
				}

				// Disagreement replaces the merged colors with a gray background and no font
				// color.
				if (font)
				{
					dayColor = System.Drawing.Color.Gray;
					dayFontColor = System.Drawing.Color.Empty;
				}


				// A day with no color that no calendar has gets no item and keeps the control's
				// default look.
				if (((dayFontColor != System.Drawing.Color.Empty) || (dayColor != System.Drawing.Color.Empty)) || enableFont)
				{
					var item = new DateItem
					{
						Date = date
					};
					if (dayColor != System.Drawing.Color.Empty)
					{
						item.Background.StartColor = dayColor;
						item.Background.EndColor = dayColor;
						item.Background.Style = EStyle.esColor;
					}
					item.DayAlign = System.Drawing.ContentAlignment.MiddleCenter;
					item.ForeColor = dayFontColor;
					if (enableFont)
					{
						// The bold font is built from the item's current font.
						item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
					}
					monthWorkCalendar.Dates.Add(item);
				}
			}
		}
	}
}
