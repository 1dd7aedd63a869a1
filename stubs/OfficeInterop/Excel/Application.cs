// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM interop): the COM interfaces the code names, called members
// only. No Excel runs here: Application is created through Excel's COM class, which exists only where Excel is installed.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlThick = 4, xlMedium = -4138 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119, xlLineStyleNone = -4142 }
    public enum XlHAlign { xlHAlignRight = -4152, xlHAlignLeft = -4131, xlHAlignCenter = -4108, xlHAlignGeneral = 1 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }
    public enum XlDeleteShiftDirection { xlShiftToLeft = -4159, xlShiftUp = -4162 }
    public enum XlInsertShiftDirection { xlShiftToRight = -4161, xlShiftDown = -4121 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlWindowView { xlNormalView = 1, xlPageBreakPreview = 2, xlPageLayoutView = 3 }
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlFindLookIn { xlFormulas = -4123, xlValues = -4163 }
    public enum XlColorIndex { xlColorIndexNone = -4142 }

    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        int SheetsInNewWorkbook { get; set; }
        Workbooks Workbooks { get; }
        object ActiveSheet { get; }
        object Selection { get; }
        Range ActiveCell { get; }
        Window ActiveWindow { get; }
        CellFormat FindFormat { get; set; }
        double StandardFontSize { get; }
        string StandardFont { get; }
        void Quit();
    }

    [ComImport, Guid("00024500-0000-0000-C000-000000000046")]
    public class ApplicationClass
    {
    }

    public interface Window
    {
        XlWindowView View { get; set; }
    }

    public interface CellFormat
    {
        Interior Interior { get; }
        dynamic MergeCells { get; set; }
        void Clear();
    }

    public interface Workbooks : IEnumerable
    {
        Workbook Add(object Template);
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
        Names Names { get; }
        object ActiveSheet { get; }
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range UsedRange { get; }
    }

    public interface Worksheet : _Worksheet
    {
        Range Cells { get; }
        Names Names { get; }
        PageSetup PageSetup { get; }
        Range this[object Cell1, object Cell2] { get; }
        Range get_Range(object Cell1, object Cell2);
        Range Range { get; }
        void Copy(object Before, object After);
        void Delete();
        void Activate();
    }

    public interface PageSetup
    {
        string PrintArea { get; set; }
        object Zoom { get; set; }
        double LeftMargin { get; set; }
        double RightMargin { get; set; }
        double TopMargin { get; set; }
        double BottomMargin { get; set; }
    }

    public interface Names : IEnumerable
    {
        int Count { get; }
        Name Item(object Index, object IndexLocal = null, object RefersTo = null);
        Name Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category,
            object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local);
    }

    public interface Name
    {
        string Name { get; set; }
        Range RefersToRange { get; }
        void Delete();
    }

    public interface Range : IEnumerable
    {
        Range Columns { get; }
        Range Rows { get; }
        Range Cells { get; }
        int Column { get; }
        int Row { get; }
        int Count { get; }
        object Value2 { get; set; }
        object Value { get; set; }
        object Text { get; }
        object Left { get; }
        object Top { get; }
        object Width { get; }
        object Height { get; }
        dynamic MergeCells { get; set; }
        Range MergeArea { get; }
        dynamic WrapText { get; set; }
        object HorizontalAlignment { get; set; }
        object VerticalAlignment { get; set; }
        Font Font { get; }
        Interior Interior { get; }
        Borders Borders { get; }
        Worksheet Worksheet { get; }
        object Name { get; set; }
        Range EntireRow { get; }
        Range this[object RowIndex, object ColumnIndex] { get; }
        object get_Value(object RangeValueDataType);
        object ClearContents();
        object Activate();
        object Select();
        void Merge(object Across = null);
        Range Find(object What, object After, object LookIn, object LookAt, object SearchOrder, XlSearchDirection SearchDirection,
            object MatchCase, object MatchByte, object SearchFormat);
        object Delete(object Shift);
        object Insert(object Shift, object CopyOrigin);
        object Copy(object Destination);
    }

    public interface Font
    {
        object Name { get; set; }
        object Size { get; set; }
        object Bold { get; set; }
        object Italic { get; set; }
        object Underline { get; set; }
        object Strikethrough { get; set; }
        object Color { get; set; }
    }

    public interface Interior
    {
        object Color { get; set; }
        object ColorIndex { get; set; }
    }

    public interface Borders
    {
        Border this[XlBordersIndex Index] { get; }
    }

    public interface Border
    {
        object Weight { get; set; }
        object LineStyle { get; set; }
        object Color { get; set; }
    }
}
