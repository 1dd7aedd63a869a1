/*
 * Carries the data of one status query for a header: the header and time it concerns, plus the
 * status and blink flag to be filled in and read back by whoever raised it.
 */
using System;

namespace GanttChart
{
    public class GetStatusEventArgs : EventArgs
    {
        private HeaderStatus status;
        private bool blink;
        private Header header;
        private DateTime time;

        public HeaderStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }


        /// <summary>
        /// Status and Blink match the same-named properties on HeaderUI, which StatusControl reads
        /// when painting.
        /// </summary>
        public bool Blink
        {
            get { return this.blink; }
            set { this.blink = value; }
        }


        public Header Header
        {
            get { return this.header; }
            set { this.header = value; }
        }


        public DateTime Time
        {
            get { return this.time; }
            set { this.time = value; }
        }
	
    }
}
