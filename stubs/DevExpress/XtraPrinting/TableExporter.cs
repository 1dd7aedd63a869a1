// Part of the DevExpress stand-in (no DevExpress counterpart): writes the rows of a grid or tree list to an xlsx file through EPPlus, or as text lines for printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DevExpress.Export;
using DevExpress.Utils;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace DevExpress.XtraPrinting
{
    internal static class TableExporter
    {
        public static void ExportToXlsx(ITableSource source, string path, XlsxExportOptionsEx options)
        {
            options = options ?? new XlsxExportOptionsEx();
            string[] captions = source.GetColumnCaptions();
            string[] fields = source.GetColumnFieldNames();
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(options.SheetName);
                for (int c = 0; c < captions.Length; c++)
                {
                    sheet.Cells[1, c + 1].Value = captions[c];
                    sheet.Cells[1, c + 1].Style.Font.Bold = true;
                }
                int r = 2;
                foreach (KeyValuePair<int, object[]> row in source.GetRows(options.TextExportMode == TextExportMode.Text))
                {
                    for (int c = 0; c < fields.Length && c < row.Value.Length; c++)
                    {
                        CustomizeCellEventArgs e = new CustomizeCellEventArgs(row.Key, fields[c], row.Value[c]);
                        options.RaiseCustomizeCell(e);
                        ExcelRange cell = sheet.Cells[r, c + 1];
                        object value = e.Value is DBNull ? null : e.Value;
                        cell.Value = value is string || value == null || value is DateTime || value is bool || value is TimeSpan || IsNumber(value) ? value : value.ToString();
                        if (!e.Formatting.BackColor.IsEmpty)
                        {
                            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            cell.Style.Fill.BackgroundColor.SetColor(e.Formatting.BackColor);
                        }
                        if (!e.Formatting.ForeColor.IsEmpty) cell.Style.Font.Color.SetColor(e.Formatting.ForeColor);
                        if (!string.IsNullOrEmpty(e.Formatting.FormatString)) cell.Style.Numberformat.Format = e.Formatting.FormatString;
                        else if (value is DateTime) cell.Style.Numberformat.Format = "dd.MM.yyyy HH:mm";
                    }
                    r++;
                }
                if (sheet.Dimension != null) sheet.Cells[sheet.Dimension.Address].AutoFitColumns();
                package.SaveAs(new FileInfo(path));
            }
        }

        // The rows as text lines for printing: the captions first.
        public static List<string[]> GetTextTable(ITableSource source)
        {
            List<string[]> table = new List<string[]> { source.GetColumnCaptions() };
            foreach (KeyValuePair<int, object[]> row in source.GetRows(true))
            {
                string[] texts = new string[row.Value.Length];
                for (int i = 0; i < texts.Length; i++) texts[i] = Convert.ToString(row.Value[i]);
                table.Add(texts);
            }
            return table;
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal;
        }
    }
}
