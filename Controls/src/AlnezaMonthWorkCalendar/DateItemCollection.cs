using System;
using System.Collections.ObjectModel;

namespace AlnezaMonthWorkCalendar
{
    /// <summary>
    /// Day items of a calendar; every change repaints the calendar.
    /// </summary>
    public class DateItemCollection : Collection<DateItem>
    {
        private readonly AlnezaWorkCalendar owner;

        internal DateItemCollection(AlnezaWorkCalendar owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The last item added for the date, or null.
        /// </summary>
        internal DateItem Find(DateTime date)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].Date == date.Date)
                    return this[i];
            }
            return null;
        }

        protected override void InsertItem(int index, DateItem item)
        {
            base.InsertItem(index, item);
            owner.Invalidate();
        }

        protected override void SetItem(int index, DateItem item)
        {
            base.SetItem(index, item);
            owner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.Invalidate();
        }
    }
}
