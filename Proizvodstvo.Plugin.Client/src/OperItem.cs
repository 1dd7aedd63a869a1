/*
 * Holds simple data for scheduling calculations. OperItem records a RabMesto, a start and end
 * time, an int Kolvo, a Smena value, a WorkCalendarItem and a byte ItemType whose known values are
 * listed in OperItemType. CreatedCount pairs a time and a double count with a Guid.
 * OperItemsComparer orders OperItem instances by TimeStart, so sorting a list with it gives
 * chronological order of start. Until callers assign them, fields keep their initial values:
 * DateTime.MinValue, zero, null, and -2 for Smena.
 */
using System;
using System.Collections.Generic;

using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Класс - элемент расчетна вариационную кривую
    /// </summary>
    public class OperItem
    {
        // Ссылка на рабочее место
        public PRabMesto RabMesto = null;
        // Время начала
        public DateTime TimeStart = DateTime.MinValue;
        // Время окончания
        public DateTime TimeEnd = DateTime.MinValue;
        // количество
        public int Kolvo = 0;
        // Смена
        public int Smena = -2;
        // Рабочий календарь
        public WorkCalendarItem CItem = null;
        // Тип
        public byte ItemType = 0;

        // Values of ItemType.
        public static class OperItemType
        {
            /// <summary>
            /// This matches the initial ItemType of 0, so a new OperItem counts as Work until
            /// changed.
            /// </summary>
            public const byte Work = 0;
            public const byte OneStankoOfTwoAndMore = 1;
        }

        /// <summary>
        /// All fields keep their initial values, including a null RabMesto.
        /// </summary>
        public OperItem()
        {
        }

        public OperItem(PRabMesto rabMesto)
        {
            this.RabMesto = rabMesto;
        }

        public override string ToString()
        {
            // Separates start, end and Kolvo with two spaces. The times are formatted with the
            // current culture.
            return String.Format("{0}  {1}  {2}", TimeStart, TimeEnd, Kolvo);
        }
    }

    /// <summary>
    /// Класс - элемент созданного
    /// </summary>
    class CreatedCount
    {
        DateTime date;
        /// <summary>
        /// A double, unlike the int Kolvo of OperItem, so fractional amounts can be kept.
        /// </summary>
        double count = 0;
        Guid izdId = Guid.Empty;

        public CreatedCount(DateTime time, double count, Guid id)
        {
            Time = time;
            Count = count;
            IzdId = id;
        }

        // Время
        public DateTime Time
        {
            get { return date; }
            set { date = value; }
        }

        // Количество
        public double Count
        {
            get { return count; }
            set { count = value; }
        }

        // Идентификатор изделия
        public Guid IzdId
        {
            get { return izdId; }
            set { izdId = value; }
        }

        public override string ToString()
        {
            // Time is formatted with the current culture, followed by " -- " and the count.
            return Time.ToString() + " -- " + Count.ToString();
        }
    }

    /// <summary>
    /// Сравнение операций по времени начала
    /// </summary>
    public class OperItemsComparer : IComparer<OperItem>
    {
        /// <summary>
        /// Neither argument is checked for null, so a null x or y throws NullReferenceException.
        /// Equal start times return 0, and List.Sort may leave such items in any order.
        /// </summary>
        public int Compare(OperItem x, OperItem y)
        {
            return x.TimeStart.CompareTo(y.TimeStart);
        }
    }
}
