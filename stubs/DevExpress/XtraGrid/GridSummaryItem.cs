// Stands in for DevExpress.XtraGrid.GridSummaryItem: a total of a column's values (sum, count...).
using System.Linq;
using DevExpress.Data;

namespace DevExpress.XtraGrid
{
    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }

        public string FieldName { get; set; }

        public string DisplayFormat { get; set; } = string.Empty;

        public object Tag { get; set; }

        // The total of the values, shown with DisplayFormat.
        internal string GetDisplayText(System.Collections.Generic.IEnumerable<object> values)
        {
            object total = Calculate(values);
            return string.IsNullOrEmpty(DisplayFormat) ? System.Convert.ToString(total, Format) : string.Format(Format, DisplayFormat, total);
        }

        internal object Calculate(System.Collections.Generic.IEnumerable<object> values)
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            foreach (object v in values) if (v != null && !(v is System.DBNull)) list.Add(v);
            switch (SummaryType)
            {
                case SummaryItemType.Count: return list.Count;
                case SummaryItemType.Sum: return Sum(list);
                case SummaryItemType.Average: return list.Count == 0 ? (object)null : Sum(list) / list.Count;
                case SummaryItemType.Min: return list.Count == 0 ? null : list.Min();
                case SummaryItemType.Max: return list.Count == 0 ? null : list.Max();
                default: return null;
            }
        }

        private static decimal Sum(System.Collections.Generic.List<object> values)
        {
            decimal sum = 0;
            foreach (object v in values) if (v is System.IConvertible) sum += System.Convert.ToDecimal(v);
            return sum;
        }

        public System.IFormatProvider Format { get; set; }
    }
}
