using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Excel.Plugin
{
    /// <summary>
    /// Обеспечивает доступ к операциям чтения/записи в Excel
    /// </summary>
	public class ExcelConnector : IDisposable
    {
        private ExcelApplication app;

        private static ExcelConnector instance;
        public static ExcelConnector Instance
        {
            get
            {
                if (instance == null)
                    instance = new ExcelConnector();
                return instance;
            }
        }
        /// <summary>
        /// Предлагает пользователю выбрать Excel файл и конвертирует его в System.Data.DataTable
        /// </summary>
		/// <param name="hasHeaderRow">Учитывать первое строку в Excel документе, как строку заголовка в DataTable</param>
        /// <returns></returns>
		public List<DataTable> SelectToDataTable(bool hasHeaderRow = true)
        {
            OpenFileDialog fileSelector = new OpenFileDialog();
			fileSelector.Filter = "\"Файлы Excel\"|*.xlsx;*.xlsm";
            fileSelector.ValidateNames = false;
            if (fileSelector.ShowDialog() == DialogResult.OK)
            {
                return ToDataTable(fileSelector.FileName,hasHeaderRow);
            }
            return null;
        }

        /// <summary>
        /// Конвертирует Excel файл в System.Data.DataTable
        /// </summary>
        /// <param name="fileName">полный путь до файла</param>
        /// <param name="hasHeaderRow">Учитывать первое строку в Excel документе, как строку заголовка в DataTable</param>
        /// <returns></returns>
        public List<DataTable> ToDataTable(string fileName,bool hasHeaderRow = true)
        {
			List<DataTable> list = new List<DataTable>();		
			using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(new FileInfo(fileName)))
			
			foreach (OfficeOpenXml.ExcelWorksheet ws in package.Workbook.Worksheets)
            {
                DataTable tbl = ws.ToDataTable(hasHeaderRow);
                list.Add(tbl);
            }
			return list;
        }

        /// <summary>
        /// Экземпляр Excel Application
        /// </summary>
        public ExcelApplication ExcelApplication
        {
            get
            {
                if(app == null)
                app = GetNewExcelApplication();
                return app;
            }
        }

        /// <summary>
        /// Создает новый экземпляр Excel.Application.App
        /// </summary>
        /// <returns></returns>
		public ExcelApplication GetNewExcelApplication()
		{
			return Excel.Plugin.ExcelApplication.GetNewExcelApplication();
		}
				
        /// <summary>
        /// Высвобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            if (app != null)
                app.Dispose();
        }
    }
}
