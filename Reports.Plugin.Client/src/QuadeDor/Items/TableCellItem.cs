/*
 * Represents one cell of a table row. It stores the cell's column position, its span in columns
 * and rows, and two flags for merging with neighbours that have equal text, and it saves these as
 * XML attributes, omitting values that match the template. RowIndex comes from the parent row.
 * ColumnIndex is looked up in the owning table's Columns once a column is bound, and otherwise
 * falls back to a stored number. Setting SpanX or SpanY goes through SetSpan, which resets the
 * cells under the old span to 1×1 and marks the cells under the new span with 0×0. GetBounds then
 * gives a spanning cell a rectangle reaching to its last covered neighbour, and gives a covered
 * cell an empty rectangle.
 */
using System;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using Reports.Plugin.QuadeDor.Service;
using QuadeDor.UI;
using Reports.Plugin;
using System.ComponentModel.Design;

namespace QuadeDor.Items
{
    public class TableCellItem : SimpleTextItem
    {
        public TableCellItem()
        {
            Name = "Ячейка";
        }

        /// <summary>
        /// Span and merge flags are written when they differ from the template, or from the default
        /// when there is no template. ColumnIndex is written whenever there is no template or it
        /// differs from it, so a cell read back keeps its column even with no template.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Every cast of Template assumes the template is itself a TableCellItem; any other
            // type throws InvalidCastException here.
            if (this.Template == null || ((TableCellItem)this.Template).ColumnIndex != this.ColumnIndex)
                writer.WriteAttributeString("ColumnIndex", this.ColumnIndex.ToString());
            if ((this.Template == null && this.SpanX != 1) || (this.Template != null && ((TableCellItem)this.Template).SpanX != this.SpanX))
                writer.WriteAttributeString("SpanX", this.SpanX.ToString());
            if ((this.Template == null && this.SpanY != 1) || (this.Template != null && ((TableCellItem)this.Template).SpanY != this.SpanY))
                writer.WriteAttributeString("SpanY", this.SpanY.ToString());
            if ((this.Template == null && this.SameSpanX) || (this.Template != null && ((TableCellItem)this.Template).SameSpanX != this.SameSpanX))
                writer.WriteAttributeString("SameSpanX", this.SameSpanX.ToString());
            if ((this.Template == null && this.SameSpanY) || (this.Template != null && ((TableCellItem)this.Template).SameSpanY != this.SameSpanY))
                writer.WriteAttributeString("SameSpanY", this.SameSpanY.ToString());
        }

