/*
 * Imports rows from an Excel workbook into the data type (chapter) chosen in the editor at the top
 * of this dialog. Choosing a file in bName_ButtonClick opens the workbook through EPPlus in
 * FillFieldsGrid. That method keeps the workbook, its worksheet at index 1 and a table built from
 * that sheet in fields. It then fills a mapping grid with one row per sheet column, where the user
 * pairs columns with chapter properties and marks one key. Closing with OK runs the key check in
 * OnFormClosing, and then OnClosed calls Import, which either hands every sheet to the chapter's
 * ImportFromExcel script or creates and updates objects row by row, matching them on the key
 * property.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;
using Calculation.Service;
using DevExpress.XtraEditors.Controls;
using Controls.Dialogs;
using Calculation.BaseControls;
using OfficeOpenXml;


namespace Excel.Plugin
{
    /// <summary>
    /// Dialog built on OKCancelDialog; its controls sit in the inherited panel1, above the
    /// inherited okCancelBar.
    /// </summary>
    class ImportForm : OKCancelDialog
    {
        /// <summary>
        /// Holds the chosen file path; FillFieldsGrid opens whatever text it holds, so it must be a
        /// readable workbook path by then.
        /// </summary>
        internal Calculation.BaseControls.IxsafenTextBox bName;
        private Calculation.BaseControls.IxsafenLabel alnezaLabel2;
        private System.ComponentModel.IContainer components;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        /// <summary>
        /// Chapter picker; SelectedChapter and SelectedChapterElement read through it, and a
        /// chapter must be chosen before a file can be picked.
        /// </summary>
        internal Calculation.Controls.SelectChapterEditor ixsafenTextBox1;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel2;
        /// <summary>
        /// Mapping grid whose rows come from the in-memory chapter built in FillFieldsGrid; its
        /// visibility also selects the import path used on OK.
        /// </summary>
        private Calculation.Controls.IxsafenDataGridView pdgvFields;
        /// <summary>
        /// First data row number; Import skips table rows counted below this value, and it is reset
        /// to 2 whenever a file is chosen.
        /// </summary>
        internal Calculation.BaseControls.IxsafenTextBox tbFirstStringNum;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel3;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Set when FillFieldsGrid opens a file; Import reads book on the script path and
        /// excelWorksheet on the mapping path, so both stay null until a file has been opened.
        /// </summary>
        private ExcelWorkbook book = null;
        private ExcelWorksheet excelWorksheet = null;
        /// <summary>
        /// Table of the first sheet used only to list columns in the grid; Import builds its own
        /// local table instead.
        /// </summary>
        private System.Data.DataTable dt = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ImportForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportForm));
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.bName = new Calculation.BaseControls.IxsafenTextBox();
            this.alnezaLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenTextBox1 = new Calculation.Controls.SelectChapterEditor();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel3 = new Calculation.BaseControls.IxsafenLabel();
            this.tbFirstStringNum = new Calculation.BaseControls.IxsafenTextBox();
            this.pdgvFields = new Calculation.Controls.IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFirstStringNum.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pdgvFields)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbFirstStringNum);
            this.panel1.Controls.Add(this.ixsafenLabel3);
            this.panel1.Controls.Add(this.ixsafenLabel2);
            this.panel1.Controls.Add(this.pdgvFields);
            this.panel1.Controls.Add(this.ixsafenLabel1);
            this.panel1.Controls.Add(this.ixsafenTextBox1);
            this.panel1.Controls.Add(this.alnezaLabel2);
            this.panel1.Controls.Add(this.bName);
            this.panel1.Size = new System.Drawing.Size(836, 609);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 609);
            this.okCancelBar.Size = new System.Drawing.Size(836, 49);
            // 
            // bName
            // 
            this.bName.Location = new System.Drawing.Point(12, 82);
            this.bName.Name = "bName";
            this.bName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.bName.Size = new System.Drawing.Size(811, 20);
            this.bName.TabIndex = 0;
            this.bName.ButtonClick += new ButtonPressedEventHandler(bName_ButtonClick);
            // 
            // alnezaLabel2
            // 
            this.alnezaLabel2.Location = new System.Drawing.Point(12, 61);
            this.alnezaLabel2.Name = "alnezaLabel2";
            this.alnezaLabel2.Size = new System.Drawing.Size(54, 13);
            this.alnezaLabel2.TabIndex = 3;
            this.alnezaLabel2.Text = "Имя файла";
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(12, 12);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(60, 13);
            this.ixsafenLabel1.TabIndex = 5;
            this.ixsafenLabel1.Text = "Тип данных";
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.EditValue = "";
            this.ixsafenTextBox1.Location = new System.Drawing.Point(12, 33);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.SelectedChapter = null;
            this.ixsafenTextBox1.Size = new System.Drawing.Size(811, 20);
            this.ixsafenTextBox1.TabIndex = 4;
            // 
            // ixsafenLabel2
            // 
            this.ixsafenLabel2.Location = new System.Drawing.Point(12, 161);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(25, 13);
            this.ixsafenLabel2.TabIndex = 7;
            this.ixsafenLabel2.Text = "Поля";
            // 
            // ixsafenLabel3
            // 
            this.ixsafenLabel3.Location = new System.Drawing.Point(12, 133);
            this.ixsafenLabel3.Name = "ixsafenLabel3";
            this.ixsafenLabel3.Size = new System.Drawing.Size(150, 13);
            this.ixsafenLabel3.TabIndex = 8;
            this.ixsafenLabel3.Text = "Номер первой строки данных";
            // 
            // tbFirstStringNum
            // 
            this.tbFirstStringNum.EditValue = "";
            this.tbFirstStringNum.Location = new System.Drawing.Point(172, 129);
            this.tbFirstStringNum.Name = "tbFirstStringNum";
            this.tbFirstStringNum.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.tbFirstStringNum.Size = new System.Drawing.Size(84, 20);
            this.tbFirstStringNum.TabIndex = 9;
            // 
            // pdgvFields
            // 
            this.pdgvFields.AddMode = false;
            this.pdgvFields.ButtonFilters = ((System.Collections.Generic.List<Calculation.Controls.Filters.IGridButtonFilter>)(resources.GetObject("pdgvFields.ButtonFilters")));
            this.pdgvFields.CanFilterRows = true;
            this.pdgvFields.Chapter = null;
            this.pdgvFields.EnableEditing = true;
            this.pdgvFields.Location = new System.Drawing.Point(12, 180);
            this.pdgvFields.MultiSelect = true;
            this.pdgvFields.Name = "pdgvFields";
            this.pdgvFields.NeedCreateGridRowSource = true;
            this.pdgvFields.OpenCardForAllSelected = false;
            this.pdgvFields.OpenCardModal = true;
            this.pdgvFields.PlainGrid = false;
            this.pdgvFields.ShowActualVersions = false;
            this.pdgvFields.ShowBaseVersions = false;
            this.pdgvFields.ShowCheckBoxes = false;
            this.pdgvFields.ShowCreateDialog = true;
            this.pdgvFields.ShowHaveParent = false;
            this.pdgvFields.ShowNonActualVersions = true;
            this.pdgvFields.ShowStatus = true;
            this.pdgvFields.ShowToolbar = false;
            this.pdgvFields.Size = new System.Drawing.Size(811, 423);
            this.pdgvFields.TabIndex = 6;
            this.pdgvFields.UseCachedObject = false;
            this.pdgvFields.UseCachedRows = true;
            this.pdgvFields.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.None;
            this.pdgvFields.CanSelectPropertyValue += new Calculation.Controls.CreateFormulaEventHandler(this.pdgvFields_CanSelectPropertyValue);
            this.pdgvFields.SelectPropertyValue += new Calculation.Controls.CreateFormulaEventHandler(this.pdgvFields_SelectPropertyValue);
            // 
            // ImportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(836, 658);
            this.Name = "ImportForm";
            this.Text = "Выбор файла";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFirstStringNum.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pdgvFields)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Обработчик события нажатия кнопки выбора файла (не нужный)
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры</param>
        private void buttonSpecAny1_Click(object sender, EventArgs e)
        {
            // Writes the picked path into bName without loading the file or filling the grid.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.bName.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Обработчик события нажатия кнопки "выбрать"
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры</param>
        public void bName_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // The chapter's scripts and properties are needed to decide the import path and to
            // fill the mapping, so a file is refused without one.
            if (this.SelectedChapter == null)
            {
                Service.IxsafenMessage.ShowWarning("Сначала выберите тип данных");
                return;
            }

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "\"Файлы Excel\"|*.xlsx;*.xlsm";
            // Turns off name checking in the file dialog.
            openFileDialog.ValidateNames = false;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.bName.Text = openFileDialog.FileName;
                // Default first data row; with a header row in the sheet, starting at 2 skips that
                // header during Import.
                this.tbFirstStringNum.Text = "2";

                // The chapter takes over the import itself only when it defines ImportFromExcel
                // and its CanImportFromExcel script returns true; then no column mapping is
                // needed, so the grid and its label are hidden.
                bool bHasPlugin = false;
                if (SelectedChapterElement.HasMethod("ImportFromExcel"))
                {
                    if (this.SelectedChapterElement != null && this.SelectedChapterElement.HasMethod("CanImportFromExcel"))
                        bHasPlugin = (bool)this.SelectedChapterElement.ExecuteScriptMethod("CanImportFromExcel");
                }
                this.pdgvFields.Visible = !bHasPlugin;
                this.ixsafenLabel2.Visible = !bHasPlugin;

                // Runs after the visibility change because FillFieldsGrid adds mapping rows only
                // while the grid is visible.
                FillFieldsGrid();
            }
        }

        /// <summary>
        /// Создает колонки для формирования полей для привязки и сразу заполняет их
        /// </summary>
        private void FillFieldsGrid()
        {
            // The wait form is hidden in the finally block, so it closes even when building the
            // grid throws.
            Calculation.BaseControls.Wait.ShowWaitForm();

            try
            {
                // Builds a throwaway chapter, marked new with a fresh id and no parent or part,
                // that only describes the mapping grid's columns. Excel holds the column label,
                // Properties and Properties1 hold property captions, Key marks the key column and
                // ExcelColumn holds the column index.
                ChapterElement chapter = new ChapterElement();
                chapter.ViewIndex = 0;
                chapter.ObjectId = Guid.NewGuid();
                chapter.SetFlag(ObjectFlags.IsNew);
                chapter.ParentChapter = null;
                chapter.Part = null;
                chapter.Properties.Add(new Calculation.Database.PropertyTemplate("Excel", "Excel") { Type = PropertyType.String });
                chapter.Properties.Add(new Calculation.Database.PropertyTemplate("Properties", "Свойства раздела") { Type = PropertyType.String });
                chapter.Properties.Add(new Calculation.Database.PropertyTemplate("Properties1", "Свойства раздела для свойства ссылки") { Type = PropertyType.String });
                chapter.Properties.Add(new Calculation.Database.PropertyTemplate("Key", "Ключевое поле") { Type = PropertyType.Boolean });
                chapter.Properties.Add(new Calculation.Database.PropertyTemplate("ExcelColumn", "Номер колонки") { Type = PropertyType.Number });
                chapter.SortName = "Excel";
                // ExcelColumn is left out of the visible fields, so the column index stays hidden
                // from the user while Import still reads it.
                chapter.Filter.VisibleFields.Add(new Prop("Excel", false));
                chapter.Filter.VisibleFields.Add(new Prop("Properties", false));
                chapter.Filter.VisibleFields.Add(new Prop("Properties1", false));
                chapter.Filter.VisibleFields.Add(new Prop("Key", false));
                ObjectBaseList rows = new ObjectBaseList();
                // The row class is produced for the temporary chapter; when none comes back, the
                // grid gets an empty list.
                Type rowType = Calculation.Database.DBWrapperCreator.GetCodeType(chapter);

                if (rowType != null)
                {
                    bool bHasPlugin = false;
                    if (SelectedChapterElement.HasMethod("ImportFromExcel"))
                    {
                        if (this.SelectedChapterElement != null && this.SelectedChapterElement.HasMethod("CanImportFromExcel"))
                            bHasPlugin = (bool)this.SelectedChapterElement.ExecuteScriptMethod("CanImportFromExcel");
                    }

                    try
                    {
                        try
                        {
                            // Any failure while opening the package, reading the sheet at index 1
                            // or building the table is rethrown as one generic message. The outer
                            // catch only prints it, so a bad file leaves the grid empty instead of
                            // closing the dialog.
                            ExcelPackage package =
                                new ExcelPackage(new System.IO.FileInfo(this.bName.Text));
                            book = package.Workbook;
                            excelWorksheet = package.Workbook.Worksheets[1];


                            // The table is requested with a header row so its captions can label
                            // the grid rows.
                            dt = excelWorksheet.ToDataTable(true);
                        }
                        catch
                        {
                            throw new Exception("Не удалось открыть файл");
                        }

                        // On the script path the grid is hidden and stays empty; the workbook is
                        // still kept for Import.
                        if (this.pdgvFields.Visible)
                        {
                            foreach (System.Data.DataColumn col in dt.Columns)
                            {
                                string sValue = col.Caption;

                                // Each mapping row is a new object of the generated row class tied
                                // to the temporary chapter. Properties starts empty, which Import
                                // treats as an unmapped column, and Key starts false.
                                Calculation.Database.Row row = Activator.CreateInstance(rowType) as Calculation.Database.Row;
                                row.SetFlag(ObjectFlags.IsNew);
                                row.Part = chapter.Part;
                                row.Chapter = chapter;
                                row.InitNew();
                                row["Excel"] = col.Prefix + " (" + sValue + ")";
                                row["Properties"] = "";
                                row["Key"] = false;
                                // Stores the column's position in dt. Import indexes its own table
                                // with this number, so both tables must list columns in the same
                                // order.
                                row["ExcelColumn"] = dt.Columns.IndexOf(col);
                                rows.Add(row);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Calculation.Database.API.PrintOutput(ex, "");
                    }
                }

                // The flag is turned off before the prepared list is assigned as the grid's row
                // source.
                this.pdgvFields.NeedCreateGridRowSource = false;
                this.pdgvFields.RowSource = rows;
            }
            finally
            {
                Calculation.BaseControls.Wait.HideWaitForm();
            }
        }

        /// <summary>
        /// Interop counterpart of the table conversion, working on a live Excel worksheet. A column
        /// is named after its first-row text only when headers are expected, the text is not blank
        /// and no earlier column has that name; otherwise it becomes "Column N" with the sheet
        /// column number. For example, a second "Name" header in sheet column 3 gives "Column 3".
        /// </summary>
        public static System.Data.DataTable ToDataTable(Microsoft.Office.Interop.Excel._Worksheet ws, bool hasHeaderRow = true)
        {
            System.Data.DataTable result = new System.Data.DataTable();
            result.TableName = ws.Name;

            foreach (Microsoft.Office.Interop.Excel.Range firstRowCell in ws.UsedRange.Columns)
            {
                string s;
                s = System.Convert.ToString(ws.UsedRange.Rows.Cells[1, firstRowCell.Column].Value2);
                System.Data.DataColumn cDataColumn = result.Columns.Add(hasHeaderRow && !string.IsNullOrWhiteSpace(s) && !result.Columns.Contains(s) ? s : string.Format("Column {0}", firstRowCell.Column));
            }

            // The interop value array is 1-based, so a header row is skipped by starting at index
            // 2. Array column j goes into table column j - 1.
            int iRow = hasHeaderRow ? 2 : 1;
            object[,] objArray = ((object[,])ws.UsedRange.get_Value(Microsoft.Office.Interop.Excel.XlRangeValueDataType.xlRangeValueDefault));
            if (objArray!=null)
                for (int i = iRow; i <= objArray.GetUpperBound(0); i++)
                {
                    System.Data.DataRow newRow = result.NewRow();
                    for (int j = objArray.GetLowerBound(1); j <= objArray.GetUpperBound(1); j++)
                    {
                        string value = System.Convert.ToString(objArray[i, j]);
                        newRow[j - 1] = value;
                    }
                    result.Rows.Add(newRow);
                }
            return result;
        }

        /// <summary>
        /// Returns the word characters that follow a "$" and end at a colon, for example "AB" from
        /// "$AB:", or an empty string when the pattern is not found.
        /// </summary>
        private string GetColmnName(string sRangeName)
        {
            string sOut = "";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"(\$)(\w*):");
            if (r.IsMatch(sRangeName))
            {
                var match = r.Match(sRangeName);
                sOut = match.Groups[2].Value;
            }
            return sOut;
        }

        /// <summary>
        /// Enables value selection only for the two property-caption columns; every other grid
        /// column is edited directly.
        /// </summary>
        void pdgvFields_CanSelectPropertyValue(object sender, Calculation.Controls.CreateFormulaEventArgs e)
        {
            string sPropName = ((Calculation.Database.BaseProperty)e.Property).Name;
            if (sPropName == "Properties")
                e.CanSelect = true;
            if (sPropName == "Properties1")
                e.CanSelect = true;
        }


        public BaseChapter SelectedChapter
        {
            get { return ixsafenTextBox1.SelectedChapter; }
            set
            {
                ixsafenTextBox1.SelectedChapter = value;
            }
        }

        /// <summary>
        /// Null when no chapter is chosen or when the chosen chapter's IChapter is not a
        /// ChapterElement; callers in bName_ButtonClick and FillFieldsGrid call HasMethod on it
        /// before testing for null.
        /// </summary>
        public ChapterElement SelectedChapterElement
        {
            get
            {
                if (ixsafenTextBox1.SelectedChapter != null)
                    return ixsafenTextBox1.SelectedChapter.IChapter as ChapterElement;
                return null;
            }
        }

        /// <summary>
        /// Выбор значения свойства-таблички
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры</param>
        void pdgvFields_SelectPropertyValue(object sender, Calculation.Controls.CreateFormulaEventArgs e)
        {
            // Properties lets the user pick a property of the chosen chapter and stores its
            // caption. Properties1 uses the caption already in the same row's Properties column to
            // find the referenced chapter of that link property, then lists that chapter's
            // properties. Handled is set even when the dialog is cancelled, so the grid does not
            // run its own selection.
            string sPropName = ((Calculation.Database.BaseProperty)e.Property).Name;
            if (sPropName == "Properties")
            {
                SelectPropertyDialog spDialog = new SelectPropertyDialog(this.SelectedChapter.Part, this.SelectedChapterElement);
                if (spDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    e.Value = spDialog.Selected.Caption;
                }
                e.Handled = true;
            }
            if (sPropName == "Properties1")
            {
                ChapterElement chElem = this.SelectedChapterElement;
                ChapterElement chPropRefElem = null;
                string sPropName1 = (string)(((Calculation.Database.BaseProperty)e.Property).Parent as Row)["Properties"];
                if (chElem != null && chElem.Properties.FindPropertyTemplateByCaption(sPropName1) != null)
                    chPropRefElem = chElem.Properties.FindPropertyTemplateByCaption(sPropName1).PropertyChapter as ChapterElement;
                if (chPropRefElem != null)
                {
                    SelectPropertyDialog spDialog = new SelectPropertyDialog(this.SelectedChapter.Part, chPropRefElem);
                    if (spDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        e.Value = spDialog.Selected.Caption;
                    }
                }
                else
                {
                    // Raised when the row's Properties column is empty, names no property of the
                    // chapter, or names a property with no chapter behind it; pick Properties
                    // first.
                    throw new NotifyException("Не найден раздел для свойства-ссылки");
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Находит ключевое поле
        /// </summary>
        /// <returns>Возвращает имя ключевого поля</returns>
        private string GetKeyField()
        {
            string retVal = null;

            // Takes the first row whose Key is true and turns its property caption into the
            // property's internal name. It returns null when no row is marked, no chapter is
            // chosen or the caption matches no property.
            Calculation.Database.Row row = this.pdgvFields.RowSource.Find(x => ((dynamic)x).Key == true) as Calculation.Database.Row;
            if (row != null && this.SelectedChapterElement != null)
            {
                PropertyTemplate keyTemplate = this.SelectedChapterElement.Properties.FindPropertyTemplateByCaption(((dynamic)row).Properties);
                if (keyTemplate != null)
                    retVal = keyTemplate.Name;
            }

            return retVal;
        }

        /// <summary>
        /// Проверка ключевого поля до закрытия формы
        /// </summary>
        /// <param name="e">Параметры</param>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs only for an OK close on the mapping path. A missing key cancels the close, so
            // the user can fix the grid instead of losing the mapping.
            base.OnFormClosing(e);
            if (!e.Cancel && this.DialogResult == System.Windows.Forms.DialogResult.OK && this.pdgvFields.Visible && string.IsNullOrEmpty(GetKeyField()))
            {
                Service.IxsafenMessage.ShowWarning(@"Ключевое поле не выбрано, не указано соответствующее свойство раздела или не выбран тип данных");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Обработчик события закрытия формы
        /// </summary>
        /// <param name="e">Параметры</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Import runs only after the form has closed. The key is checked again here because
            // OnFormClosing can be overridden by code that sets Cancel; on the script path the key
            // stays an empty string.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                string sKeyField = "";
                if (this.pdgvFields.Visible)
                {
                    sKeyField = GetKeyField();
                    if (sKeyField == null || sKeyField == string.Empty)
                        throw new NotifyException(@"Ключевое поле не выбрано, не указано соответствующее свойство раздела или не выбран тип данных");
                }
                Import(sKeyField);
            }
        }

        

        /// <summary>
        /// Выполняет импорт из списка EXCEL
        /// </summary>
        /// <param name="sKeyField">Имя ключевого поля</param>
        /// <param name="objs">Объекты, передаваемые в скрипт импорта</param>
        public void Import(string sKeyField, ObjectBaseList objs=null)
        {
            // Database messages stay locked for the whole import, and the finally block always
            // unlocks them and hides the wait form, even when a script or save throws.
            Calculation.BaseControls.Wait.ShowWaitForm(@"Импорт ");
            Calculation.Database.Service.DBMessagesService.Lock(true);
            try
            {
                bool bHasPlugin = false;
                if (this.SelectedChapterElement != null && this.SelectedChapterElement.HasMethod("CanImportFromExcel"))
                    bHasPlugin = (bool)this.SelectedChapterElement.ExecuteScriptMethod("CanImportFromExcel");

                if (bHasPlugin)
                {
                    // Script path: every sheet of the workbook kept by FillFieldsGrid becomes a
                    // table. Headers are used as the chapter's ExcelHasHeaders script decides for
                    // each sheet name, and all tables, plus objs, go to ImportFromExcel in
                    // worksheet order.
                    List<System.Data.DataTable> tables = new List<System.Data.DataTable>();
                    foreach (ExcelWorksheet ws in book.Worksheets)
                    {
                        bool bHasHeaders = (bool)this.SelectedChapterElement.ExecuteScriptMethod("ExcelHasHeaders", new object[] { ws.Name });

                        System.Data.DataTable tab = ws.ToDataTable( bHasHeaders);
                        tables.Add(tab);
                    }
                    
                    this.SelectedChapterElement.ExecuteScriptMethod("ImportFromExcel", tables, objs);
                }
                else
                {
                    // Mapping path: the table is built without a header row, so table column
                    // positions are used to match the ExcelColumn values saved in the grid.
                    System.Data.DataTable dt = excelWorksheet.ToDataTable( false);

                    //Создаю словарь соответствия колонок в excel свойствам раздела вида {"ПРь_Года_Наименование":"Test 2"} 
                    Dictionary<PropertyTemplate, Row> dict = new Dictionary<PropertyTemplate, Row>();
                    foreach (object mappingRow in this.pdgvFields.RowSource)
                    {
                        // Rows whose Properties column is still empty are unmapped columns and are
                        // skipped. For the others the caption is looked up on the chapter, and the
                        // template's internal name is required before the pair is kept.
                        if (((dynamic)mappingRow).Properties == string.Empty)
                            continue;

                        PropertyTemplate eTemplate = this.SelectedChapterElement.Properties.FindPropertyTemplateByCaption(((dynamic)mappingRow).Properties);
                        string sKeyValue = eTemplate.Name;
                        if (sKeyValue != string.Empty)
                            dict.Add(eTemplate, (Row)mappingRow);
                    }
                    // A missing, non-numeric or non-positive entry leaves 0, so no row is skipped.
                    // With 3, the rows counted 1 and 2 are skipped and import begins at the third
                    // table row.
                    int iFirstStringNum = 0;
                    int iParsedNum;
                    if (this.tbFirstStringNum.EditValue != null && int.TryParse(this.tbFirstStringNum.EditValue.ToString(), out iParsedNum) && iParsedNum > 0)
                        iFirstStringNum = iParsedNum;

                    int iTotalRow = dt.Rows.Count;
                    int iCount = 0;
                    foreach (System.Data.DataRow rr in dt.Rows)
                    {
                        iCount++;
                        if (iCount < iFirstStringNum)
                            continue;

                        //Создаю словарь значений из excel для каждого свойства вида {"ПРь_Года_Наименование":"Test 2"} 
                        Dictionary<PropertyTemplate, object> dictProp = new Dictionary<PropertyTemplate, object>();
                        object vKey = null;

                        foreach (KeyValuePair<PropertyTemplate, Row> kk in dict)
                        {
                            // Each mapped cell is read as text from the column index stored in its
                            // mapping row, then converted to the target property's type.
                            string sValue = System.Convert.ToString(rr[((dynamic)kk.Value).ExcelColumn]);

                            object vValue = "";
                            bool bEmptyLink = false;

                            //если наш тип данных ссылка то ищем раздел и пытаемся найти
                            if (this.SelectedChapterElement.Properties[kk.Key.Name].Type == PropertyType.Chapter ||
                                this.SelectedChapterElement.Properties[kk.Key.Name].Type == PropertyType.Dictionary)
                            {

                                ChapterElement ele = this.SelectedChapterElement.Properties[kk.Key.Name].PropertyChapter as ChapterElement;
                                if (ele != null)
                                {
                                    PropertyTemplate propKey = ele.Properties.FindPropertyTemplateByCaption(((dynamic)kk.Value).Properties1);
                                    if (propKey != null)
                                    {
                                        //ключ задан
                                        if (string.IsNullOrWhiteSpace(sValue))
                                        {
                                            vValue = null;
                                            bEmptyLink = true;
                                        }
                                        else
                                            vValue = propKey.GetValue(sValue, false);
                                    }
                                }

                            }
                            else
                                vValue = kk.Key.GetValue(sValue, false);

                            // The key value is not written as an ordinary property. A blank or
                            // unconvertible key clears the values gathered so far and ends this
                            // row, so the row is skipped because vKey stays null. Rows are also
                            // skipped when no mapped column is the key property.
                            if (kk.Key.Name == sKeyField)
                            {
                                if (sValue == string.Empty || vValue == null)
                                {
                                    dictProp.Clear();
                                    break;
                                }
                                else
                                    vKey = vValue;
                            }
                            else if (vValue != null || bEmptyLink)
                                dictProp.Add(kk.Key, vValue);
                        }
                        
                        // Updates the wait text with the running row count and the table's total,
                        // for example "Импорт 5 из 120".
                        Wait.ShowWaitForm(@"Импорт " + string.Format("{0} из {1}", iCount, iTotalRow));


                        if (vKey != null)
                        {
                            
                            // Looks for the last stored object with this key value up to the
                            // maximum time. A found object is checked out before it is changed;
                            // otherwise a new object gets the current creation time and the key
                            // value.
                            Row row = this.SelectedChapterElement.GetLastRow(sKeyField, vKey, Service.IxsafenDateTime.MaxTime) as Row;
                            if (row != null)
                            {  //Если такой объект уже есть
                                row.CheckOut();
                            }
                            else
                            {
                                row = this.SelectedChapter.CreateObject() as Row;
                                row.CreationTime = Service.IxsafenDateTime.CurrentTime;
                                row[sKeyField] = vKey;
                            }


                            if (row != null)
                            {
                                // Plain values are assigned as converted. Link values are resolved
                                // to a row of the referenced chapter by the Properties1 property;
                                // a missing target is created and stored at once, so the link
                                // points at a saved object. A null value, or a link that cannot be
                                // resolved, sets the link to null.
                                foreach (KeyValuePair<PropertyTemplate, object> kk in dictProp)
                                {
                                    //пытаемся определить ссылку изходя из кода (вдруг он кодовый)
                                    if ((row.ChapterElement.Properties[kk.Key.Name].Type == PropertyType.Chapter ||
                                         row.ChapterElement.Properties[kk.Key.Name].Type == PropertyType.Dictionary))
                                    {
                                        Row row2 = null;
                                        //Если в excel-файле поле не задано, то не таскаем ссылки, а задаем пустую ссылку
                                        if (kk.Value != null)
                                        {
                                            ChapterElement ele = row.ChapterElement.Properties[kk.Key.Name].PropertyChapter as ChapterElement;
                                            if (ele != null)
                                            {
                                                object mappingRow = dict[kk.Key];
                                                if (((dynamic)mappingRow).Properties1 != "" && kk.Value != null)
                                                {
                                                    PropertyTemplate propLink = ele.Properties.FindPropertyTemplateByCaption(((dynamic)mappingRow).Properties1);
                                                    if (propLink != null)
                                                    {
                                                        row2 = ele.GetLastRow(propLink.Name, kk.Value, Service.IxsafenDateTime.MaxTime) as Row;

                                                        if (row2 == null)
                                                        {
                                                            row2 = ele.CreateObject() as Row;
                                                            row2.CreationTime = Service.IxsafenDateTime.CurrentTime;
                                                            row2[propLink.Name] = kk.Value;
                                                            row2.Create(true);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        row[kk.Key.Name] = row2;
                                    }
                                    else
                                        row[kk.Key.Name] = kk.Value;
                                }

                                // IsNew is read before saving because the value may change once
                                // the row is stored.
                                bool created = row.IsNew;
                                row.Save(false);
                                // Saving a new row creates it checked in already; only a checked-out row is checked in.
                                if (!created)
                                    row.CheckIn(false);
                            }
                        }

                    }
                }
            }
            finally
            {
                Calculation.Database.Service.DBMessagesService.Unlock();
                Calculation.BaseControls.Wait.HideWaitForm();
            }
        }
    }
}
