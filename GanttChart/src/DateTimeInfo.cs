/*
 * Pairs a DateTime with an integer index in a mutable holder whose setters store values without
 * any checks.
 */
using System;

namespace GanttChart {
    public class DateTimeInfo {
        /// <summary>
        /// Until they are set, time is DateTime.MinValue and index is zero.
        /// </summary>
        DateTime time;
        int index;

        public DateTime Time {
            get {
                return time;
            }
            set {
                time = value;
            }
        }
        public int Index {
            get {
                return index;
            }
            set {
                index = value;
            }
        }
    }
}
