/*
 * Models the working schedule of one object as a default day pattern, per-day items, weekend days
 * and a working-time coefficient, and answers working-time questions over it. Day items come from
 * an in-memory cache filled month by month from the CalendarItems table under ParentRow; days with
 * no stored row get a temporary item copied from the parent pattern. Every calendar except the
 * common one falls back to the shared common calendar, which loads lazily once. Settings are
 * serialized into a binary property of the owning row, and calendars are cached per object id in a
 * locked static dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Service;

namespace Calculation.Database
{
    /// <summary>
    /// »нформаци€ о рабочем режиме объекто
    /// </summary>
    public class WorkCalendar : IRemotable
    {

        #region Обработка событий

        /// <summary>
        /// Name of the binary property on the owning row that holds the serialized settings written
        /// by SaveWorkCalendar and read by LoadWorkCalendar.
        /// </summary>
        public const string WorkCalendarProperty = "CalendarProperty";

        public event EventHandler Changed;

        /// <summary>
        /// Raised by the WorkKoef and DefaultWeekend setters; during Read there are no subscribers
        /// yet, so the calls there reach nobody.
        /// </summary>
        internal virtual void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        #endregion

        #region ѕол€

        /// <summary>
        /// Items removed by DeleteItem; SaveItems deletes their stored rows and then empties the
        /// list.
        /// </summary>
        private List<WorkCalendarItem> deletedItems = new List<WorkCalendarItem>();
        /// <summary>
        /// Day items keyed by the working day's date; holds rows read by LoadItems, items set by
        /// SetDate, and temporary generated items.
        /// </summary>
        private Dictionary<DateTime, WorkCalendarItem> items = new Dictionary<DateTime, WorkCalendarItem>();
        /// <summary>
        /// Keys are the first day of each month already queried by LoadItems, so GetItemByDate does
        /// not query that month again.
        /// </summary>
        Dictionary<DateTime, bool> months = new Dictionary<DateTime, bool>();
        /// <summary>
        /// Cleared before the first attempt to load the common calendar, so a failed load is not
        /// retried and the nested call from LoadWorkCalendar does not recurse.
        /// </summary>
        private static bool commonWorkCalendarNeeded = true;
        /// <summary>
        /// Process-wide cache keyed by the row's ObjectId, guarded by locking the dictionary itself
        /// in LoadWorkCalendar.
        /// </summary>
        private static Dictionary<Guid, WorkCalendar> calendars = new Dictionary<Guid, WorkCalendar>();
        bool editMode = false;
        static WorkCalendar commonWorkCalendar;
        TimeSpan workDayStart = TimeSpan.Zero;
        double workKoef = 1;
        /// <summary>
        /// Only the keys matter: serialization writes the day numbers and Read stores null values.
        /// </summary>
        Dictionary<DayOfWeek, object> defaultWeekend = new Dictionary<DayOfWeek, object>();
        bool isCommonWorkCalendar = false;
        WorkCalendarItem defaultItem;
        IDatabaseConnector connector;
        Row parentRow;
        byte readVersion = 0;

        #endregion
        #region —войства

        
        #region DeletedItems

        private List<WorkCalendarItem> DeletedItems
        {
            get { return deletedItems; }
            set { deletedItems = value; }
        }

        #endregion

        #region Items

        private Dictionary<DateTime, WorkCalendarItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        #endregion

        /// <summary>
        /// Items owned by another calendar are ignored; an item is queued for deletion once, even
        /// when it is no longer in Items.
        /// </summary>
        public void DeleteItem(WorkCalendarItem item)
        {
            if (item.Owner != this) return;
            if (Items.ContainsKey(item.Date))
            {
                items.Remove(item.Date);
            }
            if (!DeletedItems.Contains(item))
            {
                DeletedItems.Add(item);
            }
        }

        public bool DateExist(DateTime date)
        {
            return Items.ContainsKey(date);
        }

        /// <summary>
        /// ¬ычисл€ет рабочее врем€
        /// </summary>
        /// <param name="start">¬рем€ начала</param>
        /// <param name="length">ƒлительность</param>
        /// <returns></returns>
        public DateTime GetWorkingTime(DateTime start,TimeSpan length)
        {
            
            // The length is divided by WorkKoef before counting, so with a coefficient of 2 a
            // request for 8 hours advances through 4 hours of working periods.
            length=new TimeSpan((long)(length.Ticks/WorkKoef));
            bool down=(length.Ticks<0);
            if(down) {
                return GetWorkingTimeDown(start,length);
            }

            DateTime result=start;

            TimeSpan size=TimeSpan.Zero;
            TimeSpan subSize=TimeSpan.Zero;
            DateTime day=start.Date;
            // A time before the working-day start belongs to the previous day: with a start of
            // 08:00, 03:00 on the 5th is counted in the 5th's preceding day.
            if (start.TimeOfDay < WorkDayStart) day = day.AddDays(-1);
            // Walks day by day, consuming the part of each sub-period that lies after start until
            // the length is used up. Example: start 10:00, periods 09-13 and 14-18, length 5h: the
            // first gives 3h (result 13:00), the second would give 4h but only 2h remain, so the
            // result is 16:00. A zero length skips the loop and returns start.
            for(DateTime date=day;size<length&&date<DateTime.MaxValue;date=date.AddDays(1)) {
                WorkCalendarItem item=GetItemByDate(date);
                List<WorkSubPeriod> spl=item.GetSubPeriods();
                foreach(WorkSubPeriod sp in spl) {
                    // Periods ending at or before start are skipped; on later days every period
                    // ends after start and is taken whole.
                    if(sp.End>start) {
                        subSize=TimeSpan.Zero;
                        DateTime subStart=sp.Start;
                        if(sp.Start > start)
                        {
                            subSize=sp.End - sp.Start;
                        }
                        else
                        {
                            subStart=start;
                            subSize=sp.End - start;
                        }
                        if(size + subSize >= length) {
                            subSize=length - size;
                            result=subStart + subSize;
                            size+=subSize;
                            // Leaves only the inner loop; the outer loop then stops because size
                            // equals length.
                            break;
                        }
                        result=sp.End;
                        size+=subSize;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of the forward walk for negative lengths: the length is made positive and days
        /// are walked backwards, consuming each period from its end. The loop has no lower date
        /// bound and ends only when enough working time is found.
        /// </summary>
        private DateTime GetWorkingTimeDown(DateTime start,TimeSpan length) {
            length=length.Duration();
            DateTime result=start;

            TimeSpan size=TimeSpan.Zero;
            TimeSpan subSize=TimeSpan.Zero;
            DateTime day=start.Date;
            if(start.TimeOfDay < WorkDayStart) day=day.AddDays(-1);
            DateTime date=day;
            while(size < length) {
                WorkCalendarItem item=GetItemByDate(date);
                List<WorkSubPeriod> spl=item.GetSubPeriods();
                // Periods are visited last to first so the walk moves back in time.
                for(int i=spl.Count - 1;i >= 0;i--) {
                    WorkSubPeriod sp=spl[i];
                    if(sp.Start < start)
                    {
                        subSize = TimeSpan.Zero;
                        DateTime subStart=sp.End;
                        if(sp.End < start) {
                            subSize=sp.End - sp.Start;
                        }
                        else
                        {
                            subStart=start;
                            subSize=start - sp.Start;
                        }
                        if(size + subSize >= length)
                        {
                            subSize=length - size;
                            result=subStart - subSize;
                            size+=subSize;
                            break;
                        }
                        result=sp.Start;
                        size+=subSize;
                    }
                }
                date=date.AddDays(-1);
            }
            return result;
        }

        /// <summary>
        /// ѕолучает ближайшую максимальную или минимальную дату
        /// </summary>
        /// <param name="time">»сходное врем€</param>
        /// <param name="up">направление поиска</param>
        /// <returns></returns>
        public DateTime GetNearTime(DateTime time,bool up) {
            DateTime result=DateTime.MinValue;
            DateTime date=time.Date;
            // The day is chosen with the same working-day start shift as GetItem.
            if(time.TimeOfDay < WorkDayStart) date=date.AddDays(-1);
            WorkCalendarItem item=GetItemByDate(date);
            result=item.GetNearTime(time,up);
            if(result!=DateTime.MinValue) return result;

            //ѕоиск в прошлых номер€ дней
            DateTime currentDate=date;
            // Example with up: end is the day 1000 days ahead and scanning begins the day after,
            // so days 1 to 999 are tried; each day is asked from its own start. If none yields a
            // time, DateTime.MinValue is returned.
            int start=up ? 1000 : -1000;
            int increment=up ? 1 : -1;
            DateTime end=currentDate.AddDays(start);
            currentDate=currentDate.AddDays(increment);
            while(currentDate!=end) {
                item=GetItemByDate(currentDate);
                result=item.GetNearTime(item.Start,up);
                if(result!=DateTime.MinValue) return result;
                currentDate=currentDate.AddDays(increment);
            }
            return result;
        }

        /// <summary>
        /// ¬ычисл€ет длительно часление в рабочее врем€
        /// </summary>
        /// <param name="start">¬рем€ начала.</param>
        /// <param name="end">¬рем€ окончани€.</param>
        /// <returns></returns>
        public TimeSpan GetWorkingTime(DateTime start,DateTime end)
        {
            // Arguments are swapped so the result is never negative; unlike the length-based
            // overload, this one does not apply WorkKoef.
            if(end<start)
            {
                DateTime temp=start;
                start=end;
                end=temp;
            }
            TimeSpan result=TimeSpan.Zero;
            DateTime day1 = start.Date;
            if (start.TimeOfDay < WorkDayStart) day1=day1.AddDays(-1);
            DateTime day2 = end.Date;
            if (end.TimeOfDay < WorkDayStart) day2 = day2.AddDays(-1);
            WorkCalendarItem item1=GetItemByDate(day1);
            WorkCalendarItem item2=GetItemByDate(day2);
            
            //ѕо до начала последнего дн€
            DateTime date=day1;
            // When the two times fall in different working days, the sum is the tail of the first
            // day after start, every full day between, and the head of the last day before end;
            // otherwise the single item measures the interval itself.
            if(item1.Date!=item2.Date) {
                result+=item1.GetWorkingTimeAfter(start);
                date=date.AddDays(1);
                // The loop stops before day2, the last working day, whose head is counted below.
                for(; date<day2; date=date.AddDays(1)) {
                    WorkCalendarItem item=GetItemByDate(date);
                    result+=item.GetWorkingTime();
                }
                result+=item2.GetWorkingTimeBefore(end);
            } else {
                result=item1.GetWorkingTime(start,end);
            }
            return result;
        }

        /// <summary>
        /// Maps a moment to its working day, so times before the working-day start land in the
        /// previous day's item.
        /// </summary>
        public WorkCalendarItem GetItem(DateTime time)
        {
            DateTime date = time.Date;
            if (time.TimeOfDay < WorkDayStart) date = date.AddDays(-1);
            return GetItemByDate(date);
        }

        public WorkCalendarItem GetItemByDate(DateTime date)
        {
            return GetItemByDate(date, true);
        }

        #region EditMode

        /// <summary>
        /// –ежим редактировани€. ¬ режиме редактировани€ извлечение данных идет из базы данных в конечном пункте
        /// в не из базы.
        /// </summary>
        public bool EditMode
        {
            // Turning edit mode on drops the temporary items, and while it is on generated items
            // are returned but not cached, so each call builds a fresh one.
            get { return editMode; }
            set
            {
                editMode = value;
                if (value) ClearTemp();
            }
        }

        #endregion


        public void ClearTemp()
        {
            // Items are collected first because removing entries while enumerating the dictionary
            // would throw.
            List<WorkCalendarItem> removeItems=new List<WorkCalendarItem>();
            foreach(KeyValuePair<DateTime,WorkCalendarItem> kp in Items) {
                if(kp.Value.Temp) {
                    removeItems.Add(kp.Value);
                }
            }
            foreach(WorkCalendarItem item in removeItems) {
                Items.Remove(item.Date);
            }
        }
        /// <summary>
        /// Returns the cached item; otherwise loads the month once and retries with autoload off,
        /// which stops the recursion. Once the month is known, or autoload is off, a day without a
        /// stored row gets a new item copied from the parent pattern, marked Temp and cached
        /// outside edit mode.
        /// </summary>
        private WorkCalendarItem GetItemByDate(DateTime date,bool autoload)
        {
            if (Items.ContainsKey(date)) return Items[date];
            // Dates past IxsafenDateTime.MaxTime are never loaded. They always get a generated item.
            if(!autoload||months.ContainsKey(new DateTime(date.Year,date.Month,1))||date>IxsafenDateTime.MaxTime) {

                WorkCalendarItem item=new WorkCalendarItem();
                item.Date = date.Date;
                item.Owner = this;
                if(!EditMode) {
                    item.CopyFromParent();
                    item.Temp=true;
                    Items[date]=item;
                }
                return item;

            }
            LoadItems(date,date);
            return GetItemByDate(date,false);
        }
        
        /// <summary>
        /// ”станавливает нового предка дл€ этой даты
        /// Ёто необходимо если мы отредактировали значимые пол€ календар€.
        /// </summary>
        /// <param name="date">ƒата</param>
        /// <param name="item">»нформаци€ о дате</param>
        public void SetDate(DateTime date,WorkCalendarItem item)
        {
            // Replaces any cached or loaded item for that date and makes this calendar its owner.
            Items[date] = item;
            item.Owner = this;
        }

        public WorkCalendarItem DefaultItem
        {
            // Created on first use and marked as the default pattern owned by this calendar.
            get
            {
                if (defaultItem == null)
                {
                    defaultItem = new WorkCalendarItem();
                    defaultItem.IsDefaultItem = true;
                    defaultItem.Owner = this;
                }
                return defaultItem;
            }
            // The value must not be null, since the setter sets its owner and flag.
            set
            {
                defaultItem = value;
                defaultItem.Owner = this;
                defaultItem.IsDefaultItem = true;
            }
        }

        public TimeSpan WorkDayStart
        {
            get
            {
                // Derived from the default item's first-shift period start, so it follows edits to
                // the default pattern.
                return DefaultItem.GetPeriod(WorkPeriodType.Smena1, true).Start;
            }
            set
            {
                workDayStart = value;
            }
        }
        
        
        
        public double WorkKoef
        {
            get { return workKoef; }
            set
            {
                workKoef = value;
                OnChanged();
            }
        }
        
        /// <summary>
        /// True for any nonzero coefficient, including the default 1.
        /// </summary>
        public bool WorkKoefOwn
        {
            get
            {
                return workKoef != 0;
            }
        }

        public Dictionary<DayOfWeek, object> DefaultWeekend
        {
            get
            {
                // An empty own set falls back to the parent's set; the common calendar has no
                // parent and returns its own, possibly empty, set.
                if (defaultWeekend.Count == 0 && ParentWorkCalendar!=null)
                {
                    return ParentWorkCalendar.DefaultWeekend;
                }

                return defaultWeekend;
            }
            set
            {
                defaultWeekend = value;
                OnChanged();
            }
        }

        
        
        
        #region Database

        public static IDatabaseConnector Connector
        {
            get
            {
                // The helper's connector wins when set; otherwise the schema's connector is used.
                if (DatabaseHelper.Connector != null) return DatabaseHelper.Connector;
                return DataSchema.Instance.Connector;
            }
        }


        public static WorkCalendar CommonWorkCalendar
        {
            get
            {
                // Loads at most one time per process unless the setter or LoadWorkCalendar assigns
                // it; a missing common object leaves it null from then on.
                if (commonWorkCalendar == null && commonWorkCalendarNeeded)
                {
                    commonWorkCalendarNeeded = false;
                    ObjectBase common = Connector.LoadObject(GuidHelper.CommonWorkCalendar,typeof(ObjectBase),true,Part.FindPart(2).FindChapter(GuidHelper.WorkCalendar)) as ObjectBase;
                    if (common != null)
                    {
                        // LoadWorkCalendar reads CommonWorkCalendar again; the cleared flag makes
                        // that nested read return null instead of loading again.
                        commonWorkCalendar = LoadWorkCalendar(common as Row);
                        commonWorkCalendar.IsCommonWorkCalendar = true;
                    }
                }
                return commonWorkCalendar;
            }
            set
            {
                commonWorkCalendar = value;
            }
        }

        public Row ParentRow
        {
            get { return parentRow; }
            set { parentRow = value; }
        }


        public WorkCalendar ParentWorkCalendar
        {
            get
            {
                // Every calendar except the common one takes the common calendar as parent.
                if (IsCommonWorkCalendar) return null;
                return CommonWorkCalendar;
            }
        }

        /// <summary>
        /// «агружает кэшированные элементы календар€ из базы данных
        /// </summary>
        /// <param name="start">ƒата, з ак которую требуетс€ загрузить.</param>
        /// <param name="end">ƒата до которой требуетс€ загрузить.</param>
        public void LoadItems(DateTime start, DateTime end)
        {
            // Widens the range to whole months. Example: from the 17th of one month to the 5th of
            // the month two later becomes the 1st of the first through the last day of the third,
            // clamped first to IxsafenDateTime.MaxTime.
            start = new DateTime(start.Year, start.Month, 1);
            if (end > IxsafenDateTime.MaxTime) end = IxsafenDateTime.MaxTime;
            end = new DateTime(end.Year,end.Month, DateTime.DaysInMonth(end.Year, end.Month));
            Dictionary<DateTime, WorkCalendarItem> temp=new Dictionary<DateTime, WorkCalendarItem>();
        
            // The table is read in the part of ParentRow and filtered by its Id, so ParentRow must
            // be set before loading.
            Query query =
                Query.Create(string.Format("SELECT * FROM ({0}).CalendarItems WHERE ParentObjId = ? AND CalendarDate >= ? AND CalendarDate <= ?",ParentRow.PartId)
                    , ObjectType.Normal, ParentRow.Id, start, end);

            ObjectBaseList items = Connector.LoadRows(query);

            foreach (Row row in items)
            {
                WorkCalendarItem item = new WorkCalendarItem(row,this);
                item.Owner = this;
                temp[item.Date] = item;
                // Stored rows overwrite any cached item for the same date, including temporary
                // ones.
                Items[item.Date]=item;
            }
            // Each month in the range is marked as loaded, including months with no rows, whose
            // days then get generated items.
            for (; start <= end; start = start.AddMonths(1))
            {
                months[start] = true;
            }
        }

        /// <summary>
        /// «агружает календарь
        /// </summary>
        /// <param name="row">–ассчиываемый объект или операци€</param>
        /// <returns></returns>
        public static WorkCalendar LoadWorkCalendar(Row row,bool cached)
        {
            // Reading the common calendar here makes it load before this calendar is built and
            // before the lock is taken.
            WorkCalendar common = CommonWorkCalendar;

            lock (calendars)
            {
                if (cached)
                {
                    if (DataSchema.Instance.Server)
                    {
                        // On a server the whole cache is dropped once it holds more than 20
                        // calendars.
                        if (calendars.Count > 20) ClearCache();
                    }
                    // A calendar cached for another row of the object (the stored one, read before the user took
                    // it for change) is read again for the row given, so its days are saved under that row; so is one
                    // cached for a copy taken for change, as every check-out gets the same Id but copies of its own.
                    if (calendars.ContainsKey(row.ObjectId) && calendars[row.ObjectId].ParentRow.Id == row.Id && row.Id > 0)
                    {
                        // A cached calendar is reused only for a positive row Id matching its
                        // ParentRow; reuse turns edit mode off but keeps its cached items.
                        calendars[row.ObjectId].EditMode = false;
                        return calendars[row.ObjectId];
                    }
                }
                WorkCalendar result = new WorkCalendar();
                BinaryProperty bp = row.Connector.LoadProperty(row, WorkCalendarProperty, row.ObjectType) as BinaryProperty;
                // Without the property the calendar keeps its defaults: an empty default item, no
                // own weekend days and a coefficient of 1.
                if (bp != null)
                {
                    byte[] data = bp.DataValue;
                    SerializationReader reader = SerializationReader.GetReader(data);
                    ((IRemotable)result).Read(reader);
                }
                // Set after Read, so deserialization runs without a parent row.
                result.ParentRow = row;
                // Loading the common calendar's own object makes the result the shared common
                // calendar.
                if(row.ProductId == GuidHelper.CommonWorkCalendar) {
                    CommonWorkCalendar=result;
                }
                // Replaces any earlier cached calendar for this object id.
                calendars[row.ObjectId] = result;
                return result;
            }
        }



        public static WorkCalendar LoadObjectWorkCalendar(Row row,bool cached=true,IDatabaseConnector connector=null)
        {
            if(connector == null) connector = Connector;
            // The calendar is found through the row's link property named Calendar; an empty link
            // skips the lookup.
            Guid id = ((IElementWithProperties)row).GetLinkValue("Calendar");
            ObjectBase objectBase = null;
            if (id != Guid.Empty) objectBase=connector.LoadObject(id, typeof(ObjectBase),true, row.Part.FindChapter(GuidHelper.WorkCalendar)) as ObjectBase;
            // When the row has no calendar and can be edited, a new calendar object is created,
            // linked to the row, and saved with the row (during a check-out and check-in where its chapter is edited so).
            if (objectBase == null && row.CanEdit())
            {
                bool checkOut = row.EditMode == Calculation.Database.EditMode.CheckOut;
                if (checkOut) row.CheckOut();
                objectBase = row.Part.FindChapter(GuidHelper.WorkCalendar).CreateObject();
                objectBase = connector.CreateRow(objectBase, false);
                (objectBase as Row)["Name"] = "Календарь для " + row.Caption;
                connector.SaveRow(objectBase);
                // The row is linked to the new calendar and saved, so later calls find it through
                // the link.
                row["Calendar"] = objectBase;
                connector.SaveRow(row);
                if (checkOut) row.CheckIn(true);
            }
            
            return LoadWorkCalendar(objectBase as Row,cached);
        }

        public static WorkCalendar LoadWorkCalendar(Row row)
        {
            return LoadWorkCalendar(row, true);
        }

        /// <summary>
        /// Writes the settings into the binary property of the given row, then, unless saveItems is
        /// false, writes changed day items and deletes removed ones.
        /// </summary>
        public void SaveWorkCalendar(Row row, bool saveItems = true)
        {
            byte[] data = SaveWorkCalendar();
            BinaryProperty bp = new BinaryProperty();
            bp.Name = WorkCalendarProperty;
            bp.DataValue = data;
            bp.Parent = row;
            row.Connector.SaveProperty(bp);
            if (saveItems)SaveItems();
        }

        public void SaveItem(WorkCalendarItem item, IDatabaseConnector connector = null)
        {
            // The item's row uses the connector given for the save and is then switched back to
            // the static Connector.
            item.SetToRow(connector);
            item.Row.ParentObject = ParentRow;
            item.Row.Save(false);
            item.Row.Connector = Connector;
        }

        private void SaveItems()
        {
            foreach (KeyValuePair<DateTime, WorkCalendarItem> kp in items)
            {                
                // Only changed items are written, so temporary generated items that were not
                // edited stay out of the table.
                if (kp.Value.IsChanged)
                {
                    SaveItem(kp.Value);
                }
            }
            foreach (WorkCalendarItem item in DeletedItems)
            {
                // Items that never had a stored row need no delete.
                if (item.Row != null)
                {
                    item.Row.Delete();
                }
            }
            DeletedItems.Clear();
        }


        public byte[] SaveWorkCalendar()
        {
            // Read takes the weekend days only when the version exceeds 1 and the coefficient only
            // when it exceeds 100; 101 given here is above both.
            SerializationWriter writer = SerializationWriter.GetWriter(101);
            ((IRemotable)this).Write(writer);

            byte[] result =writer.GetStream();
            // Saving also replaces the cache entry for the object with this instance, so later
            // cached loads return it.
            calendars[ParentRow.ObjectId] = this;
            return result;
        }

        public static void ClearCache()
        {
            calendars.Clear();
        }


        public bool IsCommonWorkCalendar
        {
            get
            {                
                // Reading this can trigger the lazy load of the common calendar.
                return isCommonWorkCalendar || (CommonWorkCalendar!=null && ParentRow==CommonWorkCalendar.ParentRow);
            }
            set
            {
                isCommonWorkCalendar = value;
            }
        }

        #endregion


        void IRemotable.Write(SerializationWriter writer)
        {
            // The field order here must match the order in Read: common flag, default item,
            // weekend count and day numbers, coefficient.
            writer.Write(IsCommonWorkCalendar);
            writer.WriteRemotableObject(DefaultItem);
            // The own field is written, not the DefaultWeekend property, so a calendar that
            // inherits its weekend from the parent does not store the parent's days.
            writer.Write(defaultWeekend.Count);
            foreach (KeyValuePair<DayOfWeek, object> kp in defaultWeekend)
            {
                writer.Write((int)kp.Key);
            }
            writer.Write(WorkKoef);
        }

        void IRemotable.Read(SerializationReader reader)
        {
            // The flag is read to keep the stream position but is not applied.
            bool isCommon = reader.ReadBoolean();
            
            WorkCalendarItem defaultItem = new WorkCalendarItem();
            reader.ReadObject(defaultItem);
            defaultItem.Owner = this;
            // The setter marks the item as default and owned by this calendar.
            DefaultItem = defaultItem;
            if (reader.Version > 1)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    DayOfWeek dw = (DayOfWeek)reader.ReadInt32();
                    // Days are added to the existing set, which is empty on a freshly created
                    // calendar.
                    defaultWeekend[dw] = null;
                }
            }
            if (reader.Version > 100)
            {
                // Goes through the WorkKoef setter, so Changed is raised.
                WorkKoef = reader.ReadDouble();
            }

        }


       

        int IRemotable.Version
        {
            get { return 2; }
        }

        int IRemotable.ReadVersion
        {
            get { return readVersion; }
            // Stored as a byte, so only the low 8 bits of the value are kept.
            set { readVersion = (byte)value; }
        }

        #endregion

    }


}
