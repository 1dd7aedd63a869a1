/*
 * Builds a report either as a generated .drep document or as an Excel workbook, depending on the
 * template's file extension. CreateReport first makes a ReportDocument through
 * CreateReportDocument and GetReportDoc. For .drep it loads the template DocumentItem, trims its
 * pages, runs ReportGenerator between the report's before and after hooks, and serializes the
 * result into the document. For any other extension it starts Excel through COM and opens the
 * template workbook. The CreateHeader and CreateBody overloads fill the workbook's named ranges,
 * and the listed sheets are then copied into a new workbook, which is saved to the document's
 * file. Parallel EPPlus overloads fill an ExcelWorkbook through the same naming rules.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Calculation.Database;

using QuadeDor;
using QuadeDor.Items;
using System.IO;
using OfficeOpenXml;
using Microsoft.Office.Interop.Excel;
using Calculation.Editors;
using System.Runtime.InteropServices;
using Service;
using Calculation.Controls;
using System.Reflection;
using Reports.Plugin.Server;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;


namespace Reports.Plugin
{
  /// <summary>
  /// Holds no fields, so each call works only on the BaseReport passed in and on the DocEditor and
  /// ServiceManager singletons.
  /// </summary>
  public class ReportCreator
  {
    /// <summary>
    /// Returns the generated DocumentItem for a .drep template. It returns null after building an
    /// Excel workbook, and also when a .drep template yields no item. When show is true, only the
    /// .drep path opens the editor.
    /// </summary>
    public DocumentItem CreateReport(BaseReport report, bool show)
    {
      // создаем документ отчета
      ReportDocument doc = CreateReportDocument(report);
      // The report holds the new document from here on, in both branches.
      report.Document = doc;

      // если docname == .drep, то создаем его по шаблону и шаблону отчета
      string ext = string.Empty;
      // A null DocName leaves ext empty, which sends the report down the Excel branch.
      if (report.Template.DocName != null)
      {
        FileInfo fi = new FileInfo(report.Template.DocName);
        ext = fi.Extension;
      }
      if (ext == ".drep")
      {
        DocumentItem docItem = report.DocumentItem;

        // считаем шаблона отчета
        IxsafenStream s = new IxsafenStream();
        // An empty template stream skips loading, so docItem keeps whatever report.DocumentItem
        // already held.
        report.Template.CopyToStream(s);
        if (s.Length > 0)
        {
          DocumentItem template = DocumentItem.Load(s);

          if (template != null)
          {
            template.Tables = report.GetTables();
            template.MainTable = report.MainTable;

            // An empty VisiblePages list keeps every page. Otherwise each page whose Id is not
            // listed is removed before layout and generation.
            if (report.VisiblePages.Count > 0)
            {
              BaseItemsList pages = template.GetAllPages();
              foreach (BaseItem baseItem in pages)
              {
                if (!report.VisiblePages.Contains(baseItem.Id))
                  baseItem.Remove();
              }
            }

            // Layout is updated after pages are removed, so BeforeGenerateDocument and the
            // generator see the trimmed template.
            template.UpdateLayout();
            report.BeforeGenerateDocument(template);

            ReportGenerator generator = new ReportGenerator(report);
            docItem = generator.Generate(template);

            // The generated item gets the report's tables again, just as the template did, before
            // AfterGenerateDocument runs.
            docItem.Tables = report.GetTables();
            docItem.MainTable = report.MainTable;
            report.AfterGenerateDocument(docItem);


            report.DocumentItem = docItem;

            docItem.Name = doc.Name;
            docItem.ReportName = report.Template.Name;
            docItem.Reference.Object = report.MainObject;

            // GetFileName is called only after Name, ReportName and Reference are set, so it can
            // read them from docItem.
            docItem.FileName = report.GetFileName(docItem);

            IxsafenStream stream = new IxsafenStream();
            docItem.Save(stream);

            doc.CopyFromStream(stream);
            doc.ReportItem = docItem;
          }
        }

        // This also covers a docItem taken from report.DocumentItem when the template stream was
        // empty or did not load. That item is still saved into doc and returned.
        if (docItem != null)
        {

          report.DocumentItem = docItem;

          IxsafenStream stream = new IxsafenStream();
          docItem.Save(stream);
          doc.CopyFromStream(stream);
          doc.ReportItem = docItem;

          // Both flags passed to EditDoc are false here. Whether the editor opens depends only on
          // show.
          if (show)
            DocEditor.Instance.EditDoc(doc, false, false);
          return docItem;
        }
      }
      else
      {
        // targetInfo.File is the path the finished workbook is saved to at the end.
        // targetInfo.DocGuid is later passed to SaveDoc.
        DocEditorInfo targetInfo = DocEditor.Instance.ExtractDoc(doc, false, true);
        // Creates the COM class from this CLSID and casts it to Excel's Application interface.
        Type excelType = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));

        Microsoft.Office.Interop.Excel.Application application = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(excelType);
        // Alerts stay off during the build, so prompts such as the overwrite question from SaveAs
        // do not block it.
        application.DisplayAlerts = false;
        application.Visible = true;



        DocEditorInfo templateInfo = null;
        try
        {
          // The new workbook starts with a single blank sheet, which serves only as an anchor for
          // copying and is deleted once other sheets arrive.
          application.SheetsInNewWorkbook = 1;

          // добавляем новую книгу
          Microsoft.Office.Interop.Excel.Workbook workbook = application.Workbooks.Add(Type.Missing);

          // ------------ копируем шаблон ------
          ReportTemplate template = report.Template;
          ObjectBase mainObject = report.MainObject;

          // The template is extracted to a file so that Excel can open it by path. Its DocGuid is
          // closed both on success and in the catch block.
          templateInfo = DocEditor.Instance.ExtractDoc(template, false, false);

          Microsoft.Office.Interop.Excel.Workbook book = null;
          try
          {
            book = application.Workbooks.Open(templateInfo.File, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
          }
          catch
          {
            // Any failure to open the template is replaced by this message, so the original
            // exception is not passed on.
            throw (new Exception("Не удалось открыть файл шаблона отчета, возможно он уже открыт"));
          }

          application.Visible = true;



          // заполняем значениями реквизитов
          CreateHeader(book, report);

          // заполняем значениями из таблиц
          CreateBody(book, report);

          // Only the first sheet of the template is renamed after the main object. Any failure
          // here, including a main object that is not a Row, is ignored.
          if (mainObject != null)
          {
            try
            {
              string mainName = "";

              mainName = (mainObject as Row).Caption;
              // Captions over 28 characters are cut to 26 and padded with dots back to 28. A
              // 40-character caption becomes its first 26 characters plus "..". This keeps it
              // under Excel's 31-character sheet-name limit.
              if (mainName.Length > 28)
              {
                mainName = mainName.Substring(0, 26);
                mainName = mainName.PadRight(28, '.');
              }

              // Excel rejects an empty sheet name, so a single space is used instead.
              if (mainName == string.Empty)
                mainName = " ";

              (book.Sheets[1] as Worksheet).Name = mainName;
            }
            catch { }

          }




          // копируем страницы
          foreach (int pageIndex in report.InsertedSheets)
          {
            (book.Sheets[pageIndex] as Worksheet).Copy(Type.Missing, workbook.Sheets[workbook.Sheets.Count]);
          }

          // Passing 0 closes the template without saving. The filled values survive only in the
          // sheets copied into the new workbook.
          book.Close(0, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

          DocEditor.Instance.CloseDoc(templateInfo.DocGuid);

          // ------------ копируем шаблон ------

          if (workbook.Sheets.Count > 1)
            (workbook.Sheets[1] as Worksheet).Delete();

          (workbook.Sheets[1] as Worksheet).Activate();
          // Saves the assembled workbook to the target document's file in shared access mode.
          workbook.SaveAs(targetInfo.File, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlShared, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

          // Quit runs before DisplayAlerts is reset; when an error is thrown, Excel is quit in
          // the catch block instead.
          application.Quit();
          application.DisplayAlerts = true;

        }
        catch
        {
          // Quit can itself fail during cleanup. That failure is swallowed so the original
          // exception is the one rethrown.
          try
          {
            application.Quit();
          }
          catch { }
          // templateInfo is null when the failure came before extraction, so there is then no
          // template document to close.
          if (templateInfo != null)
            DocEditor.Instance.CloseDoc(templateInfo.DocGuid);
          application = null;
          // A bare throw keeps the original exception and stack trace.
          throw;
        }
        finally
        {
          // Only the local reference is dropped. The COM object is not released explicitly here.
          application = null;
        }

        ServiceManager.Instance.MainForm.UpdateStatus();
        // Runs only after Excel has quit successfully, and saves the editor document that owns the
        // file written by SaveAs.
        DocEditor.Instance.SaveDoc(targetInfo.DocGuid);
      }

      return null;
    }

    /// <summary>
    /// Creates a new ReportDocument from the active part's "Report" chapter on every call and
    /// stamps its CreationTime. The null check is always true, because doc is assigned null just
    /// above it.
    /// </summary>
    public static ReportDocument GetReportDoc()
    {
      ReportDocument doc = null;
      if (doc == null)
      {
        BaseChapter chapter = ServiceManager.Instance.ActivePart.FindChapter("Report");
        doc = chapter.CreateObject() as ReportDocument;
        doc.CreationTime = IxsafenDateTime.CurrentTime;
      }

      return doc;
    }

    /// <summary>
    /// Names the document and derives its DocName file name: the .drep extension is kept and every
    /// other template type becomes .xlsx.
    /// </summary>
    private ReportDocument CreateReportDocument(BaseReport report)
    {
      ReportDocument doc = GetReportDoc();

      // Only an exactly empty DocumentName falls back to the template's DocCaption.
      if (report.DocumentName == string.Empty)
        doc.Name = report.Template.DocCaption;
      else
        doc.Name = report.DocumentName;


      // смотрим на установку документа. если это drep - то так и записываем имя. иначе - xlsx
      string ext = string.Empty;
      if (report.Template.DocName != null)
      {
        FileInfo fi = new FileInfo(report.Template.DocName);
        ext = fi.Extension;
      }
      // Any other extension, or none, is mapped to .xlsx. A template "rep.xls" therefore gives a
      // DocName ending in ".xlsx".
      if (ext != ".drep")
      {
        ext = ".xlsx";
      }


      // Invalid path and file-name characters become underscores. The name "Q1/Q2" with extension
      // .xlsx becomes "Q1_Q2.xlsx".
      string name = doc.Name + ext;
      foreach (char invalidChar in Path.GetInvalidPathChars())
      {
        name = name.Replace(invalidChar, '_');
      }

      foreach (char invalidChar in Path.GetInvalidFileNameChars())
      {
        name = name.Replace(invalidChar, '_');
      }

      doc.DocName = name;

      return doc;
    }

    #region Работа с шаблоном Excel
    /// <summary>
    /// Looks for worksheet-scoped names first, on each sheet in order, then at workbook level. Any
    /// exception during the search yields null, the same as a missing name.
    /// </summary>
    private ExcelNamedRange GetName(ExcelWorkbook book, string name)
    {
      try
      {
        foreach (ExcelWorksheet ws in book.Worksheets)
        {
          if (ws.Names.ContainsKey(name))
          {
            ExcelNamedRange namedRange = ws.Names[name];
            if (namedRange != null)
              return namedRange;
          }
        }

        if (book.Names.ContainsKey(name))
          return book.Names[name];

        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Lists only workbook-level names. Names scoped to a worksheet are not included.
    /// </summary>
    private List<string> GetNames(ExcelWorkbook book)
    {
      List<string> names = new List<string>();
      foreach (ExcelNamedRange range in book.Names)
      {
        names.Add(range.Name);
      }

      return names;
    }

    /// <summary>
    /// Uses the main object's properties only when there is no MainTable. Otherwise it uses the
    /// first row of MainTable. In both cases a value goes to the named range that matches the
    /// property or column name, and names that do not exist are skipped.
    /// </summary>
    private void CreateHeader(ExcelWorkbook book, BaseReport report)
    {
      // заполняем значения реквизитов
      if (report.MainObject != null && report.MainTable == null)
      {
        foreach (PropertyTemplate propertyTemplate in (report.MainObject as IElementWithProperties).PropertiesTemplates)
        {
          ExcelNamedRange nameRange = GetName(book, propertyTemplate.Name);
          if (nameRange != null)
            nameRange.Value = (report.MainObject as IElementWithProperties)[propertyTemplate.Name];
        }
      }

      // заполняем значения из таблиц
      if (report.MainTable != null)
      {
        for (int i = 0; i < report.MainTable.Columns.Count; i++)
        {
          TableColumn column = report.MainTable.Columns[i];
          // Reads row 0 with no check on the row count.
          TableCell cell = report.MainTable.Rows[0][i];

          ExcelNamedRange nameRange = GetName(book, column.Name);
          if (nameRange != null)
            nameRange.Value = cell.Value;
        }
      }
    }

    /// <summary>
    /// Each '-' becomes '_', so the 36-character GUID string keeps its length.
    /// </summary>
    private string GetObjectId(Guid objectId)
    {
      string id = objectId.ToString();
      id = id.Replace('-', '_');

      return id;
    }

    /// <summary>
    /// Returns the rows the given range spans, from column 0 to column 200 of its worksheet.
    /// </summary>
    private ExcelRange GetRowRange(ExcelRange range)
    {
      return range.Worksheet.Cells[range.Start.Row, 0, range.End.Row, 200];
    }

    /// <summary>
    /// Fills the first worksheet from report.Objects when the report has no tables, and from
    /// report.Tables otherwise. Each dictionary key is the name of a template row range. Value
    /// cells are named key + "_" + property or column name.
    /// </summary>
    private void CreateBody(ExcelWorkbook book, BaseReport report)
    {
      ExcelWorksheet ws = book.Worksheets[1];
      List<string> names = GetNames(book);

      // With no tables, each key of report.Objects names a one-row template range, and each object
      // in its list adds one filled copy of that row.
      if (report.Tables.Count == 0)
      {
        #region Decode Property

        #region условия, когда требуется вывести одну БЕ документа для одного диапазона
        foreach (KeyValuePair<string, DBObjectList> pair in report.Objects)
        {
          string rangeName = pair.Key;

          foreach (DBObject obj in pair.Value)
          {
            Dictionary<string, Point> points = new Dictionary<string, Point>();

            // Для обьекта. Если он ссылка
            foreach (PropertyTemplate propTemplate in (obj as IElementWithProperties).PropertiesTemplates)
            {
              // A key "Items" and a property "Price" look up the named range "Items_Price".
              string propName = rangeName + "_" + propTemplate.Name;

              ExcelNamedRange valueRange = GetName(book, propName);
              if (valueRange != null)
              {
                valueRange.Value = (obj as IElementWithProperties)[propTemplate.Name];
                // Dictionary.Add throws on a repeated key. A name that matches both the object and
                // its link's child row would reach Add twice.
                points.Add(valueRange.Name, new Point(valueRange.Start.Column, valueRange.Start.Row));
              }
            }

            // For a link, properties of its ChildRow are also written, through the same naming
            // rule.
            if (obj is Link)
            {
              foreach (PropertyTemplate propTemplate in ((obj as Link).ChildRow as IElementWithProperties).PropertiesTemplates)
              {
                string propName = rangeName + "_" + propTemplate.Name;

                ExcelNamedRange valueRange = GetName(book, propName);
                if (valueRange != null)
                {
                  valueRange.Value = ((obj as Link).ChildRow as IElementWithProperties)[propTemplate.Name];
                  points.Add(valueRange.Name, new Point(valueRange.Start.Column, valueRange.Start.Row));
                }
              }
            }

            {
              string name = rangeName;
              ExcelNamedRange nameRange = GetName(book, name);

              // GetName's null result is not checked here, so a key with no matching named range
              // fails at this point.
              points.Add(nameRange.Name, new Point(nameRange.Start.Column, nameRange.Start.Row));
              nameRange.Worksheet.InsertRow(nameRange.Start.Row, 1, 1);
              ExcelRangeBase newRange = nameRange.Offset(1, 0);
              nameRange.Copy(newRange);
            }
          }

          // After all objects are written, the row at the template range's start is deleted.
          ExcelNamedRange movement = GetName(book, rangeName);
          if (movement != null)
            ws.DeleteRow(movement.Start.Row, 1);

        }
        #endregion

        #endregion
      }
      else
      {
        if (report.Tables != null)
        {
          {
            foreach (KeyValuePair<string, Table> pair in report.Tables)
            {
              string rangeName = pair.Key;
              // An empty key has no range to fill and is skipped.
              if (rangeName == string.Empty)
                continue;

              Table table = pair.Value;
              int rowIndex = -1;
              foreach (TableRow row in pair.Value)
              {
                rowIndex++;

                Dictionary<string, Point> points = new Dictionary<string, Point>();

                string name = rangeName;
                ExcelNamedRange nameRange = GetName(book, name);

                for (int i = 0; i < row.Table.Columns.Count; i++)
                {
                  TableCell cell = row[i];
                  object value = cell.Value;
                  string columnName = row.Table.Columns[i].Name;

                  string propName = rangeName + "_" + columnName;

                  ExcelNamedRange valueRange = GetName(book, propName);
                  if (valueRange != null)
                  {
                    ExcelRangeBase valueRangeBase = valueRange;


                    // Without InsertTable, rows are written downward from the named cell. Row
                    // index 2 of a cell named at row 10 goes to row 12, and no rows are inserted.
                    if (!table.InsertTable)
                    {
                      valueRangeBase = valueRangeBase.Worksheet.Cells[valueRangeBase.Start.Row + rowIndex, valueRangeBase.Start.Column];
                    }

                    if (cell.BackColor != Color.Empty)
                      valueRangeBase.Style.Fill.BackgroundColor.SetColor(cell.BackColor);
                    if (cell.ForeColor != Color.Empty)
                      valueRangeBase.Style.Font.Color.SetColor(cell.ForeColor);
                    if (cell.Bold != null)
                      valueRangeBase.Style.Font.Bold = cell.Bold.Value;
                    if (cell.Italic != null)
                      valueRangeBase.Style.Font.Italic = cell.Italic.Value;
                    if (cell.Underline != null)
                      valueRangeBase.Style.Font.UnderLine = cell.Underline.Value;
                    if (cell.Size != 0 && cell.Size != int.MinValue)
                      valueRangeBase.Style.Font.Size = cell.Size.Value;
                    // A split row writes only its first column, with wrapping off on that cell,
                    // before the row range is merged.
                    if (row.Split)
                      valueRangeBase.Style.WrapText = false;

                    valueRangeBase.Value = value;

                    points.Add(valueRange.Name, new Point(valueRangeBase.Start.Column, valueRangeBase.Start.Row));
                  }

                  // For a split row the column loop stops after column 0, so later columns are
                  // never written.
                  if (i == 0 && row.Split)
                  {
                    break;
                  }
                }

                if (nameRange != null)
                {
                  points.Add(nameRange.Name, new Point(nameRange.Start.Column, nameRange.Start.Row));

                  Rectangle range = new Rectangle(nameRange.Start.Column, nameRange.Start.Row, nameRange.End.Column, nameRange.End.Row);

                  // With InsertTable, a copy of the template row is inserted and filled for each
                  // table row.
                  if (table.InsertTable)
                  {
                    nameRange.Worksheet.InsertRow(nameRange.Start.Row, 1, 1);
                    ExcelRangeBase newRange = nameRange.Offset(1, 0);
                    nameRange.Copy(newRange);
                  }
                  ExcelRangeBase newNameRange = ws.Cells[range.Y, range.X, range.Bottom, range.Right];
                  if (row.Split)
                  {
                    newNameRange.Merge = true;
                    newNameRange.Style.WrapText = true;
                  }
                  if (row.BackColor != Color.Empty)
                    newNameRange.Style.Fill.BackgroundColor.SetColor(row.BackColor);
                  if (row.ForeColor != Color.Empty)
                    newNameRange.Style.Font.Color.SetColor(row.ForeColor);
                }
              }

              // The template row is deleted after every table, whether or not InsertTable is set.
              ExcelNamedRange range1 = GetName(book, rangeName);
              if (range1 != null)
                ws.DeleteRow(range1.Start.Row, 1);
            }
          }
        }
      }
    }


    /// <summary>
    /// Interop counterpart of the EPPlus CreateBody. The key layout is the same, but rows are
    /// copied through Excel's clipboard Insert. The leftover template row is deleted only for
    /// inserting tables and for the objects mode.
    /// </summary>
    private void CreateBody(Microsoft.Office.Interop.Excel.Workbook book, BaseReport report)
    {
      // Starts from the active sheet. In the tables mode it is replaced by the sheet of each named
      // range before any formatting.
      Worksheet ws = book.ActiveSheet as Worksheet;
      List<string> names = GetNames(book);

      // With no tables, each key of report.Objects names a template row, and each object in its
      // list adds one filled copy of that row.
      if (report.Tables.Count == 0)
      {
        #region Decode Property

        #region условия, когда требуется вывести одну БЕ документа для одного диапазона
        foreach (KeyValuePair<string, DBObjectList> pair in report.Objects)
        {
          string rangeName = pair.Key;

          foreach (DBObject obj in pair.Value)
          {
            Dictionary<string, Point> points = new Dictionary<string, Point>();

            // Для обьекта. Если он ссылка
            foreach (PropertyTemplate propTemplate in (obj as IElementWithProperties).PropertiesTemplates)
            {
              string propName = rangeName + "_" + propTemplate.Name;

              // GetName returns null for a missing name, so properties without a matching range
              // are skipped.
              Name valueName = GetName(book, propName);
              if (valueName != null)
              {
                Microsoft.Office.Interop.Excel.Range valueRange = valueName.RefersToRange;
                valueRange.Value2 = (obj as IElementWithProperties)[propTemplate.Name];
                points.Add(valueName.Name, new Point(valueRange.Column, valueRange.Row));
              }
            }

            // For a link, its ChildRow properties are written to cells named by the same key + "_"
            // + property rule.
            if (obj is Link)
            {
              foreach (PropertyTemplate propTemplate in ((obj as Link).ChildRow as IElementWithProperties).PropertiesTemplates)
              {
                string propName = rangeName + "_" + propTemplate.Name;

                Name valueName = GetName(book, propName);
                if (valueName != null)
                {
                  Microsoft.Office.Interop.Excel.Range valueRange = valueName.RefersToRange;
                  valueRange.Value2 = ((obj as Link).ChildRow as IElementWithProperties)[propTemplate.Name];
                  points.Add(valueName.Name, new Point(valueRange.Column, valueRange.Row));
                }
              }
            }

            {
              string name = rangeName;
              // GetName returns null for a missing name, and the object is then skipped.
              Name nameName = GetName(book, name);
              if (nameName == null)
                continue;
              Microsoft.Office.Interop.Excel.Range nameRange = nameName.RefersToRange;

              points.Add(nameName.Name, new Point(nameRange.Column, nameRange.Row));
              // The whole row is copied and inserted at its own position, pushing the filled
              // template row down. The named range moves down with it, so the next object fills
              // the same name and each copy stays above it in order.
              nameRange = nameRange.EntireRow;
              nameRange.Copy(Type.Missing);

              nameRange.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);

              foreach (KeyValuePair<string, Point> point in points)
              {
                Point p = point.Value;
                Microsoft.Office.Interop.Excel.Range pointRange = (Microsoft.Office.Interop.Excel.Range)nameRange.Worksheet.Cells[p.Y, p.X];
              }

            }
          }


          // Deletes the leftover template row below the copies once the key's objects are done.
          Microsoft.Office.Interop.Excel.Range movement = GetNameRange(book, rangeName);
          if (movement != null)
            movement.EntireRow.Delete(XlDeleteShiftDirection.xlShiftUp);

        }
        #endregion

        #endregion
      }
      else
      {
        if (report.Tables != null)
        {
          {
            foreach (KeyValuePair<string, Table> pair in report.Tables)
            {
              string rangeName = pair.Key;
              if (rangeName == string.Empty)
                continue;

              Table table = pair.Value;
              int rowIndex = -1;
              foreach (TableRow row in pair.Value)
              {
                rowIndex++;

                Dictionary<string, Point> points = new Dictionary<string, Point>();

                string name = rangeName;
                Name nameName = GetName(book, name);
                Microsoft.Office.Interop.Excel.Range nameRange = null;

                // A row with no matching row range still has its values written. Only the copy and
                // formatting step below is skipped.
                if (nameName != null)
                {
                  nameRange = nameName.RefersToRange;
                }

                for (int i = 0; i < row.Table.Columns.Count; i++)
                {
                  TableCell cell = row[i];
                  object value = cell.Value;
                  string columnName = row.Table.Columns[i].Name;

                  string propName = rangeName + "_" + columnName;

                  // Falls back to the bare column name when no key-prefixed name exists. A table
                  // "Items" with column "Price" tries "Items_Price", then "Price".
                  Name valueName = GetName(book, propName);
                  if (valueName == null)
                  {
                    valueName = GetName(book, columnName);
                  }
                  if (valueName != null)
                  {
                    Microsoft.Office.Interop.Excel.Range valueRange = valueName.RefersToRange;


                    // Without InsertTable, values go rowIndex rows below the named cell, and the
                    // template rows are written over in place.
                    if (!table.InsertTable)
                    {
                      valueRange = valueRange.Worksheet.Cells[valueRange.Row + rowIndex, valueRange.Column] as Microsoft.Office.Interop.Excel.Range;
                    }

                    // Cells with no back color are given no fill.
                    if (cell.BackColor != Color.Empty)
                      valueRange.Interior.Color = ColorTranslator.ToOle(cell.BackColor);
                    else
                      valueRange.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;

                    if (cell.ForeColor != Color.Empty)
                      valueRange.Font.Color = ColorTranslator.ToOle(cell.ForeColor);
                    if (cell.Bold != null)
                      valueRange.Font.Bold = cell.Bold.Value;
                    if (cell.Italic != null)
                      valueRange.Font.Italic = cell.Italic.Value;
                    if (cell.Underline != null)
                      valueRange.Font.Underline = cell.Underline.Value;
                    // Sizes of 0 or int.MinValue leave the template's font size unchanged.
                    if (cell.Size != 0 && cell.Size != int.MinValue)
                      valueRange.Font.Size = cell.Size;
                    // A split row writes only its first column, with wrapping off on that cell,
                    // before the row range is merged.
                    if (row.Split)
                      valueRange.WrapText = false;

                    valueRange.Value2 = value;

                    points.Add(valueName.Name, new Point(valueRange.Column, valueRange.Row));
                  }

                  // For a split row the column loop stops after column 0, so later columns are
                  // never written.
                  if (i == 0 && row.Split)
                  {
                    break;
                  }
                }

                if (nameRange != null)
                {
                  points.Add(nameName.Name, new Point(nameRange.Column, nameRange.Row));

                  // Coordinates in rec refer to the named range's own sheet, so ws is switched to
                  // it before the range is built.
                  ws = nameRange.Worksheet;

                  // Width and height are counts minus one, so Right and Bottom land on the last
                  // cell. A range B5:E5 gives X=2, Y=5, width 3, height 0, Right 5, Bottom 5,
                  // which is B5:E5 again. Without InsertTable, Y moves down by rowIndex.
                  Rectangle rec = new Rectangle(nameRange.Column, nameRange.Row + (table.InsertTable ? 0 : rowIndex), nameRange.Columns.Count - 1, nameRange.Rows.Count - 1);

                  if (table.InsertTable)
                  {
                    nameRange = nameRange.EntireRow;
                    nameRange.Copy(Type.Missing);

                    // Inserting the copied row at the template row shifts the filled row and its
                    // name down. The copy left at rec's position is the row just written, so the
                    // merge and colors below apply to it.
                    nameRange.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                  }

                  Microsoft.Office.Interop.Excel.Range newNameRange = ws.Range[ws.Cells[rec.Y, rec.X], ws.Cells[rec.Bottom, rec.Right]];
                  // Select works only on the active sheet, so the sheet is activated first.
                  ws.Activate();
                  newNameRange.Select();
                  // A split row is merged across the whole named width with wrapping on, so its
                  // single value spans the row.
                  if (row.Split)
                  {
                    newNameRange.Merge();
                    newNameRange.WrapText = true;
                  }
                  if (row.BackColor != Color.Empty)
                    newNameRange.Interior.Color = ColorTranslator.ToOle(row.BackColor);
                  if (row.ForeColor != Color.Empty)
                    newNameRange.Font.Color = ColorTranslator.ToOle(row.ForeColor);
                }
              }

              // For an inserting table the leftover template row is deleted after all its rows are written.
              Microsoft.Office.Interop.Excel.Range range1 = GetNameRange(book, rangeName);
              if (range1 != null && table.InsertTable)
                range1.EntireRow.Delete(XlDeleteShiftDirection.xlShiftUp);
            }
          }
        }
      }
    }

    /// <summary>
    /// The Names collection is indexed from 1, so the loop runs from 1 through Count.
    /// </summary>
    private List<string> GetNames(Microsoft.Office.Interop.Excel.Workbook book)
    {
      List<string> names = new List<string>();
      for (int i = 1; i <= book.Names.Count; i++)
      {
        names.Add(book.Names.Item(i).Name);
      }

      return names;
    }

    /// <summary>
    /// Same rules as the EPPlus CreateHeader, except that MainTable is read only when it has at
    /// least one row.
    /// </summary>
    private void CreateHeader(Microsoft.Office.Interop.Excel.Workbook book, BaseReport report)
    {

      // заполняем значения реквизитов
      if (report.MainObject != null && report.MainTable == null)
      {
        foreach (PropertyTemplate propertyTemplate in (report.MainObject as IElementWithProperties).PropertiesTemplates)
        {
          Name nameName = GetName(book, propertyTemplate.Name);
          if (nameName != null)
            nameName.RefersToRange.Value2 = (report.MainObject as IElementWithProperties)[propertyTemplate.Name];
        }
      }

      // заполняем значения из таблиц
      if (report.MainTable != null && report.MainTable.Rows.Count > 0)
      {
        // Only the first row of MainTable is used. Each column's value goes to the name equal to
        // the column name.
        for (int i = 0; i < report.MainTable.Columns.Count; i++)
        {
          TableColumn column = report.MainTable.Columns[i];
          TableCell cell = report.MainTable.Rows[0][i];

          Name nameName = GetName(book, column.Name);
          if (nameName != null)
            nameName.RefersToRange.Value2 = cell.Value;
        }
      }
    }

    /// <summary>
    /// Any failure of the lookup, including a name that does not exist, yields null.
    /// </summary>
    private Name GetName(Microsoft.Office.Interop.Excel.Workbook book, string name)
    {
      try
      {
        return book.Names.Item(name);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Returns null when the name is missing, and also when reading RefersToRange fails, as it does
    /// for a name that does not refer to cells.
    /// </summary>
    private Microsoft.Office.Interop.Excel.Range GetNameRange(Microsoft.Office.Interop.Excel.Workbook book, string name)
    {
      Name range = GetName(book, name);
      if (range != null)
      {
        try
        {
          return range.RefersToRange;
        }
        catch
        {
          return null;
        }
      }
      else
        return null;
    }

    #endregion
  }
}