        /// <summary>
        /// Each attribute falls back to the template's value when absent, and keeps the field's
        /// current value when there is no template either, which mirrors what WriteAttributes
        /// omits. Spans and merge flags go straight into the backing fields, so loading never runs
        /// SetSpan and leaves neighbouring cells untouched. A malformed number or boolean makes
        /// int.Parse or Boolean.Parse throw FormatException.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string attr;
            attr = reader.GetAttribute("ColumnIndex");
            if (attr != null)
                this.ColumnIndex = int.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.ColumnIndex = ((TableCellItem)this.Template).ColumnIndex;
                }
            }
            attr = reader.GetAttribute("SpanX");
            if (attr != null)
                this.spanX = int.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.spanX = ((TableCellItem)this.Template).SpanX;
                }
            }
            attr = reader.GetAttribute("SpanY");
            if (attr != null)
                this.spanY = int.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.spanY = ((TableCellItem)this.Template).SpanY;
                }
            }
            attr = reader.GetAttribute("SameSpanX");
            if (attr != null)
                this.sameSpanX = Boolean.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.sameSpanX = ((TableCellItem)this.Template).SameSpanX;
                }
            }
            attr = reader.GetAttribute("SameSpanY");
            if (attr != null)
                this.sameSpanY = Boolean.Parse(attr);
            else
            {
                if (this.Template != null)
                {
                    this.sameSpanY = ((TableCellItem)this.Template).SameSpanY;
                }
            }

        }

        /// <summary>
        /// The cell-specific values are copied only when the source is a cell, and the base
        /// parameters are copied in every case. The source's ColumnIndex is its live index, but its
        /// column reference is not taken. Spans go into fields, so SetSpan does not run against
        /// this cell's table.
        /// </summary>
        protected override void CopyParams(BaseItem source)
        {
            TableCellItem tableCell = source as TableCellItem;
            if (tableCell != null)
            {
                this.ColumnIndex = tableCell.ColumnIndex;
                this.spanX = tableCell.SpanX;
                this.spanY = tableCell.SpanY;
                this.sameSpanX = tableCell.SameSpanX;
                this.sameSpanY = tableCell.SameSpanY;
            }
            base.CopyParams(source);
        }


        /// <summary>
        /// A cell may only be placed into a TableRowItem, and only when the base rules also accept
        /// that target.
        /// </summary>
        public override bool CanAddItemTo(BaseItem item)
        {
            if(item is TableRowItem && base.CanAddItemTo(item))
                return true;
            return false;
        }
        public override void AddItem(BaseItem item)
        {
            base.AddItem(item);
        }
        /// <summary>
        /// Fallback column number, used while no column object is bound or the cell is outside a
        /// table.
        /// </summary>
        private int columnIndex;
        /// <summary>
        /// Cached column object, bound lazily by the Column getter or assigned directly by
        /// TableItem.UpdateCells.
        /// </summary>
        private TableColumnItem column;

        /// <summary>
        /// The parent row's Index serves as the row number; a detached cell reports -1.
        /// </summary>
        [DebugBrowsable]
        public int RowIndex
        {
            get
            {
                if (this.Parent != null)
                    return this.Parent.Index;
                return -1;
            }
        }
        /// <summary>
        /// With a bound column and a cell inside a row of a table, the index is read live from the
        /// table's Columns, so inserting a column before this one shifts the value, and IndexOf
        /// yields -1 if the column was removed. In every other case the stored number is returned.
        /// </summary>
        [DebugBrowsable]
        public int ColumnIndex
        {
            get
            {
                if (this.Parent != null && this.Parent.Parent != null && this.column != null)
                    return ((TableItem)this.Parent.Parent).Columns.IndexOf(this.column);
                return this.columnIndex;
            }
            set { columnIndex = value; }
        }

        /// <summary>
        /// The column is bound from the stored ColumnIndex the first time it is read while the cell
        /// is inside a table, and only when that index is in range. For example, index 2 in a
        /// two-column table leaves it null and the lookup is retried on later reads. The
        /// grandparent is assumed to be a TableItem.
        /// </summary>
        [DebugBrowsable]
        public TableColumnItem Column
        {
            get
            {
                if (this.Parent != null && this.Parent.Parent != null && this.column == null)
                {
                    if (((TableItem)this.Parent.Parent).Columns.Count > this.ColumnIndex && this.ColumnIndex >= 0)
                        this.column = ((TableItem)this.Parent.Parent).Columns[this.ColumnIndex];
                }
                return this.column;
            }
            set { column = value; }
        }

        protected override BaseUI GetUI()
        {
            return new TableCellUI();
        }

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
        }

        /// <summary>
        /// Cells count as the same for merging when their Text values are equal; no other property
        /// is compared.
        /// </summary>
        internal bool IsItemsSame(TableCellItem item)
        {
            bool ret=false;
            if (item.Text == this.Text)
                ret = true;
            return ret;
        }
        /// <summary>
        /// The merge flags are read by TableItem.MergeSameCells.
        /// </summary>
        bool sameSpanX = false;
        bool sameSpanY = false;
        /// <summary>
        /// A span of 1 is a normal cell, a larger span covers neighbours, and 0 marks a cell hidden
        /// under another cell's span.
        /// </summary>
        int spanX = 1;
        int spanY = 1;

        /// <summary>
        /// x holds the row and y the column, both used as positions in GetCell. The first pass uses
        /// the old span to reset every covered cell to 1×1. The span is then replaced, and the
        /// second pass marks every cell under the new span, except this one, with 0×0. Example: a
        /// cell at row 0, column 1 going from SpanX 1 to 3 marks cells (0,2) and (0,3). Cells
        /// beyond the table come back null and are skipped. Neighbours' fields are written
        /// directly, so their own SetSpan never cascades. The cell must be inside a table.
        /// </summary>
        internal void SetSpan(int sX, int sY)
        {
            int x = RowIndex;
            int y = ColumnIndex;

            for (int i = x; i < x + spanY; i++)
            {
                for (int j = y; j < y + spanX; j++)
                {
                    TableCellItem c = this.TableItem.GetCell(i, j);
                    if (c!=this && c!=null)
                    {
                        c.spanX = 1;
                        c.spanY = 1;
                    }
                }
            }
            this.spanX = sX;
            this.spanY = sY;
            for (int i = x; i < x + spanY; i++)
            {
                for (int j = y; j < y + spanX; j++)
                {
                    TableCellItem p = this.TableItem.GetCell(i, j);
                    if (p != this && p!=null)
                    {
                        p.spanX = 0;
                        p.spanY = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the ancestors and returns the nearest TableItem, so a cell in a nested table gets
        /// the inner table; it returns null when there is none.
        /// </summary>
        [DebugBrowsable]
        public TableItem TableItem
        {
            get
            {
                for (BaseItem item = this.Parent; item != null; item = item.Parent)
                {
                    if (item is TableItem)
                        return item as TableItem;
                }
                return null;
            }
        }

        /// <summary>
        /// A span of -1 in the data cell means no span was given, so the current value is kept. Any
        /// other value goes through the setter and therefore through SetSpan.
        /// </summary>
        public override void SetDataValue(TableCell cell)
        {
            base.SetDataValue(cell);
            if(cell.SpanX!=-1)
            this.SpanX = cell.SpanX;
            if(cell.SpanY!=-1)
            this.SpanY = cell.SpanY;
        }

        [DisplayName("Количество столбцов")]
        [Category("Геометрия")]
        [Description("Количество столбцов занимаемых элементом")]
        public int SpanX
        {
            get { return spanX; }
            // The setter keeps the current row span and lets SetSpan rearrange the covered cells.
            set { SetSpan(value,spanY); }
        }

        [DisplayName("Количество строк")]
        [Category("Геометрия")]
        [Description("Количество строк занимаемых элементом")]
        public int SpanY
        {
            get { return spanY; }
            // The setter keeps the current column span and lets SetSpan rearrange the covered
            // cells.
            set { SetSpan(spanX,value); }
        }

        
        /// <summary>
        /// The cell is visible only when its owning table, its parent row and the cell itself are
        /// all visible; it needs both a table ancestor and a parent.
        /// </summary>
        public override bool IsVisibleNow
        {
            get 
            {
                if (!this.TableItem.Visible)
                    return false;
                if (!this.Parent.Visible)
                    return false;

                return this.Visible;
            }
        }

        
        public override void Paint(PaintArgs e)
        {
            base.Paint(e);
            if (this.GetBounds() == RectangleF.Empty)
            {
            }
        }

        /// <summary>
        /// The neighbour is found by position in the parent row's Items, not by ColumnIndex. The
        /// first item gets null, as does a previous item that is not a cell.
        /// </summary>
        [Browsable(false)]
        public TableCellItem LeftCell
        {
            get {
                int i = Parent.Items.IndexOf(this);
                if (i > 0)
                {
                    return Parent.Items[i - 1] as TableCellItem;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// The neighbour is found by position in the parent row; the last item gets null.
        /// </summary>
        public TableCellItem RightCell
        {
            get
            {
                int i = Parent.Items.IndexOf(this);
                if (i < Parent.Items.Count - 1)
                {
                    return Parent.Items[i + 1] as TableCellItem;
                }
                else
                    return null;
            }
        }
        
        /// <summary>
        /// Takes the item at the same position in the previous row. That row is assumed to be a
        /// TableRowItem holding an item at this position.
        /// </summary>
        public TableCellItem TopCell
        {
            get
            {
                int i = Parent.Parent.Items.IndexOf(Parent);
                int j=Parent.Items.IndexOf(this);
                if (i > 0 && j!=-1)
                {
                    TableRowItem tr=Parent.Parent.Items[i-1] as TableRowItem;
                    return tr.Items[j] as TableCellItem;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Takes the item at the same position in the next row. That row is assumed to be a
        /// TableRowItem holding an item at this position.
        /// </summary>
        public TableCellItem BottomCell
        {
            get
            {
                int i = Parent.Parent.Items.IndexOf(Parent);
                int j=Parent.Items.IndexOf(this);
                if (i < Parent.Parent.Items.Count - 1 && j!=-1)
                {
                    TableRowItem tr = Parent.Parent.Items[i + 1] as TableRowItem;
                    return tr.Items[j] as TableCellItem;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// The icon is shared per type through GetImage and SetImage; when none is cached, it is
        /// loaded from the embedded resource and then registered.
        /// </summary>
        internal override Image Image
        {
            get
            {
                if (image == null)
                {
                    image = GetImage(typeof(TableCellItem));
                    if (image == null)
                    {
                        base.Image = (Image)global::Service.ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.Grid-Select Cell-2.png");
                        SetImage(typeof(TableCellItem), image);
                    }
                }
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }

        /// <summary>
        /// When set, MergeSameCells widens this cell over the following flagged cells in its row
        /// that have the same text.
        /// </summary>
        [DisplayName("Объединять одинаковые столбцы")]
        [Category("Геометрия")]
        [Description("Объединять столбцы с одинаковыми данными")]
        public bool SameSpanX
        {
            get { return sameSpanX; }
            set { sameSpanX = value; }
        }

        /// <summary>
        /// When set, MergeSameCells extends this cell down over the flagged cells in its column
        /// that have the same text.
        /// </summary>
        [DisplayName("Объединять одинаковые строки")]
        [Category("Геометрия")]
        [Description("Объединять строки с одинаковыми данными")]
        public bool SameSpanY
        {
            get { return sameSpanY; }
            set { sameSpanY = value; }
        }

        
        /// <summary>
        /// A spanning cell steps SpanX−1 times with RightCell to find its right edge and SpanY−1
        /// times with BottomCell to find its bottom edge, then returns the rectangle from its own
        /// left and top to those edges. Example: SpanX 2 and SpanY 3 take the right of the next
        /// cell and the bottom of the cell two rows below this one. Covered cells return an empty
        /// rectangle, and 1×1 cells use the base bounds.
        /// </summary>
        public override RectangleF GetBounds()
        {
            TableCellItem item = this;
            TableCellItem item2 = this;
            if (SpanX > 1 || SpanY > 1)
            {
                int i = 1;
                while (i < spanX && item != null)
                {
                    item = item.RightCell;
                    i++;
                }
                i = 1;
                // The downward walk stops at the last row instead of failing, so a span reaching
                // past the table ends at its bottom edge.
                while (i < spanY && item != null && item2.BottomCell!=null)
                {
                    item2 = item2.BottomCell;
                    i++;
                }

                // If the row ran out of cells to the right, the plain Bounds are used instead of a
                // merged rectangle.
                if (item != null)
                    return RectangleF.FromLTRB(Left, Top, item.Right, item2.Bottom);
                else
                    return Bounds;
            }
            else if (SpanX == 0 || SpanY == 0)
                return RectangleF.Empty;
            else
                return base.GetBounds();
        }
    }
}
