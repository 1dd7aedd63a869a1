// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM interop): the COM interfaces the code names, called members
// only. No Excel runs here, so nothing implements them; the spreadsheet work is done with EPPlus.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlRangeValueDataType
    {
        xlRangeValueDefault = 10
    }

    public interface Application
    {
        bool DisplayAlerts { get; set; }
        void Quit();
    }

    public interface Workbook
    {
        object ActiveSheet { get; }
    }

    public interface Worksheet : _Worksheet
    {
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range UsedRange { get; }
    }

    public interface Range : IEnumerable
    {
        Range Columns { get; }
        Range Rows { get; }
        Range Cells { get; }
        int Column { get; }
        object Value2 { get; set; }
        Range this[object RowIndex, object ColumnIndex] { get; }
        object get_Value(object RangeValueDataType);
        object ClearContents();
    }
}
