using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Work calendars of rows: the calendar object a row links to ("Calendar"), made and linked
    /// when the row has none, and opened in its editor.
    /// </summary>
    public class CalendarHelper
    {
        private static CalendarHelper instance;

        public static CalendarHelper Instance
        {
            get
            {
                if (instance == null) instance = new CalendarHelper();
                return instance;
            }
        }

        // The calendar row of the row.
        public object CreateRowCalendar(Row row)
        {
            return WorkCalendar.LoadObjectWorkCalendar(row).ParentRow;
        }

        // Opens the calendar of every row.
        public void EditRowsCalendar(ObjectBaseList rows)
        {
            foreach (DBObject row in rows)
                if (row is Row)
                    API.Open(CreateRowCalendar((Row)row) as Row);
        }
    }
}
