using System;

namespace Service
{
    /// <summary>
    /// Даты программы: границы, хранимые в базе, и текущее время, которое можно зафиксировать
    /// </summary>
    public static class IxsafenDateTime
    {
        public static readonly DateTime MinValue = DateTime.MinValue;

        /// <summary>
        /// Наименьшая дата, которую хранит база
        /// </summary>
        public static readonly DateTime MinDataBaseValue = new DateTime(1900, 1, 1);

        /// <summary>
        /// Наибольшая дата, которую хранит база
        /// </summary>
        public static readonly DateTime MaxTime = new DateTime(2079, 6, 6);

        private static DateTime? currentTime;

        /// <summary>
        /// Текущее время или время, заданное SetCurrentTime
        /// </summary>
        public static DateTime CurrentTime
        {
            get { return currentTime ?? DateTime.Now; }
        }

        /// <summary>
        /// null returns CurrentTime to the clock.
        /// </summary>
        public static void SetCurrentTime(DateTime? time)
        {
            currentTime = time;
        }

        /// <summary>
        /// Date and time with the fraction of a second to the tick, for unique file names.
        /// </summary>
        public static string ToDateTimeStringWithTicks(this DateTime date)
        {
            return date.ToString("yyyy.MM.dd HH.mm.ss.fffffff");
        }

        /// <summary>
        /// Date and time as the user reads them.
        /// </summary>
        public static string ToDateTimeString(this DateTime date)
        {
            return date.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// A date is set when it lies after the smallest date the database keeps.
        /// </summary>
        public static bool IsNotNull(this DateTime date)
        {
            return date > MinDataBaseValue;
        }

        /// <summary>
        /// Дата загрузки: незаданная дата означает без ограничения
        /// </summary>
        public static DateTime GetDate(DateTime date)
        {
            if (date <= MinDataBaseValue) return MaxTime;
            return date;
        }

        /// <summary>
        /// Минуты в интервал
        /// </summary>
        public static TimeSpan GetTimeSpan(double minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        /// <summary>
        /// Интервал в минуты
        /// </summary>
        public static double GetTimeSpan(TimeSpan time)
        {
            return time.TotalMinutes;
        }

        /// <summary>
        /// День date со временем суток time
        /// </summary>
        public static DateTime CreateDateTime(DateTime date, DateTime time)
        {
            return date.Date + time.TimeOfDay;
        }
    }
}
