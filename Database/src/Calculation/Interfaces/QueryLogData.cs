/*
 * Timing record for one database query: its text, user, start and end times and row count. It
 * writes itself to LogManager the first time it sees more than 100000 rows, or a duration above
 * 120 seconds when End is set. The shared addToLog flag allows only one such entry per record,
 * whichever limit is crossed first.
 */
using System;
using Service;

namespace Calculation.Interfaces
{
    [Serializable]
    public class QueryLogData
    {
        private string query;

        public string Query
        {
            get { return query; }
            set { query = value; }
        }
        private int userId;

        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        private TimeSpan duration;
        private int rowsCount;
        private DateTime start;
        private Guid guid = Guid.NewGuid();

        public QueryLogData()
        {
            guid = Guid.NewGuid();
        }

        /// <summary>
        /// MinValue here means the query has not finished, so Duration keeps growing with the
        /// current time until End is set.
        /// </summary>
        private DateTime end = IxsafenDateTime.MinValue;
        private bool addToLog = true;

        /// <summary>
        /// Fixed one-second value, built anew on each read.
        /// </summary>
        public static TimeSpan MinDuration
        {
            get { return new TimeSpan(0,0,1); }
        }

        public TimeSpan Duration
        {
            get
            {
                if(end != IxsafenDateTime.MinValue) return end - start;
                return IxsafenDateTime.CurrentTime - start;
            }
        }

        public int RowsCount
        {
            get { return rowsCount; }
            set {
                rowsCount = value;
                if (rowsCount > 100000 && addToLog)
                {
                    addToLog = false;
                    Calculation.Service.LogManager.Add("QUERY " + ToString());
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Q = {0} UserId = {1} Start = {2} End = {3} Duration = {4} RowsCount = {5}", query, userId, start, end, Duration, rowsCount);
        }

        public DateTime Start
        {
            get { return start; }
            set { start = value; }
        }

        public DateTime End
        {
            get
            {

                return end;
            }

            set
            {
                end = value;
                // Compares the new end with the Start already set: start 10:00:00 and end 10:02:30
                // give 150 seconds, which is logged.
                if (Duration.TotalSeconds > 120 && addToLog)
                {
                    addToLog = false;
                    Calculation.Service.LogManager.Add("QUERY " + ToString());


                }
            }
        }
    }
}
