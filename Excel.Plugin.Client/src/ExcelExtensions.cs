using System.Data;
using OfficeOpenXml;

namespace Excel.Plugin
{
	/// <summary>
	/// Вспомогательные методы для работы с Excel документами
	/// </summary>
    public static class ExcelExtensions
    {
        /// <summary>
        /// Конвертация Excel рабочего листа в System.Data.DataTable
        /// </summary>
        /// <param name="ws">Excel рабочий лист</param>
		/// <param name="hasHeaderRow">Учитывать первое строку в Excel документе, как строку заголовка в DataTable</param>
        /// <returns>System.Data.DataTable</returns>
		public static DataTable ToDataTable(this ExcelWorksheet ws, bool hasHeaderRow = true)
        {
            DataTable tbl = new DataTable();

            // Пустой лист не содержит ячеек
            if (ws.Dimension == null)
                return tbl;

            // Цикл для формирования заголовка таблицы. В случае, когда первая строка
            // Excel содержит названия колонок, то берем это
            // Иначе присваиваем свое название (только номер колонки)
            for (int col = 1; col <= ws.Dimension.End.Column; col++)
            {
                var firstRowCell = ws.Cells[1, col];
                string columnName = hasHeaderRow ? firstRowCell.Text : string.Format("Column {0}", firstRowCell.Start.Column);
                while (tbl.Columns.Contains(columnName))
                    columnName += " " + col;
                var column = tbl.Columns.Add(columnName);
               string address = firstRowCell.Address;
				column.Prefix = GetColmnName(address);
            }

            // Номер строки с которой будут копироваться ячейки в DataTable
            var startRow = hasHeaderRow ? 2 : 1;

            // Цикл обхода всех строк в Excel документе
            for (int rowNum = startRow; rowNum <= ws.Dimension.End.Row; rowNum++)
            {
                // Обрабатываемая строка Excel
                var wsRow = ws.Cells[rowNum, 1, rowNum, ws.Dimension.End.Column];

                // Новая строка DataTable, будет заполняться из обрабатываемой строки Excel
                DataRow row = tbl.NewRow();

                // Следующая заготовка для кода, имеющего целью не пропускать пустые ячейки Excel
                // таким образом, чтобы совпали индексы в DataTable и в ws.Cells

                // Пока проинициализируем значения каждого поля в строке DataTable пустой строкой
                for (int i = 0; i < tbl.Columns.Count; i++)
                {
                    row[i] = "";
                }

                // Цикл обхода ячеек в строке Excel
                foreach (var cell in wsRow)
                {
                    // Значение ячейки записываем в поле DataTable по номеру её колонки
					int idx = cell.Start.Column - 1;
					if (idx < tbl.Columns.Count)
						row[idx] = cell.Text;
                }
                // Добавляем строку в DataTable
                tbl.Rows.Add(row);
            }
            return tbl;
        }
		
		private static string GetColmnName(string sRangeName)
		{
			return sRangeName.TrimEnd('1');
		}
    }
}
