/*
 * Holds a named table of columns and rows used when generating reports. Columns come from chapter
 * property templates, link templates or plain names given by scripts. Rows live in a TableRowList
 * that also indexes them by Key, which the Table indexer and Find use for lookups. Sort orders the
 * rows by one or more columns through TableComparer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;

using Calculation.Database;

namespace Reports.Plugin
{
    /// <summary>
    /// таблица, может создаваться или скриптом, или создаваться из БД
    /// </summary>
    public class Table : System.Collections.IEnumerable
    {
        /// <summary>
        /// Columns follow the chapter's property names in sorted order, each captioned from its
        /// property template and marked with the object image; the table is named after the chapter
        /// type.
        /// </summary>
        public static Table Create(Chapter ch)
        {
            Table table = new Table();

            var listPropName = new List<string>();
            foreach(PropertyTemplate template in ch.ChapterElement.Properties)
            {
                listPropName.Add(template.Name);
            }

            listPropName.Sort();
            
            foreach(string name in listPropName)
            {
                TableColumn col = new TableColumn(name);
                col.Caption = ch.ChapterElement.Properties[name].Caption;
                col.Image = Table.Object;
                table.Columns.Add(col);
            }
                
            table.Name = ch.Type;
            return table;
        }

        string text = null;
        
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        
        /// <summary>
        /// Создание таблицы из скрипта
        /// </summary>
        /// <param name="name">имя таблицы</param>
        /// <param name="columns">названия колонок</param>
        /// <returns></returns>
        public static Table Create(string name, params string[] columns)
        {
            Table table = new Table();
            table.Name = name;
            table.AddColumns(columns);
            return table;
        }

        /// <summary>
        /// Starts with the child chapter's columns, then appends the link's own properties in
        /// sorted order with the link image. A name present in both yields two columns, and
        /// GetColumn finds the first.
        /// </summary>
        public static Table Create(LinkTemplate lt, string name)
        {
            Table table = Table.Create(lt.ChildChapter);
            table.Name = name;
            
            var listPropName = new List<string>();
            foreach(PropertyTemplate template in lt.Properties)
            {
                listPropName.Add(template.Name);
            }
          
            listPropName.Sort();
            
            foreach(string col_name in listPropName)
            {
                TableColumn col = new TableColumn(col_name);
                col.Caption = lt.Properties[col_name].Caption;
                col.Image = Link;
                table.Columns.Add(col);
            }
            
            return table;
        }

        /// <summary>
        /// Images are loaded on first access and cached for all tables; a load that returns null is
        /// tried again on the next access.
        /// </summary>
        static Image link = null;
        static Image obj = null;
        #region Свойства
        internal static Image Link
        {
            get 
            {
                if (link == null)
                    link = Service.ImageHelper.LoadImage(typeof(Table), "Reports.Plugin.Resources.linkTree.png");
                return link;
            }
        }

        internal static Image Object
        {
            get 
            {
                if (obj == null)
                    obj = Service.ImageHelper.LoadImage(typeof(Table), "Reports.Plugin.Resources.objectTree.png");
                return obj;
            }
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion
        
        /// <summary>
        /// Возвращает строку таблицы по ключу
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TableRow this[object key]
        {
            // Only rows that had a Key when added through TableRowList.Add can be found; a null
            // key returns null.
            get 
            {
                if (key != null)
                {
                    if (Rows.rowsDict.ContainsKey(key))
                        return Rows.rowsDict[key];
                }
                return null; 
            }
        }
        
        /// <summary>
        /// Возвращает индекс колонки по имени колонки
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetColumn(string name)
        {
            // Returns the first column with this exact name, or -1 when none matches.
            int res = -1;
            for(int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Name == name)
                    return i;
            }
            return res;
        }

        /// <summary>
        /// Возвращает количество строк
        /// </summary>
        public int Count
        {
            get { return rows.Count; }
        }

        bool insertTable = true;
        /// <summary>
        /// Флаг указывает на то будет ли добавлена таблица в params$ при генерации отчёта
        /// </summary>
        [Category("Отчёты")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool InsertTable
        {
            get { return insertTable; }
            set { insertTable = value; }
        }
        
        public void Sort(string name, ListSortDirection dir)
        {
            rows.Sort(new TableComparer(name, dir));
        }

        public void Sort(string[] names, ListSortDirection[] dir)
        {
            rows.Sort(new TableComparer(dir, names));
        }

        /// <summary>
        /// Добавляет строку в таблицу
        /// </summary>
        /// <param name="row"></param>
        public void AddRow(TableRow row)
        {
            rows.Add(row);
            row.Table = this;
        }

        /// <summary>
        /// Добавляет строку из ссылки в таблицу
        /// </summary>
        /// <param name="link"></param>
        public TableRow AddRow(Link link)
        {
            List<Object> values = new List<Object>();

			TableRow row = new TableRow(this);
			// The child row's properties are written first and the link's after, so a name in both
			// is assigned twice with the link value last.
			foreach (PropertyTemplate pt in (link.ChildRow as Row).PropertiesTemplates)
			{
				var value = (link.ChildRow as Row)[pt.Name];
                row[pt.Name] = new TableCell(value);
			}

			foreach (PropertyTemplate pt in link.PropertiesTemplates)
            {
                var value = link[pt.Name];
                row[pt.Name] = new TableCell(value);
            }

            AddRow(row);
            return row;
        }

        public TableRow AddRow(Row r)
        {
            List<Object> values = new List<Object>();

            TableRow row = new TableRow(this);
            foreach (PropertyTemplate pt in r.PropertiesTemplates)
            {
                var value = r[pt.Name];
                row[pt.Name] = new TableCell(value);
            }
            AddRow(row);
            return row;
        }
   
        public TableRow AddRow(string variantName)
        {
            var row = CreateRow(variantName);
            AddRow(row);
            return row;
        }

        public TableRow CreateRow(string variantName)
        {
            var row = new TableRow(this);
            row.VariantName = variantName;
            return row;
        }

        public TableRow AddRow(string variantName, object key)
        {
            var row = CreateRow(variantName, key);
            AddRow(row);
            return row;
        }

        public TableRow CreateRow(string variantName, object key)
        {
            var row = new TableRow(this);
            row.VariantName = variantName;
            row.Key = key;
            return row;
        }

        public TableRow AddRow(params object[] values)
        {
            // Short value arrays are padded with nulls to the column count, so with three columns
            // AddRow("a") stores {"a", null, null}; longer arrays are kept whole.
            if (values.Length < Columns.Count)
            {
                Array.Resize(ref values, Columns.Count);
            }

            TableRow row = new TableRow(values);
            // Goes through TableRowList.Add so a keyed row is indexed.
            rows.Add(row);
            row.Table = this;

            return row;
        }

        /// <summary>
        /// Добавить соответствующее количество колонок
        /// </summary>
        /// <param name="names"></param>
        public void AddColumns(string[] names)
        {
            // Columns added here get their Owner the next time Columns is read.
            foreach (String s in names)
            {
                TableColumn col = new TableColumn(s);
                columns.Add(col);
            }
        }

        string name = "";
        /// <summary>
        /// Название таблицы
        /// </summary>
        public string Name
        {
            get 
            { 
                return name; 
            }
            set { name = value; }
        }

        List<TableColumn> columns = new List<TableColumn>();
        /// <summary>
        /// Список колонок таблицы
        /// </summary>
        public List<TableColumn> Columns
        {
            get 
            {
                // Every read re-assigns Owner, so columns added through this list or AddColumns
                // point at this table once the property is read again.
                foreach (TableColumn column in columns)
                {
                    column.Owner = this;
                }
                return columns;
            }
            set { columns = value; }
        }

        public TableRowList Rows
        {
            get { return rows; }
        }
        
        TableRowList rows = new TableRowList();

        public System.Collections.IEnumerator GetEnumerator()
        {
            return rows.GetEnumerator();
        }
    }

    public class TableRowList : List<TableRow>
    {
        public TableRow Find(object key)
        {
            if (key != null)
            {
                if (rowsDict.ContainsKey(key))
                    return rowsDict[key];
            }
            return null; 
        }

        /// <summary>
        /// Hides List.Add so keyed rows are indexed. A later row with the same key replaces the
        /// earlier one in the index, while both stay in the list. Adding through a
        /// List&lt;TableRow&gt; reference calls the base Add and skips the index.
        /// </summary>
        public new void Add(TableRow row)
        {
            base.Add(row);
            if (row.Key != null)
            {
                rowsDict[row.Key] = row;
            }
        }

        /// <summary>
        /// Filled only by Add above; rows removed or re-keyed later are not updated here.
        /// </summary>
        internal Dictionary<object, TableRow> rowsDict = new Dictionary<object,TableRow>();
    }

    class TableComparer : IComparer<TableRow>
    {
        private ListSortDirection[] directions;
        private string[] names;
        
        public TableComparer(string name, ListSortDirection dir) : this(new ListSortDirection[]{dir}, new string[]{name})
        {
        }

        public TableComparer(ListSortDirection[] dir, string[] names)
        {
            this.directions = dir;
            this.names = names;
        }
        
        /// <summary>
        /// Columns are compared in the order given; the first non-zero result decides, and an
        /// exception on any column makes the pair equal.
        /// </summary>
        public int Compare(TableRow x, TableRow y)
        {
            // Comparer with the invariant culture orders values of the same comparable type, and
            // null sorts before any value.
            System.Collections.Comparer comparer = new System.Collections.Comparer(System.Globalization.CultureInfo.InvariantCulture);

            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];

                // When fewer directions than names are given, the first direction applies to the
                // rest, so names {A, B} with {Descending} sort both descending.
                ListSortDirection dir = directions[0];
                if (directions.Length > i)
                    dir = directions[i];

                try
                {
                    var a = x[name].Value;
                    var b = y[name].Value;

                    int k = comparer.Compare(x[name].Value, y[name].Value);
                    // Negating the result reverses the order for a descending column.
                    if (dir == ListSortDirection.Descending)
                        k = -k;

                    if (k != 0)
                        return k;
                }
                catch
                {
                    return 0;
                }
            }
           return 0;
        }
    }
}
