/*
 * Holds one day's entry of a work calendar: day off, celebration, absence, night hours, and three
 * shifts with their use flags. Each of these is stored only when it is set on this entry.
 * Otherwise the getters resolve it from the parent calendar's entry for the same date, then, for
 * most fields, from the owner's default entry, then from a fixed fallback. Setters store null when
 * the new value equals the inherited one, and each change marks the entry, raises Changed and
 * notifies the owner. Shift times become dated sub-periods split at the break, which the
 * working-time queries clip and scale by the owner's coefficient. The entry loads from and saves
 * to a database row through dynamic columns and a bitmask of filled fields, and it serializes to a
 * stream, where Read must mirror Write's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Service;
using Zyan.Communication;
using ScriptDotNet;

namespace Calculation.Database
{
    /// <summary>
    /// ParentItem and DefaultItem are resolved once per instance and kept, and so is StartDate once
    /// it is found. They are not refreshed when Owner or the parent calendar changes later.
    /// </summary>
    public class WorkCalendarItem : IRemotable, ICloneable
    {


        /// <summary>
        /// Creates an empty entry. usePeriod gets three null slots so it can be indexed by shift,
        /// and the shift list is sized lazily by WorkPeriods.
        /// </summary>
        public WorkCalendarItem()
        {
            usePeriod.AddRange(new bool?[3]);
        }
        /// <summary>
        /// Создает поля календаря по данным
        /// </summary>
        /// <param name="row"></param>
        /// <param name="owner"></param>
        public WorkCalendarItem(Row row, WorkCalendar owner)
        {
            // Adds three null slots, one per shift, so the UseSmena columns below can be assigned
            // by index.
            usePeriod.AddRange(new bool?[3]);
            this.Row = row;
            this.Owner = owner;

            // The row is accessed through dynamic member access, so column names are bound at run
            // time instead of being checked by the compiler.
            dynamic data = row;

            // The stored bitmask says which nullable columns hold real values. Columns whose bit
            // is clear are skipped and the matching field stays null, so the entry inherits that
            // value.
            NotNull = (NotNullItems)data.NotNullItems;
            Date = data.CalendarDate;

            if (FlagExist(NotNullItems.Holiday))
                holiday = data.Holiday;

            if (FlagExist(NotNullItems.Celebration))
                celebration = data.Celebration;

            if (FlagExist(NotNullItems.Progul))
                progul = data.Progul;

            // Only the time of day of the stored date-times is kept, and SetToRow writes them back
            // as Date plus that time.
            if (FlagExist(NotNullItems.Nigth))
                nigth = new WorkPeriod(data.NigthStart.TimeOfDay, data.NigthEnd.TimeOfDay);

            // SetToRow maps Start to Start1, BreakStart to End1, BreakEnd to Start2 and End to
            // End2, so a shift is stored as two intervals around its break. It is read back here
            // in the order Start1, End2, End1, Start2, matching that mapping.
            if (FlagExist(NotNullItems.Smena1))
                WorkPeriods[0] = new WorkPeriod(data.Smena1Start1.TimeOfDay, data.Smena1End2.TimeOfDay,
                    data.Smena1End1.TimeOfDay, data.Smena1Start2.TimeOfDay);

            if (FlagExist(NotNullItems.Smena2))
                WorkPeriods[1] = new WorkPeriod(data.Smena2Start1.TimeOfDay, data.Smena2End2.TimeOfDay,
                    data.Smena2End1.TimeOfDay, data.Smena2Start2.TimeOfDay);

            if (FlagExist(NotNullItems.Smena3))
                WorkPeriods[2] = new WorkPeriod(data.Smena3Start1.TimeOfDay, data.Smena3End2.TimeOfDay,
                    data.Smena3End1.TimeOfDay, data.Smena3Start2.TimeOfDay);

            if (FlagExist(NotNullItems.UseSmena1))
                usePeriod[0] = data.UseSmena1;

            if (FlagExist(NotNullItems.UseSmena2))
                usePeriod[1] = data.UseSmena2;

            if (FlagExist(NotNullItems.UseSmena3))
                usePeriod[2] = data.UseSmena3;
        }
        Row row;
        /// <summary>
        /// Bit flags persisted as an int in the NotNullItems column, where each bit marks one
        /// nullable field as set on the entry. Stored rows hold these numbers, so changing a value
        /// would reinterpret existing rows.
        /// </summary>
        [Flags]
        enum NotNullItems
        {
            None = 0,
            Holiday = 0x1,
            Celebration = 0x2,
            Nigth = 0x4,
            Smena1 = 0x8,
            Smena2 = 0x10,
            Smena3 = 0x20,
            Progul = 0x40,
            UseSmena1 = 0x80,
            UseSmena2 = 0x100,
            UseSmena3 = 0x200,
        }
        /// <summary>
        /// Проверка флага заполненности
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        bool FlagExist(NotNullItems flag)
        {
            // True only if every bit of flag is set. For None this is always true.
            return (NotNull & flag) == flag;
        }

        /// <summary>
        /// Устанавливает флаг
        /// </summary>
        /// <param name="flag"></param>
        void SetFlag(NotNullItems flag)
        {
            NotNull |= flag;
        }

        /// <summary>
        /// Сбрасывает флаг
        /// </summary>
        /// <param name="flag"></param>
        void ResetFlag(NotNullItems flag)
        {
            // XOR clears the bits only because the check above guarantees they are all set.
            // Without that check XOR would set the missing ones instead.
            if (FlagExist(flag))
                NotNull ^= flag;
        }

        /// <summary>
        /// Флаги заполенности
        /// </summary>
        NotNullItems NotNull = NotNullItems.None;

        /// <summary>
        /// Записывает поля календаря в данные
        /// </summary>
        /// <param name="connector"></param>
        public void SetToRow(IDatabaseConnector connector = null)
        {
            // Without an explicit connector, the connector of the owner's parent row is used, so
            // Owner and its ParentRow must be set in that case.
            if (connector == null)
                connector = Owner.ParentRow.Connector;

            // A new row is created in the parent's CalendarItems chapter on the first save. Later
            // saves reuse it.
            if (row == null)
            {
                row = Owner.ParentRow.Part.FindChapter("CalendarItems").CreateObject(connector) as Row;
            }
            row.Connector = connector;

            // The mask is rebuilt from the own fields, so a field cleared since loading loses its
            // bit.
            NotNull = NotNullItems.None;

            if (holiday != null)
                SetFlag(NotNullItems.Holiday);

            if (celebration != null)
                SetFlag(NotNullItems.Celebration);

            if (progul != null)
                SetFlag(NotNullItems.Progul);

            if (WorkPeriods[0] != null)
                SetFlag(NotNullItems.Smena1);

            if (WorkPeriods[1] != null)
                SetFlag(NotNullItems.Smena2);

            if (WorkPeriods[2] != null)
                SetFlag(NotNullItems.Smena3);

            if (usePeriod[0] != null)
                SetFlag(NotNullItems.UseSmena1);

            if (usePeriod[1] != null)
                SetFlag(NotNullItems.UseSmena2);

            if (usePeriod[2] != null)
                SetFlag(NotNullItems.UseSmena3);

            if (nigth != null)
                SetFlag(NotNullItems.Nigth);

            dynamic data = row;

            data.NotNullItems = (int)NotNull;
            data.CalendarDate = Date;
            // Holiday, Celebration, Progul and Nigth are written as resolved values, inherited
            // ones included. On load each is read back only when its bit is set, so an inherited
            // value written here does not become the entry's own.
            data.Holiday = Holiday;
            data.Celebration = Celebration;
            data.Progul = Progul;
            // Night times are dated on the entry's calendar date, so an end earlier than the start
            // is still written on that same date.
            data.NigthStart = Date.Date + Nigth.Start;
            data.NigthEnd = Date.Date + Nigth.End;


            // Unset use flags and shifts leave their columns untouched. On a reused row the old
            // values stay there, and the cleared bits make the loader ignore them.
            if (usePeriod[0] != null)
                data.UseSmena1 = usePeriod[0];

            if (usePeriod[1] != null)
                data.UseSmena2 = usePeriod[1];

            if (usePeriod[2] != null)
                data.UseSmena3 = usePeriod[2];


            if(WorkPeriods[0] != null)
            {
                data.Smena1Start1 = Date.Date + WorkPeriods[0].Start;
                data.Smena1End1 = Date.Date + WorkPeriods[0].BreakStart;
                data.Smena1Start2 = Date.Date + WorkPeriods[0].BreakEnd;
                data.Smena1End2 = Date.Date + WorkPeriods[0].End;
            }

            if (WorkPeriods[1] != null)
            {
                data.Smena2Start1 = Date.Date + WorkPeriods[1].Start;
                data.Smena2End1 = Date.Date + WorkPeriods[1].BreakStart;
                data.Smena2Start2 = Date.Date + WorkPeriods[1].BreakEnd;
                data.Smena2End2 = Date.Date + WorkPeriods[1].End;
            }

            if (WorkPeriods[2] != null)
            {
                data.Smena3Start1 = Date.Date + WorkPeriods[2].Start;
                data.Smena3End1 = Date.Date + WorkPeriods[2].BreakStart;
                data.Smena3Start2 = Date.Date + WorkPeriods[2].BreakEnd;
                data.Smena3End2 = Date.Date + WorkPeriods[2].End;
            }
        }


        /// <summary>
        /// Данные по записи календаря
        /// </summary>
        public Row Row
        {
            get { return row; }
            set { row = value; }
        }

        bool changed = false;

        /// <summary>
        /// Был ли внесен какие нибудь изменения
        /// </summary>
        public bool IsChanged
        {
            get { return changed; }
            set { changed = value; }
        }


        /// <summary>
        /// Marks the entry as changed, raises Changed, then passes the change on to the owning
        /// calendar, so an edit to any day reaches the calendar.
        /// </summary>
        protected virtual void OnChanged()
        {
            IsChanged = true;
            if (Changed != null)
                Changed(this, EventArgs.Empty);
            if (Owner != null)
                Owner.OnChanged();
        }
        /// <summary>
        /// Вызывается при изменении календаря
        /// </summary>
        public event EventHandler Changed;



        /// <summary>
        /// Дата на которую задается расписание
        /// </summary>
        DateTime date = DateTime.MinValue;

        /// <summary>
        /// Создает копию календаря
        /// </summary>
        /// <returns></returns>

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Календарь, рабочей недели
        /// </summary>

        public WorkCalendar Owner;
#region Данные
        /// <summary>
        /// Визвращает родительскую запить календаря
        /// </summary>
        public WorkCalendarItem ParentItem
        {
            get
            {
                // Resolved only once. parentItemLoaded stays true even when no parent was found,
                // so a parent calendar attached later is not seen by this entry.
                if (!parentItemLoaded)
                {
                    WorkCalendarItem item = null;
                    // A default entry inherits from the parent calendar's default entry. A dated
                    // entry inherits from the parent calendar's entry for the same date, if that
                    // calendar has one.
                    if (IsDefaultItem)
                    {
                        if (Owner != null && Owner.ParentWorkCalendar != null)
                            item = Owner.ParentWorkCalendar.DefaultItem;
                    }
                    else
                    {
                        if (Owner != null && Owner.ParentWorkCalendar != null && Owner.ParentWorkCalendar.DateExist(Date))
                            item = Owner.ParentWorkCalendar.GetItemByDate(Date);
                    }
                    parentItem = item;
                    parentItemLoaded = true;
                }
                return parentItem;
            }
        }

        /// <summary>
        /// Возвращает запись по умолчанию
        /// </summary>
        public WorkCalendarItem DefaultItem
        {
            get
            {
                if (!defaultItemLoaded)
                {
                    defaultItemLoaded = true;
                    // The default entry has no default of its own, which ends the fallback chain.
                    // Other entries cache the owner's default entry, or null if Owner was null at
                    // the first read.
                    if (IsDefaultItem)
                    {
                        defaultItem = null;
                    }
                    else
                    {
                        if (Owner != null)
                            defaultItem = Owner.DefaultItem;
                    }
                }
                return defaultItem;
            }
        }

        /// <summary>
        /// Возвращает значение коэффициента
        /// </summary>
        public double WorkKoef
        {
            get
            {
                // Requires Owner. The coefficient scales every working-time result below, e.g. 8
                // hours with a coefficient of 0.5 become 4 hours.
                return Owner.WorkKoef;
            }
        }

        /// <summary>
        /// Выходной ли день
        /// </summary>
        public bool Holiday
        {
            get
            {
                var x = false;
                if (holiday != null)
                    x = (bool)holiday;
                else
                {
                    // The parent is used only if it holds its own value. Otherwise the weekday
                    // decides through the owner's DefaultWeekend keys: a Sunday is a day off
                    // exactly when Sunday is a key. The default entry is not consulted for this
                    // field.
                    if (ParentItem != null && ParentItem.HolidayOwn)
                        x = ParentItem.Holiday;
                    else
                    {
                        return Owner.DefaultWeekend.ContainsKey(Date.DayOfWeek);
                    }
                }
                return x;
            }
            set
            {
                // The own value is stored only when it differs from the parent's resolved Holiday
                // (when there is a parent) and from the weekday default. Otherwise null is stored
                // and the day inherits.
                if (ParentItem != null && ParentItem.Holiday == value)
                    holiday = null;
                else
                {
                    if (Owner.DefaultWeekend.ContainsKey(Date.DayOfWeek) == value)
                        holiday = null;
                    else
                        holiday = value;
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Задан ли в этом календаре holiday
        /// </summary>
        public bool HolidayOwn
        {
            get
            {
                return holiday != null;
            }
        }

        /// <summary>
        /// Является ли день праздничным
        /// </summary>
        public bool Celebration
        {
            get
            {
                var x = false;
                if (celebration != null)
                    x = (bool)celebration;
                else
                {
                    // The fallback order is the parent's own value, then the default entry's
                    // resolved value, then false.
                    if (ParentItem != null && ParentItem.CelebrationOwn)
                        x = ParentItem.Celebration;
                    else
                    {
                        if (DefaultItem != null)
                            x = DefaultItem.Celebration;
                        else
                            x = false;
                    }
                }
                return x;
            }
            set
            {
                if (ParentItem != null && ParentItem.Celebration == value)
                    celebration = null;
                else
                {
                    if (DefaultItem != null && DefaultItem.Celebration == value)
                        celebration = null;
                    else
                    {
                        // Storing a true celebration also sets Holiday to true, which runs the
                        // Holiday setter and raises a second change notification. Storing false
                        // leaves Holiday as it is.
                        celebration = value;
                        if ((bool)celebration)
                            Holiday = true;
                    }
                }
                OnChanged();
            }
        }


        /// <summary>
        /// Задан ли в этом календаре прогул
        /// </summary>
        public bool ProgulOwn
        {
            get
            {
                return progul != null;
            }
        }

        /// <summary>
        /// Является ли день прогулом
        /// </summary>
        public int Progul
        {
            get
            {
                // -1 is returned when neither this entry nor its parent holds a value. Unlike the
                // other fields, the default entry is never consulted here.
                var x = -1;
                if (progul != null)
                    x = (int)progul;
                else
                {
                    if (ParentItem != null && ParentItem.ProgulOwn)
                        x = ParentItem.Progul;
                }
                return x;
            }
            set
            {
                // Only the parent's value is compared, so with no parent any value, -1 included,
                // is stored as the entry's own.
                if (ParentItem != null && ParentItem.Progul == value)
                    progul = null;
                else
                {
                    progul = value;
                }
                OnChanged();
            }
        }
        /// <summary>
        /// booll-значение, задано ли celebration в самом календаре, или унаследовано
        /// </summary>
        public bool CelebrationOwn
        {
            get
            {
                return celebration != null;
            }
        }

        /// <summary>
        /// Является ли запись записью по умолчанию
        /// </summary>
        public bool IsDefaultItem
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        /// <summary>
        /// Ночные часы
        /// </summary>
        public WorkPeriod Nigth
        {
            get
            {
                WorkPeriod x = null;
                if (nigth != null)
                    x = nigth;
                else
                {
                    // The parent's or default's night hours are returned as the same objects those
                    // entries hold, not as copies. With no source, a new empty WorkPeriod is
                    // returned on each call.
                    if (ParentItem != null && ParentItem.NigthOwn)
                        x = ParentItem.Nigth;
                    else
                    {
                        if (DefaultItem != null)
                            x = DefaultItem.Nigth;
                        else
                            x = new WorkPeriod();
                    }
                }
                return x;
            }
            set
            {
                // The parent and default are compared only when they hold their own night hours.
                // An empty value clears the own setting, which leaves the inherited night hours in
                // effect.
                if (ParentItem != null && ParentItem.NigthOwn && ParentItem.Nigth.Equals(value))
                    nigth = null;
                else
                {
                    if (DefaultItem != null && DefaultItem.NigthOwn && DefaultItem.Nigth.Equals(value))
                        nigth = null;
                    else
                    {
                        if (value.Empty)
                            nigth = null;
                        else
                            nigth = value;
                    }
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Свойство, определяющее, задано ли Nigth в этом календаре
        /// </summary>
        public bool NigthOwn
        {
            get
            {
                return nigth != null;
            }
        }
        /// <summary>
        /// Рабочие смены этого календаря
        /// </summary>
        List<WorkPeriod> WorkPeriods
        {
            get
            {
                // The list is filled with three nulls on first access, one per shift, so indexes 0
                // to 2 are valid on a freshly created entry. Read can replace the list with one of
                // any stored length.
                if (workPeriods.Count == 0)
                {
                    workPeriods.AddRange(new WorkPeriod[3]);
                }
                return workPeriods;
            }
        }

        /// <summary>
        /// Принадлежность рабочей смены в этом календаре
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool WorkPeriodOwn(WorkPeriodType type)
        {
            // True only for a shift stored on this entry, not for one that is inherited.
            var period = WorkPeriods[(int)type];
            return period != null;
        }

        /// <summary>
        /// Начало отработки рабочей смены
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DateTime GetPeriodStart(WorkPeriodType type)
        {
            // Adds the shift start to Date without moving it to the next day. GetPeriodEnd differs
            // because it goes through CreateTime.
            var period = GetPeriod(type, true);
            var time = Date;
            time = time.Add(period.Start);
            return time;
        }

        /// <summary>
        /// Возвращает время начала смен в этом календаре
        /// </summary>
        public DateTime Start
        {
            get
            {
                var result = Date;
                if (!Celebration && !Holiday)
                {
                    // On a working day, returns the start of the first shift, in order 1 to 3,
                    // that is used and not empty. On a holiday, a celebration or with no working
                    // shift, the result is Date itself.
                    for (var i = 0; i < periods.Length; i++)
                    {
                        var period = GetPeriod(periods[i], true);
                        if (!period.Empty)
                            return GetPeriodStart(periods[i]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Возвращает время окончания смен в этом календаре
        /// </summary>
        public DateTime End
        {
            get
            {
                var result = Date;
                if (!Celebration && !Holiday)
                {
                    // Scans the shifts from 3 down to 1 and returns the end of the last usable
                    // one, which CreateTime may place on the next day.
                    for (var i = periods.Length - 1; i >= 0; i--)
                    {
                        var period = GetPeriod(periods[i], true);
                        if (!period.Empty)
                            return GetPeriodEnd(periods[i]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Конец отработки рабочей смены
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DateTime GetPeriodEnd(WorkPeriodType type)
        {
            var period = GetPeriod(type, true);
            // CreateTime without equals keeps an end at or after StartDate on Date and moves an
            // earlier one to the next day. For example, with StartDate 22:00 an end of 06:00 lands
            // on Date plus one day.
            return CreateTime(period.End);
        }

        /// <summary>
        /// Задана ли смена в этом календаре
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool UsePeriodOwn(WorkPeriodType type)
        {
            return usePeriod[(int)type] != null;
        }

        /// <summary>
        /// Returns the resolved flags for shifts 1 to 3. Every element is true or false and never
        /// null, even though the element type allows null.
        /// </summary>
        public List<bool?> GetUsePeriods()
        {
            var x = new List<bool?>();
            for (var i = 0; i < periods.Length; i++)
            {
                var use = UsePeriod((WorkPeriodType)i);
                x.Add(use);
            }
            return x;
        }

        /// <summary>
        /// Используется ли данная смена
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool UsePeriod(WorkPeriodType type)
        {
            // A shift counts as used by default. The parent decides only when its own flag is set,
            // the default entry resolves further, and true is the final fallback.
            var value = usePeriod[(int)type];
            var x = true;

            if (value != null)
                x = (bool)value;
            else
            {
                if (ParentItem != null && ParentItem.usePeriod[(int)type] != null)
                    x = ParentItem.UsePeriod(type);
                else
                {
                    if (DefaultItem != null)
                        x = DefaultItem.UsePeriod(type);
                    else
                        x = true;
                }
            }
            return x;
        }

        /// <summary>
        /// Задает настройку смены
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        public void SetUsePeriod(bool value, WorkPeriodType type)
        {
            // As with the other setters, a value that matches the parent's or the default's
            // resolved flag is stored as null, so the entry keeps inheriting.
            if (ParentItem != null && ParentItem.UsePeriod(type).Equals(value))
                usePeriod[(int)type] = null;
            else
            {
                if (DefaultItem != null && DefaultItem.UsePeriod(type).Equals(value))
                    usePeriod[(int)type] = null;
                else
                    usePeriod[(int)type] = value;
            }
            OnChanged();
        }

        /// <summary>
        /// Возвращает смену в которой отработана запись по указанному времени
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public WorkPeriodType? GetPeriodType(DateTime date)
        {
            WorkPeriodType? result;
            result = null;
            // Works on resolved periods where unused shifts are empty, so only used shifts can
            // match. Only the time of day of date is compared. The first matching shift in order 1
            // to 3 wins, and null means the time is in no shift.
            var periods = GetPeriods(true);
            for (var i = 0; i < periods.Length; i++)
            {
                var per = periods[i];
                if (per.Empty)
                    continue;
                // A shift entered on one row is read as the calculation works it.
                per = per.AsWorked();

                // Bounds are exclusive, so a time exactly at a shift's start or end matches
                // nothing: 08:00–17:00 contains 12:00 but not 08:00.
                if (per.Start < per.End)
                {
                    if (per.Start < date.TimeOfDay && per.End > date.TimeOfDay)
                    {
                        result = (WorkPeriodType)i;
                        break;
                    }
                }
                else
                {
                    // A start after the end means the shift crosses midnight. For example,
                    // 22:00–06:00 matches 23:00 (after the start) and 02:00 (before the end).
                    if (per.Start < date.TimeOfDay || per.End > date.TimeOfDay)
                    {
                        result = (WorkPeriodType)i;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает данные для рабочей смены
        /// </summary>
        /// <param name="type"></param>
        /// <param name="needUse"></param>
        /// <returns></returns>
        public WorkPeriod GetPeriod(WorkPeriodType type, bool needUse = true)
        {
            // With needUse, a shift that is switched off anywhere in the resolution chain returns
            // an empty period at once, before any own or inherited times are looked at.
            if (needUse)
            {
                if (!UsePeriod(type))
                {
                    return new WorkPeriod();
                }
            }
            var period = WorkPeriods[(int)type];
            WorkPeriod result = null;
            if (period != null)
            {
                result = period;
            }
            else
            {
                // Recursing with the same needUse makes the parent and the default entry apply
                // their own use flags as well.
                if (ParentItem != null && ParentItem.WorkPeriodOwn(type))
                    result = ParentItem.GetPeriod(type, needUse);
                else
                {
                    if (DefaultItem != null)
                        result = DefaultItem.GetPeriod(type, needUse);
                    else
                        result = new WorkPeriod();
                }
            }
            return result;
        }
        #endregion

        #region Управление

        /// <summary>
        /// Возвращает доступное, рабочее время до указанного момента, с начала дня
        /// </summary>
        /// <param name="time"></param>
        public TimeSpan GetWorkingTimeBefore(DateTime time)
        {
            var result = TimeSpan.Zero;
            // Holidays and celebrations have no working time. Each sub-period that starts before
            // time adds its part up to time. For example, sub-periods 08:00–12:00 and 13:00–17:00
            // with time 14:30 give 4 h + 1.5 h = 5.5 h before scaling.
            if (!Celebration && !Holiday)
            {
                var subs = GetSubPeriods();
                foreach (var sub in subs)
                {
                    if (sub.Start < time)
                    {
                        if (sub.End < time)
                        {
                            result += sub.End - sub.Start;
                        }
                        else
                        {
                            result += time - sub.Start;
                        }
                    }
                }
            }
            // Multiplying the ticks by WorkKoef and casting to long drops any fraction of a tick.
            result = new TimeSpan((long)(result.Ticks * WorkKoef));
            return result;
        }

        /// <summary>
        /// Возвращает доступное, рабочее время после указанного момента
        /// </summary>
        /// <param name="time"></param>
        public TimeSpan GetWorkingTimeAfter(DateTime time)
        {
            var result = TimeSpan.Zero;
            // Mirrors GetWorkingTimeBefore: each sub-period ending after time adds its part from
            // time onward. With the same sub-periods and 14:30, the result is 2.5 h before
            // scaling.
            if (!Celebration && !Holiday)
            {
                var subs = GetSubPeriods();
                foreach (var sub in subs)
                {
                    if (sub.End > time)
                    {
                        if (sub.Start > time)
                        {
                            result += sub.End - sub.Start;
                        }
                        else
                        {
                            result += sub.End - time;
                        }
                    }
                }
            }
            result = new TimeSpan((long)(result.Ticks * WorkKoef));
            return result;
        }

        /// <summary>
        /// Возвращает все рабочие сабпериоды
        /// </summary>
        /// <returns></returns>
        public List<WorkSubPeriod> GetSubPeriods()
        {
            var list = new List<WorkSubPeriod>();
            // Each used shift gives two sub-periods, start to break start and break end to end, in
            // shift order 1 to 3. On holidays and celebrations the list is empty.
            if (!Celebration && !Holiday)
            {
                for (var i = 0; i < periods.Length; i++)
                {
                    var per = periods[i];
                    var usePer = UsePeriod(per);
                    if (usePer)
                    {
                        var period = GetPeriod(per);
                        var start = CreateTime(period.Start);
                        // Only the end uses equals, so an end equal to StartDate moves to the next
                        // day. With StartDate 08:00, an 08:00–08:00 shift therefore spans 24 hours
                        // instead of none.
                        var end = CreateTime(period.End, true);
                        // Break times use the default comparison, so a break earlier in the day
                        // than StartDate is placed on the next day, as with a 02:00–02:30 break in
                        // a 22:00–06:00 shift.
                        var breakStart = CreateTime(period.BreakStart);
                        var breakEnd = CreateTime(period.BreakEnd);
                        var sub1 = new WorkSubPeriod(start, breakStart, per);
                        var sub2 = new WorkSubPeriod(breakEnd, end, per);
                        list.Add(sub1);
                        list.Add(sub2);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Возвращает рабочее время между указанными точками
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public TimeSpan GetWorkingTime(DateTime start, DateTime end)
        {
            var result = TimeSpan.Zero;
            // Reversed bounds are swapped, so the result does not depend on the order of the
            // arguments.
            if (end < start)
            {
                var temp = start;
                start = end;
                end = temp;
            }
            if (!Celebration && !Holiday)
            {
                var subs = GetSubPeriods();
                foreach (var sub in subs)
                {
                    // Adds the overlap of each sub-period with the range. A sub-period inside the
                    // range counts whole, a range inside a sub-period counts the whole range, and
                    // disjoint ones are skipped. A partial overlap counts from the later start to
                    // the earlier end. For example, the range 11:00–14:00 against 08:00–12:00 and
                    // 13:00–17:00 gives 1 h + 1 h = 2 h before scaling.
                    if (sub.Start >= start && sub.End <= end)
                    {
                        result += sub.End - sub.Start;
                    }
                    else if (sub.Start <= start && sub.End >= end)
                    {
                        result += end - start;
                    }
                    else
                    {
                        if (sub.Start >= end || sub.End <= start)
                            continue;
                        if (sub.Start <= start && sub.End <= end)
                        {
                            result += sub.End - start;
                        }
                        else if (sub.Start >= start && sub.End >= end)
                        {
                            result += end - sub.Start;
                        }
                    }
                }
            }
            result = new TimeSpan((long)(result.Ticks * WorkKoef));
            return result;
        }



        /// <summary>
        /// Возвращает время начала смены, если она активна, по умолчанию 00:00:00
        /// </summary>
        internal TimeSpan StartDate
        {
            get
            {
                // TimeSpan.MinValue means not yet resolved. The value comes from the shift 1 start
                // held by this entry, its parent or the default entry; ownership is checked, not
                // the use flag. With no source it stays MinValue, so CreateTime keeps every time
                // on Date.
                if (startDate == TimeSpan.MinValue)
                {
                    if (!WorkPeriodOwn(WorkPeriodType.Smena1))
                    {
                        if (ParentItem != null && ParentItem.WorkPeriodOwn(WorkPeriodType.Smena1))
                            startDate = ParentItem.StartDate;
                        else
                        {
                            if (DefaultItem != null)
                                startDate = DefaultItem.StartDate;
                        }
                    }
                    else
                    {
                        startDate = WorkPeriods[0].Start;
                    }
                }
                return startDate;
            }
        }

        /// <summary>
        /// Cached start of shift 1. SetPeriod does not reset it, so the value found on first use is
        /// kept.
        /// </summary>
        TimeSpan startDate = TimeSpan.MinValue;


        /// <summary>
        /// Создает время для текущего календаря и указанного времени,
        /// если дата относится к следующему дню то она увеличивается
        /// </summary>
        /// <param name="time"></param>
        /// <param name="equals"></param>
        /// <returns></returns>
        public DateTime CreateTime(DateTime time, bool equals = false)
        {
            // Applies the same rule as the TimeSpan overload to the time of day of time. The date
            // part of time plays no role in the decision.
            if (equals)
            {
                if (time.TimeOfDay > StartDate)
                    return IxsafenDateTime.CreateDateTime(Date, time);
                else
                    return IxsafenDateTime.CreateDateTime(Date.AddDays(1), time);
            }
            else
            {
                if (time.TimeOfDay >= StartDate)
                    return IxsafenDateTime.CreateDateTime(Date, time);
                else
                    return IxsafenDateTime.CreateDateTime(Date.AddDays(1), time);
            }
        }

        /// <summary>
        /// Создает время для текущего календаря и указанного времени,
        /// если дата относится к следующему дню то она увеличивается
        /// </summary>
        /// <param name="span"></param>
        /// <param name="equals"></param>
        /// <returns></returns>
        public DateTime CreateTime(TimeSpan span, bool equals = false)
        {

            // Times before StartDate belong to the next calendar day, because the working day
            // begins with shift 1. For example, StartDate 20:00 and span 03:00 give Date + 1 day +
            // 3 h. equals decides a span exactly at StartDate: false keeps it on Date, true moves
            // it to the next day.
            if (equals)
            {
                if (span > StartDate)
                    return Date + span;
                else
                    return Date.AddDays(1) + span;
            }
            else
            {
                if (span >= StartDate)
                    return Date + span;
                else
                    return Date.AddDays(1) + span;
            }
        }

        /// <summary>
        /// Возвращает ближайшее к текущему рабочее время
        /// </summary>
        /// <param name="time"></param>
        /// <param name="up"></param>
        /// <returns></returns>
        public DateTime GetNearTime(DateTime time, bool up)
        {
            // Relies on the order GetSubPeriods builds: shift 1 to 3, each with the part before
            // the break first. Holidays have no sub-periods, so the result is DateTime.MinValue.
            var items = GetSubPeriods();
            if (up)
            {
                foreach (var item in items)
                {
                    // Going up, uses the first sub-period ending after time. It returns time
                    // itself if time is inside it, otherwise its start, so 12:30 between
                    // 08:00–12:00 and 13:00–17:00 gives 13:00.
                    if (item.End > time)
                    {
                        if (item.Start > time)
                            return item.Start;
                        else
                            return time;
                    }
                }
            }
            else
            {
                for (var i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];
                    // Going down, scans backward for the last sub-period starting before time.
                    // 12:30 gives 12:00, and a time inside a sub-period is returned unchanged.
                    if (item.Start < time)
                    {
                        if (item.End < time)
                            return item.End;
                        else
                            return time;
                    }
                }
            }
            // Also reached when time is after all sub-periods going up, or before all of them
            // going down.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Возвращает родительский item
        /// </summary>
        WorkCalendarItem parentItem;

        /// <summary>
        /// Флаг, наличия родительского item
        /// </summary>
        bool parentItemLoaded = false;

        /// <summary>
        /// Флаг, наличия item по умолчанию
        /// </summary>
        bool defaultItemLoaded = false;

        /// <summary>
        /// item по умолчанию
        /// </summary>
        WorkCalendarItem defaultItem;

        /// <summary>
        /// Является ли запись записью по умолчанию
        /// </summary>
        bool isDefault = false;

        /// <summary>
        /// Все рабочие смены
        /// </summary>
        static WorkPeriodType[] periods = new[]
        {
            WorkPeriodType.Smena1,
            WorkPeriodType.Smena2,
            WorkPeriodType.Smena3,
        };

        /// <summary>
        /// Признак временной записи
        /// </summary>
        public bool Temp
        {
            get { return temp; }
            set { temp = value; }
        }
        bool temp = false;

        /// <summary>
        /// Возвращает все рабочие смены для данного календаря
        /// </summary>
        /// <param name="up"></param>
        /// <returns></returns>
        public WorkPeriod[] GetPeriods(bool up = true)
        {
            // Returns resolved periods with unused shifts as empty ones. up gives order 1 to 3,
            // otherwise 3 to 1, so indexes match shift types only when up is true.
            var result = new List<WorkPeriod>();
            if (up)
            {
                for (var i = 0; i < periods.Length; i++)
                {
                    var per = GetPeriod(periods[i], true);
                    result.Add(per);
                }
            }
            else
            {
                for (var i = periods.Length - 1; i >= 0; i--)
                {
                    var per = GetPeriod(periods[i], true);
                    result.Add(per);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Возвращает рабочее время, без пересечений по сменам
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetWorkingTime()
        {
            var result = TimeSpan.Zero;
            if (!Celebration && !Holiday)
            {
                // The used shifts' sub-periods are added, as GetWorkingTimeBefore/After count
                // them, so a shift entered on one row or without times adds only its hours.
                foreach (var sub in GetSubPeriods())
                    result += sub.End - sub.Start;
            }
            // Scaled by the coefficient, like the other working-time results.
            result = new TimeSpan((long)(result.Ticks * WorkKoef));
            return result;
        }

        /// <summary>
        /// Задает рабочую смену
        /// </summary>
        /// <param name="period"></param>
        /// <param name="type"></param>
        public void SetPeriod(WorkPeriod period, WorkPeriodType type)
        {
            // A period with zero start and end clears the own value, and so does one equal to the
            // parent's or the default entry's resolved shift. The comparison is made with resolved
            // periods, so a shift that is unused there compares against an empty period.
            if ((period.End == TimeSpan.Zero && period.Start == TimeSpan.Zero)
                || (ParentItem != null && ParentItem.GetPeriod(type, true).Equals(period)))
                WorkPeriods[(int)type] = null;
            else
            {
                if (DefaultItem != null && DefaultItem.GetPeriod(type, true).Equals(period))
                    WorkPeriods[(int)type] = null;
                else
                    WorkPeriods[(int)type] = period;
            }
            OnChanged();
        }




        #endregion

        #region Установка данных

        /// <summary>
        /// Используется ли данная рабочая смена
        /// </summary>
        List<bool?> usePeriod = new List<bool?>();

        /// <summary>
        /// Выходной ли день
        /// </summary>
        bool? holiday = null;


        /// <summary>
        /// Является ли день праздничным
        /// </summary>
        bool? celebration = null;

        /// <summary>
        /// Является ли день прогулом
        /// </summary>
        int? progul = null;

        /// <summary>
        /// Ночные часы
        /// </summary>
        WorkPeriod nigth = null;

        /// <summary>
        /// Список рабочих смен
        /// </summary>
        List<WorkPeriod> workPeriods = new List<WorkPeriod>();




        #endregion

        #region Сериализация
        /// <summary>
        /// Format version of the stream being read, set through IRemotable.ReadVersion. Read checks
        /// it, so it must be set before Read runs.
        /// </summary>
        byte readVersion = 0;

        /// <summary>
        /// Записывает данные в буфер, для последующей сериализации
        /// </summary>
        /// <param name="writer"></param>
        public void Write(SerializationWriter writer)
        {
            // The field order here defines the stream format, and Read must consume the same
            // fields in the same order.
            writer.Write(IsDefaultItem);
            writer.Write(Date);
            writer.WriteObject(holiday);
            writer.WriteObject(celebration);

            // Optional objects are written as a presence bool followed by the object, so Read
            // knows whether an object follows.
            writer.Write(nigth != null);
            if (nigth != null)
                writer.WriteRemotableObject(nigth);
            // Counts are written so that Read can rebuild lists of the stored length.
            writer.Write(WorkPeriods.Count);
            for (int i = 0; i < WorkPeriods.Count; i++)
            {
                writer.Write(WorkPeriods[i] != null);
                if (WorkPeriods[i] != null)
                    writer.WriteRemotableObject(WorkPeriods[i]);
            }

            writer.Write(usePeriod.Count);
            for (int i = 0; i < usePeriod.Count; i++)
            {
                writer.Write(usePeriod[i] != null);
                if (usePeriod[i] != null)
                    writer.WriteObject(usePeriod[i]);
            }

            // Read expects this value only when the reader's Version is above 2.
            writer.WriteObject(progul);
        }

        /// <summary>
        /// Иницилиазация параметров, после десериализации
        /// </summary>
        /// <param name="reader"></param>
        public void Read(SerializationReader reader)
        {
            IsDefaultItem = reader.ReadBoolean();
            Date = reader.ReadDateTime();

            // A null object leaves the field null, so the entry inherits that value.
            var x = reader.ReadObject();
            if (x != null)
                holiday = (bool)x;

            x = reader.ReadObject();
            if (x != null)
                celebration = (bool)x;

            var xbool = reader.ReadBoolean();
            if (xbool)
            {
                nigth = new WorkPeriod();
                reader.ReadObject(nigth);
            }

            var count = reader.ReadInt32();
            // The stored shift list replaces the current one and has exactly count elements, nulls
            // included.
            workPeriods = new List<WorkPeriod>();
            for (int i = 0; i < count; i++)
            {
                WorkPeriod period = null;
                xbool = reader.ReadBoolean();
                if (xbool)
                {
                    period = new WorkPeriod();
                    reader.ReadObject(period);
                }
                workPeriods.Add(period);
            }

            // Use flags are read only when readVersion is above 1. For older data the existing
            // usePeriod list stays as it is.
            if (readVersion > 1)
            {
                count = reader.ReadInt32();
                usePeriod = new List<bool?>();
                for (int i = 0; i < count; i++)
                {
                    object use = null;
                    xbool = reader.ReadBoolean();
                    if (xbool)
                    {
                        use = reader.ReadObject();
                    }
                    usePeriod.Add((bool?)use);
                }
            }

            // This check uses the reader's own Version, not readVersion.
            if (reader.Version > 2)
            {
                x = reader.ReadObject();
                if (x != null)
                    progul = (int?)x;
            }
        }

        #endregion

        #region Межотбор



        /// <summary>
        /// Создает копию элемента
        /// </summary>
        /// <returns></returns>
        public WorkCalendarItem Clone()
        {
            // The initializer and CopyTo both copy the scalar fields, and CopyTo also clones the
            // night hours and shifts. Row, Owner, Changed handlers and cached lookups are not
            // copied, so the copy has no Owner to inherit from.
            var result = new WorkCalendarItem()
            {
                celebration = celebration,
                date = date,
                holiday = holiday,
                IsDefaultItem = IsDefaultItem,
                progul = progul,
            };
            CopyTo(result);
            return result;
        }


        /// <summary>
        /// Копирует значения родительских настроек
        /// </summary>
        public void CopyFromParent()
        {
            // Freezes every resolved value into own fields, so later changes to the parent or
            // default no longer reach this entry. Progul becomes -1 when nothing was set, and all
            // three shifts become own, with unused ones as empty periods.
            celebration = Celebration;
            date = Date;
            holiday = Holiday;
            progul = Progul;
            // Takes the resolved night-hours object as it is, without cloning, so it may be shared
            // with the parent or the default entry.
            nigth = Nigth;
            workPeriods = new List<WorkPeriod>(GetPeriods());
            usePeriod = new List<bool?>(GetUsePeriods());
        }

        /// <summary>
        /// Полное копирование календаря
        /// </summary>
        /// <param name="destination"></param>
        public void CopyTo(WorkCalendarItem destination)
        {
            // Overwrites the destination's own fields. The destination's night hours stay as they
            // were when the source has none of its own.
            destination.celebration = celebration;
            destination.date = date;
            destination.holiday = holiday;
            destination.IsDefaultItem = IsDefaultItem;
            destination.progul = progul;
            if (nigth != null)
                destination.nigth = nigth.Clone();

            // Each shift is cloned into a new three-element list, so source and destination share
            // no WorkPeriod objects. The bool? use flags are copied by value.
            var list = new List<WorkPeriod>();
            if (WorkPeriods[0] != null)
                list.Add(WorkPeriods[0].Clone());
            else
                list.Add(null);

            if (WorkPeriods[1] != null)
                list.Add(WorkPeriods[1].Clone());
            else
                list.Add(null);

            if (WorkPeriods[2] != null)
                list.Add(WorkPeriods[2].Clone());
            else
                list.Add(null);

            destination.workPeriods = list;
            destination.usePeriod = new List<bool?>(usePeriod);
        }
        #endregion

        int IRemotable.Version
        {
            get
            {
                // This entry reports version 2 for the data it writes.
                return 2;
            }
        }
        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                // Stored as a byte. Read compares it with 1 to decide whether use flags follow in
                // the stream.
                readVersion = (byte)value;
            }
        }


    }
}
