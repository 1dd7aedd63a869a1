/*
 * Holds a table as TableRowItem children that each contain TableCellItem children, with the column
 * definitions kept in a separate Columns list that can instead come from a linked previous table
 * found by id. Rows are created with one cell per column. UpdateLayout realigns cells to Columns
 * through UpdateCells, stacks rows through UpdateRows, hands the spare height to percentage rows,
 * and then sizes and places the cells from fixed and percentage column widths. Attributes and a
 * Columns element are saved as XML, with values equal to the template omitted and restored from
 * the template on read. MergeSameCells turns the cells' SameSpan flags into spans by comparing
 * cell text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using QuadeDor.UI;
using Reports.Plugin.QuadeDor.Service;
using System.ComponentModel.Design;
using Reports.Plugin;
using QuadeDor;
using Service;
using System.Data;
using System.Drawing;

namespace QuadeDor.Items
{
    public class TableItem : RectangleItem
    {
        public TableItem()
        {
            Name = "Таблица";
        }

        /// <summary>
        /// A new table starts with one 100 percent column and one row of height 5, whose single
        /// cell AddRow creates from that column.
        /// </summary>
        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
            Columns.Add(new TableColumnItem() { Owner = this, Percent = true, Width = 100 });
            TableRowItem row=AddRow();
            row.InitNew(dynamic);
            row.Height = 5;
        }

        protected override void Init()
        {
            base.Init();
        }

        protected override BaseUI GetUI()
        {
            return new TableUI();
        }

        private List<TableColumnItem> columns = new List<TableColumnItem>();

        [DisplayName("Колонки")]
        [Category("Геометрия")]
        [Description("Список колонок")]
        public List<TableColumnItem> Columns
        {
            // When PrevTable resolves, that table's list is returned, so the linked tables share
            // one set of columns. A list assigned through the setter is then not seen through the
            // getter until the link resolves to null.
            get { if (PrevTable != null) return PrevTable.Columns; else return columns; }
            set { columns = value; }
        }

        

        /// <summary>
        /// The source is assumed to be a TableItem; any other type leaves t null and the first
        /// access throws. The columns are cloned and appended to whatever list Columns currently
        /// returns, and each clone is given this table as its owner. Assigning PrevTableId also
        /// clears the cached previous table.
        /// </summary>
        protected override void CopyParams(BaseItem source)
        {
            TableItem t = source as TableItem;
            IsDataTable=t.IsDataTable;
            TableName=t.TableName;
            foreach(TableColumnItem c in t.Columns)
            {
                TableColumnItem c1 = c.Clone() as TableColumnItem;
                AddColumn(c1);
            }
            DontCrop = t.DontCrop;
            HorizontalTable=t.HorizontalTable;
            PrevTableId=t.PrevTableId;
            base.CopyParams(source);
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Each flag is written when it differs from the template, or when it is true and there
            // is no template, so false with no template is left to the default.
            if (this.IsDataTable || this.Template != null)
                if(this.Template==null || ((TableItem)this.Template).IsDataTable!=this.IsDataTable)
                    writer.WriteAttributeString("IsDataTable", this.IsDataTable.ToString());
            if (this.HorizontalTable || this.Template != null)
                if (this.Template == null || ((TableItem)this.Template).HorizontalTable != this.HorizontalTable)
                    writer.WriteAttributeString("HorizontalTable", this.HorizontalTable.ToString());
            // TableName is written when it is non-empty and differs from any template. PrevTableId
            // is written whenever it is set, since it has no template fallback.
            if (this.TableName!=string.Empty)
                if (this.Template == null || ((TableItem)this.Template).TableName != this.TableName)
                    writer.WriteAttributeString("TableName", this.TableName.ToString());
            if (this.DontCrop || this.Template != null)
                if (this.Template == null || ((TableItem)this.Template).DontCrop != this.DontCrop)
                    writer.WriteAttributeString("DontCrop", this.DontCrop.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (this.PrevTableId != null)
                writer.WriteAttributeString("PrevTableId", PrevTableId);
        }

        /// <summary>
        /// Missing attributes fall back to the template's values. PrevTableId is only assigned when
        /// present, and assigning it clears the cached previous table.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string attr;
            attr = reader.GetAttribute("TableName");
            if (attr != null)
                this.TableName = attr;
            else
            {
                if (this.Template != null)
                {
                    this.TableName = ((TableItem)this.Template).TableName;
                }
            }
            attr = reader.GetAttribute("IsDataTable");
            if (attr != null)
                this.IsDataTable = Boolean.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.IsDataTable = ((TableItem)this.Template).IsDataTable;
                }
            }
            attr = reader.GetAttribute("HorizontalTable");
            if (attr != null)
                this.HorizontalTable = Boolean.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.HorizontalTable = ((TableItem)this.Template).HorizontalTable;
                }
            }
            attr = reader.GetAttribute("DontCrop");
            if (attr != null)
                this.DontCrop = Boolean.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.DontCrop = ((TableItem)this.Template).DontCrop;
                }
            }
                attr = reader.GetAttribute("PrevTableId");
                if (attr != null)
                    PrevTableId = attr;
        }

        /// <summary>
        /// The columns are nested in a Columns element after the base elements; ReadElement
        /// recognises that element by name.
        /// </summary>
        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);
            writer.WriteStartElement("Columns");
            SaveableList.Write(Columns, writer);
            writer.WriteEndElement();
        }
        /// <summary>
        /// A Columns element replaces the list with freshly read columns, each owned by this table.
        /// The list goes into this table's own field even while a previous table is linked.
        /// </summary>
        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Columns":
                    List<TableColumnItem> cols = new List<TableColumnItem>();
                    SaveableList.ReadXml(reader, cols, null);
                    foreach (TableColumnItem item in cols)
                    {
                        item.Owner=this;
                    }
                    this.Columns = cols;
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        /// <summary>
        /// The column goes into whatever list Columns returns. Existing cells are not rebuilt here;
        /// the next UpdateLayout realigns them through UpdateCells.
        /// </summary>
        public void InsertColumn(TableColumnItem col,int index)
        {
            Columns.Insert(index,col);
            col.Owner = this;
        }

        public void AddColumn(TableColumnItem col)
        {
            Columns.Add(col);
            col.Owner = this;
        }

        /// <summary>
        /// Only rows may be added directly to a table, and only when the base rules also allow it.
        /// </summary>
        public override bool CanAddItem(BaseItem item)
        {
            if (item is TableRowItem)
                if (base.CanAddItem(item))
                    return true;
                else return false;
            return false;
        }
        bool horizontalTable = false;

        [DisplayName("Горизонтальная таблица")]
        [Category("Геометрия")]
        [Description("При вставке данных будут добавляться не строки а столбцы")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool HorizontalTable
        {
            get { return horizontalTable; }
            set { horizontalTable = value; }
        }


        /// <summary>
        /// A new list is built on each read from the rows flagged Variant. The foreach cast
        /// requires every child to be a TableRowItem.
        /// </summary>
        [DebugBrowsable]
        public BaseItemsList Variants
        {
            get
            {
                BaseItemsList itms =new BaseItemsList();
                foreach (TableRowItem item in this.Items)
                {
                    if (item.Variant)
                        itms.Add(item);
                }
                return itms;
            }
        }
        /// <summary>
        /// Matches any column by ColumnName, whether or not it is flagged Variant. The first match
        /// wins, and null is returned when none matches.
        /// </summary>
        public TableColumnItem FindVariantColumn(string name)
        {
            foreach (TableColumnItem col in Columns)
            {
                if (col.ColumnName == name)
                {
                    return col;
                }
            }
            return null;
        }

        [DebugBrowsable]
        public List<TableColumnItem> VariantColumns
        {
            get {
                List<TableColumnItem> cols = new List<TableColumnItem>();
                foreach (TableColumnItem col in Columns)
                {
                    if(col.Variant)
                        cols.Add(col);
                }
                return cols;
            }
        }
        

        /// <summary>
        /// Returns the first row flagged AutoCreate, or null.
        /// </summary>
        public TableRowItem GetAutoCreateItem()
        {
            foreach(TableRowItem item in Items)
            {
                if (item.AutoCreate)
                    return item;
            }
            return null;
        }
        bool dataTable = false;
        [DisplayName("Таблица данных")]
        [Category("Данные")]
        [Description("Таблица заполняется данными")]
        public bool IsDataTable
        {
            get { return dataTable; }
            set { dataTable = value; }
        }

        /// <summary>
        /// Walks every ancestor and keeps the outermost TableItem, which is this table when it is
        /// not nested.
        /// </summary>
        [Browsable(false)]
        public TableItem TopTable
        {
            get
            {
                TableItem top=this;
                BaseItem p = this;
                while (p != null)
                {
                    p = p.Parent;
                    if (p is TableItem)
                    {
                        top = p as TableItem;
                    }
                }
                return top;
            }
        }

        /// <summary>
        /// Resolved lazily by searching from TopParent for PrevTableId, and searched again whenever
        /// the cached table's Id no longer matches. While nothing is found, each read repeats the
        /// search, and Columns reads this on every access. The setter keeps prevTableId in step
        /// with the assigned table.
        /// </summary>
        TableItem prevTable = null;
        [Browsable(false)]
        public TableItem PrevTable
        {
            get 
            {
                if (prevTable == null||prevTable.Id!=PrevTableId)
                    prevTable = TopParent.FindById(PrevTableId) as TableItem;
                return prevTable; 
            }
            set { prevTable = value;
                if (prevTable != null)
                    prevTableId = prevTable.Id;
                else
                    prevTableId = null;
            }
        }

        private string prevTableId = null;
        [DebugBrowsable]
        public string PrevTableId
        {
            get { return prevTableId; }
            // Changing the id drops the cached table, so the next read of PrevTable searches
            // again.
            set { prevTableId = value;
            prevTable=null;
            }
        }

        /// <summary>
        /// Returns the nearest ancestor flagged IsDataTable, starting at this table or at its
        /// parent. When none is found, this table itself is returned, even with includeThis false.
        /// </summary>
        public TableItem GetParentDataTable(bool includeThis)
        {
            TableItem t = this;
            BaseItem item = this;
            if (!includeThis)
                item = Parent;
            for (; item != null; item = item.Parent)
            {
                if (item is TableItem && ((TableItem)item).IsDataTable)
                {
                    return item as TableItem;
                }
            }
            return t;
        }

        /// <summary>
        /// Returns the outermost table flagged IsDataTable on the path up from this one, or null if
        /// none is flagged.
        /// </summary>
        [DebugBrowsable]
        public TableItem TopDataTable
        {
            get
            {
                TableItem t = null;
                for (BaseItem item = this; item != null; item = item.Parent)
                {
                    if (item is TableItem && ((TableItem)item).IsDataTable)
                    {
                        t = item as TableItem;
                    }
                }
                return t;
            }
        }

        string tableName = String.Empty;

        [DisplayName("Имя таблицы данных таблицы")]
        [Category("Данные")]
        [Description("Имя таблицы  из которой берутся данные для таблицы")]
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        Table dTable = null;
        [DebugBrowsable]
        public Table DataTable
        {
            get { return dTable; }
            set { dTable = value; }
        }

        /// <summary>
        /// Unlike AddRow(), this attaches the given row before filling it. It then adds one cell
        /// per column with ColumnIndex equal to its position, and recomputes the layout.
        /// </summary>
        public TableRowItem AddRow(TableRowItem row)
        {
            row.InitNew(true);
            AddItem(row);
            for (int i = 0; i < Columns.Count; i++)
            {
                TableCellItem cell = new TableCellItem();
                cell.ColumnIndex = i;
                cell.InitNew(false);
                row.AddItem(cell);
            }

            UpdateLayout();

            return row;
        }

        /// <summary>
        /// The cells are created before the row is attached, one per column with ColumnIndex equal
        /// to its position, and the layout is recomputed afterwards.
        /// </summary>
        public TableRowItem AddRow()
        {

            TableRowItem row = new TableRowItem();
            row.InitNew(true);
            for (int i = 0; i < Columns.Count; i++)
            {
                TableCellItem cell = new TableCellItem();
                cell.ColumnIndex = i;
                cell.InitNew(false);
                row.AddItem(cell);
            }

            AddItem(row);

            UpdateLayout();
            return row;
        }


        /// <summary>
        /// The table icon is cached per type through GetImage and SetImage, in the same way as for
        /// cells.
        /// </summary>
        internal override Image Image
        {
            get
            {
                if (image == null)
                {
                    image = GetImage(typeof(TableItem));
                    if (image == null)
                    {
                        base.Image = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.Table.png");
                        SetImage(typeof(TableItem), image);
                    }
                }
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }
            public override void Paint(PaintArgs e)
        {
            base.Paint(e);
            if (e.LayoutType != LayoutType.Content)
                return;
            if (this.GetBounds() == RectangleF.Empty)
            {
            }
        }

        /// <summary>
        /// Does nothing until the UI has a Sheet. For each row, the cell list is rebuilt in Columns
        /// order: a cell found for a column by row.GetItem is reused, a missing cell is created
        /// bound to that column, and cells matching no column are dropped. The row's Items are
        /// cleared and refilled only when something changed. Example: after a column is inserted at
        /// index 0, each existing cell's live ColumnIndex rises by one while its position does not,
        /// so every row is rebuilt with a new first cell.
        /// </summary>
        public void UpdateCells()
        {
            if(ItemUI.Sheet==null)
                return;
            foreach (BaseItem item in Items)
            {
                // Every child is treated as a row; a non-row child would leave row null.
                TableRowItem row = item as TableRowItem;
                BaseItemsList cells = new BaseItemsList();
                BaseItemsList removeRow=new BaseItemsList();
                removeRow.AddRange(item.Items);
                bool needUpdate=false;
                foreach (TableColumnItem col in Columns)
                {
                    TableCellItem cell = row.GetItem(col);
                    if (cell != null)
                    {
                        removeRow.Remove(cell);
                        // A cell whose column index no longer equals its position in the row
                        // forces a rebuild, which keeps positions and ColumnIndex aligned for
                        // GetCell and MergeSameCells.
                        if (cell.ColumnIndex != cell.Index)
                        {
                            needUpdate = true;
                        }
                    }
                    else
                    {
                        needUpdate = true;
                        cell = new TableCellItem();
                        cell.Column = col;
                        cell.InitNew(false);
                    }
                    cells.Add(cell);
                }
                if (removeRow.Count > 0)
                    needUpdate = true;
                if(needUpdate)
                {
                    row.Items.Clear();
                    foreach (BaseItem cell in cells)
                    {
                        row.AddItem(cell);
                    }
                }
            }
        }


        public override float Height
        {
            get
            {
                return base.Height;
            }
            // Setting the height also pins MinHeight and MaxHeight to it, so the table keeps
            // exactly that height.
            set
            {
                base.Height = value;
                this.MinHeight = Height;
                this.MaxHeight = Height;
            }
        }
        /// <summary>
        /// Stretches each row to the table's left and right edges, optionally lets each item lay
        /// itself out, and then stacks the rows downward from Top by their heights. With AutoSize,
        /// Bottom moves to the end of the last row and the height limits are pinned to the result;
        /// an empty table gets height 0. Example: Top 10 with rows 5 and 7 high places them at 10
        /// and 15, and Bottom becomes 22.
        /// </summary>
        public void UpdateRows(bool updateLayout)
        {
            float top = Top;
            foreach (BaseItem item in Items)
            {
                TableRowItem row = item as TableRowItem;
                if (row != null)
                {
                    row.Bounds = RectangleF.FromLTRB(Left, row.Bounds.Top, Right, row.Bounds.Bottom);
                }
                if(updateLayout)
                    item.UpdateLayout();
                if (row != null)
                {
                    row.Top = top;
                    top += row.Height;
                }
            }
            if (AutoSize)
            {
                Bottom = top;
                if (this.Items.Count == 0)
                    Height = 0;

                MinHeight = Height;
                MaxHeight = Height;
            }
        }

        bool dontCrop = false;

        [DisplayName("Не разрывать")]
        [Category("Внешний вид")]
        [Description("Не разрывать таблицу при переносе на другой лист")]
        public bool DontCrop
        {
            get { return dontCrop; }
            set { dontCrop = value; }
        }

        /// <summary>
        /// Free space runs from the bottom of the last item, or from Top when the table is empty,
        /// down to Bottom. The result is true when the summed row heights fit, including an exact
        /// fit. Example: Bottom 100 with the last row ending at 80, and rows of 12 and 8, gives 20
        /// ≥ 20, so true.
        /// </summary>
        public bool CanAddRows(List<TableRowItem> rows)
        {
            float top = Top;
            if (Items.Count > 0)
                top = (Items[Items.Count - 1] as RectangleItem).Bottom;
            float rowsH = 0;
            foreach (TableRowItem row in rows)
            {
                rowsH += row.Height;
            }
            if (Bottom - top >= rowsH)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Applies the same free-space test as CanAddRows to a single row.
        /// </summary>
        public bool CanAddRow(TableRowItem row)
        {
            float top = Top;
            if (Items.Count > 0)
                top = (Items[Items.Count-1] as RectangleItem).Bottom;
            if (Bottom - top >= row.Height)
                return true;
            else
                return false;
        }

        internal override bool NeedUpdateAnchors { get { return false; } }
        /// <summary>
        /// An empty auto-sized table that is not a template collapses to height 0 and, when docked
        /// Fill inside a cell, passes that height and its limits on to the cell. Before the first
        /// base layout, row height limits are cleared to 0. After it, the columns are re-owned,
        /// cells are realigned, rows are stacked, percentage rows are grown, and cell widths and
        /// positions are set. The base layout then runs once more over the final geometry.
        /// </summary>
        public override void UpdateLayout()
        {
            if (Items.Count == 0 && AutoSize && !IsTemplate)
            {
                Height = 0;

                MinHeight = Height;
                MaxHeight = Height;
                if (Parent is TableCellItem && Dock == System.Windows.Forms.DockStyle.Fill)
                {
                    TableCellItem cell = Parent as TableCellItem;

                    cell.Height = Height;

                    cell.MinHeight = MinHeight;
                    cell.MaxHeight = MaxHeight;
                }
            }
            foreach (BaseItem item in Items)
            {
                TableRowItem row = item as TableRowItem;
                if (row != null)
                {

                    row.MaxHeight = 0;
                    row.MinHeight = 0;
                }
            }
            base.UpdateLayout();

            foreach (TableColumnItem col in Columns)
            {
                // Re-owning every column keeps Index and the column's ToString working for columns
                // that reached the list without an owner.
                col.Owner = this;
            }
            
            UpdateCells();
            UpdateRows(false);
            bool nextH = true;

            // h starts as the table height and loses the height of every fixed row, leaving the
            // space for percentage rows, while pH sums their percentages.
            float h = Height;
            float pH = 0;


            foreach (TableRowItem row in Items)
            {
                if (row != null)
                {
                    if (row is TableRowItem)
                    {
                        if (row.PercentHeight == 0)
                        {
                            h -= row.Height;
                        }
                        else
                        {
                            pH += row.PercentHeight;
                        }
                    }
                }
            }
            // Dividing by the summed fraction gives each percentage row its share of the remaining
            // height, relative to the other percentage rows. Example: a table of height 100 with a
            // fixed row of 20 and two rows at 50 percent gives h 80 and pH 1.0, so each row gets
            // 40. A row is only ever grown to its share, never shrunk.
            pH /= 100;
            float percents = 0;
            float paddings = 0;
            TableCellItem percCell = null;
            foreach (TableRowItem row in Items)
            {
                if (row != null)
                {
                     if (row.PercentHeight != 0)
                        {
                            float newH = Converter.Round((h * row.PercentHeight / pH / 100));
                            if (row.Height < newH)
                                row.Height = newH;
                        }
                }
            }
            foreach (BaseItem item in Items)
            {
                TableRowItem row = (item as TableRowItem);
                if (row != null)
                {
                    // ограничиваем максимальную ширину ячеек
                    float maxW = row.Width;
                    foreach (TableCellItem cell in row.Items)
                    {

                        TableColumnItem col = GetColumn(cell.ColumnIndex);
                        if (col!=null && !col.Percent)
                        {
                            maxW -= col.Width;
                            cell.Width = col.Width;
                        }
                    }

                    // растягиваем ячейки
                    percents = 0;
                    paddings = 0;
                    percCell = null;
                    foreach (TableCellItem cell in row.Items)
                    {
                        TableColumnItem col = GetColumn(cell.ColumnIndex);
                        if (col != null && col.Percent)
                        {
                            // Each percentage column takes its rounded share of the width left by
                            // the fixed columns.
                            cell.Width = Converter.Round((maxW * (float)col.Width / 100f));
                            paddings += cell.Width;
                            percents += col.Width;
                            percCell = cell;
                        }
                    }
                    //  коррекция ширины ячейки - компенсация недопоказа из-за округлений
                    if (percCell != null)
                    {
                        float newRight = Converter.Round(maxW * percents / 100);
                        percCell.Width += (newRight - paddings);
                    }

                    // раставляем и растягиваем ячейки по высоте
                    float left = row.Left;
                    foreach (TableCellItem cell in row.Items)
                    {
                        cell.Top = row.Top;
                        cell.Height = row.Height;
                        cell.Left = left;
                        left += cell.Width;
                    }
                    
                }

                
            }
            
            base.UpdateLayout();
            
        }

        /// <summary>
        /// row and column are positions in Items and in that row's Items, not ColumnIndex values.
        /// Only the upper bound is checked, so callers pass non-negative indexes, and an index past
        /// the end gives null.
        /// </summary>
        public TableCellItem GetCell(int row, int column)
        {
            TableCellItem c = null;
            if (Items.Count > row)
            {
                BaseItem r = Items[row];
                if (r.Items.Count > column)
                    c = r.Items[column] as TableCellItem;
            }
            return c;
        }

        /// <summary>
        /// For each uncovered cell flagged SameSpanX, the scan moves right while the next cell is
        /// also flagged and either has the same text or is already covered, and SpanX is set to
        /// cover the run. SameSpanY scans downward through the column in the same way. Setting a
        /// span runs SetSpan, which marks the covered cells 0×0, so later cells in the loop are
        /// skipped. Example: texts A, A, A, B in one fully flagged row give the first cell SpanX 3,
        /// and the next two cells get span 0.
        /// </summary>
        public void MergeSameCells()
        {
            foreach(BaseItem item in Items)
            {
                TableRowItem row=item as TableRowItem;
                if(row!=null)
                {
                    foreach (TableCellItem cell in row.Items)
                    {
                        if (cell.SameSpanX && cell.SpanX > 0)
                        {
                            int currRow = cell.RowIndex;
                            // ColumnIndex is used as a position for GetCell, which holds because
                            // UpdateCells keeps the two aligned.
                            int nextCol = cell.ColumnIndex + 1;
                            int currCellCol = cell.ColumnIndex;
                            while (nextCol != -1)
                            {
                                TableCellItem c = GetCell(currRow, nextCol);
                                if (c != null && c.SameSpanX)
                                {
                                    if (c.IsItemsSame(cell) || c.SpanX == 0)
                                    {
                                        currCellCol = nextCol;
                                        nextCol++;
                                    }
                                    else
                                    {
                                        nextCol = -1;
                                    }
                                }
                                else
                                {
                                    nextCol = -1;
                                }
                            }

                            if (currCellCol != cell.ColumnIndex)
                            {
                                cell.SpanX = currCellCol - cell.ColumnIndex + 1;
                            }
                        }


                        if (cell.SameSpanY && cell.SpanY > 0)
                        {
                            int prevRow = cell.RowIndex + 1;
                            int currCellRow = cell.RowIndex;
                            int currColumn = cell.ColumnIndex;
                            while (prevRow != -1)
                            {
                                TableCellItem c = GetCell(prevRow, currColumn);
                                if (c != null && c.SameSpanY)
                                {
                                    if (c.IsItemsSame(cell) || c.SpanY==0)
                                    {
                                        currCellRow = prevRow;
                                        prevRow++;
                                    }
                                    else
                                    {
                                        prevRow = -1;
                                    }
                                }
                                else
                                {
                                    prevRow = -1;
                                }
                            }

                            if (currCellRow != cell.RowIndex)
                            {
                                cell.SpanY = currCellRow - cell.RowIndex + 1;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the column at that index, or null when the index is negative or past the end.
        /// </summary>
        public TableColumnItem GetColumn(int index)
        {
            if (Columns.Count > index && index>=0)
                return Columns[index];
            return null;
        }

        
    }
}
