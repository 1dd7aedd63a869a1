/*
 * Base designer view of a document item, bound to an Owner item. It finds its SheetItemControl and
 * DocumentItemControl by walking from the owner to its page and the page's parent, then reading
 * their PageUI or DocumentUI. GetArgs and GetRectangle shift control coordinates into page
 * coordinates before hit-testing. Subclasses override the virtual hooks for painting, selection,
 * cursors, mouse input and snap lines; the defaults select nothing and give no snap lines. The
 * context menu lists document meta tables with their columns, and clicking an entry rebinds the
 * owner's data table or cell and refreshes the sheet.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Reports.Plugin;
using QuadeDor.Items;

using DevExpress.XtraBars;
using System.Drawing.Drawing2D;
using QuadeDor.Designer;

using QuadeDor.Designer.Controls;
using Calculation;
using System.Collections.Generic;

namespace QuadeDor.UI
{
    /// <summary>
    /// Базовый класс для ui-представления элементов документа
    /// </summary>
    public class BaseUI : IDisposable
    {
        /// <summary>
        /// Resolves the owner's page, which is the element's Page or the owner itself when it is a
        /// page; the PageItem test runs second, so it wins if both match. Page Location is
        /// truncated to int and subtracted, along with the margins converted from millimetres to
        /// pixels. Example: Location (100,50), margins of 20 and 10 pixels, mouse at (150,80) gives
        /// (30,20). Button, click count and wheel delta are kept. Without a page, e is returned
        /// unchanged.
        /// </summary>
        internal System.Windows.Forms.MouseEventArgs GetArgs(System.Windows.Forms.MouseEventArgs e)
        {
            PageItem ownerPage = null;
            if (Owner is PageElementItem)
                ownerPage = ((Owner as PageElementItem).Page);
            if (Owner is PageItem)
                ownerPage = (Owner as PageItem);
            if (ownerPage != null)
            {
                int x = ownerPage.Converter.ConvertMMToPixels(ownerPage.LeftMargin, false);
                int y = ownerPage.Converter.ConvertMMToPixels(ownerPage.TopMargin, false);
                return new MouseEventArgs(e.Button, e.Clicks, e.X - (int)ownerPage.Location.X - x, e.Y - (int)ownerPage.Location.Y - y, e.Delta);
            }
            return e;
        }

        /// <summary>
        /// Applies the same page and margin shift as GetArgs to all four edges, so width and height
        /// stay the same and only the position moves.
        /// </summary>
        internal Rectangle GetRectangle(Rectangle rect)
        {
            int lx = rect.Left;
            int ly = rect.Top;
            int rx = rect.Right;
            int ry = rect.Bottom;

            PageItem ownerPage = null;
            if (Owner is PageElementItem)
                ownerPage = ((Owner as PageElementItem).Page);
            if (Owner is PageItem)
                ownerPage = (Owner as PageItem);

            if (ownerPage != null)
            {
                int x = ownerPage.Converter.ConvertMMToPixels(ownerPage.LeftMargin, false);
                int y = ownerPage.Converter.ConvertMMToPixels(ownerPage.TopMargin, false);
                lx = lx - (int)ownerPage.Location.X - x;
                ly = ly - (int)ownerPage.Location.Y - y;
                rx = rx - (int)ownerPage.Location.X - x;
                ry = ry - (int)ownerPage.Location.Y - y;
            }
            return Rectangle.FromLTRB(lx, ly, rx, ry);
        }

        /// <summary>
        /// True only while the sheet's CreationItem is this Owner; without a sheet it is false.
        /// </summary>
        public bool Creation
        {
            get
            {
                if (Sheet != null)
                    return Sheet.CreationItem == Owner;
                return false;
            }
        }

        /// <summary>
        /// Nullable so that "no start point" can be told apart from (0,0); it is null until set.
        /// </summary>
        public Point? StartCreationPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                this.startPoint = value;
            }
        }

        public bool CreateExisted
        {
            get
            {
                return this.createExisted;
            }
            set
            {
                this.createExisted = value;
            }
        }

        bool selected;
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }

        /// <summary>
        /// Returns a new empty list on every call, because overrides such as PageUI add to the list
        /// they get back.
        /// </summary>
        internal virtual List<float> GetSnapPoints(bool x)
        {
            return new List<float>();
        }

        /// <summary>
        /// Метод прорисовки выделения элемента и экранных меню
        /// </summary>
        /// <param name="e">Параметры прорисовки</param>
        public virtual void Paint(UIPaintArgs e)
        {
            if (Sheet == null)
                return;
            if (Sheet.Selected.Count == 1)
            {
                if (Selected)
                {
                }
                else
                {
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// Static, so one value is shared by every BaseUI instance, and assigning it changes the
        /// colour for all of them.
        /// </summary>
        public static Color SelectionColor = Color.Azure;
        BaseItem owner;
        public BaseItem Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// Проверка может ли элмент быть выделен
        /// </summary>
        /// <param name="e">Позиция мыши</param>
        /// <param name="selectionRect">Прямоугольник выделения</param>
        /// <returns></returns>
        public virtual bool CanSelect(MouseEventArgs e, Rectangle selectionRect)
        {
            // Default hit test for rectangle selection rejects everything; subclasses supply real
            // geometry.
            return false;
        }
        /// <summary>
        /// Проверка может ли элмент быть выделен
        /// </summary>
        /// <param name="e">Позиция мыши</param>
        /// <returns></returns>
        public virtual bool CanSelect(MouseEventArgs e)
        {
            // Default point hit test; PageUI overrides it to test the page area.
            return false;
        }
        /// <summary>
        /// Проверка может ли элмент быть снят с выделения
        /// </summary>
        /// <param name="e">Позиция мыши</param>
        /// <returns></returns>
        public virtual bool CanUnselect(MouseEventArgs e)
        {
            // By default an item may always be unselected.
            return true;
        }
        /// <summary>
        /// Прямоугольник экранного меню
        /// </summary>
        public virtual Rectangle GetMenuRectangle()
        {
            // Rectangle.Empty means the item has no on-screen menu area.
            return Rectangle.Empty;
        }

        /// <summary>
        /// Builds one check-dropdown button per meta table and attaches a popup with one button per
        /// column; only the table buttons go into the returned array. A null MetaTables yields an
        /// empty array. Tag carries the Table or TableColumn for the click handlers. When any table
        /// exists, Sheet and its DesignerForm must be available to reach the BarManager.
        /// </summary>
        public virtual BarItem[] GetContextMenu()
        {
            List<BarItem> items = new List<BarItem>();
            List<Table> tables = new List<Table>();
            if (Owner.Document.MetaTables != null)
                tables.AddRange(Owner.Document.MetaTables);
            foreach (Table t in tables)
            {
                BarButtonItem parent = new BarButtonItem();

                parent.ButtonStyle = BarButtonStyle.CheckDropDown;
                BarManager bm = Sheet.DesignerForm.BarManager;
                PopupMenu pm = new PopupMenu(bm);
                parent.DropDownControl = pm;
                parent.Caption = "Таблица " + t.Name;
                parent.ItemClick += new ItemClickEventHandler(table_Click);
                parent.Tag = t;
                // A table is pressed either when it is the TableItem's own TableName or when it
                // equals the owner's DataTableName; either match sets Down.
                if (this.Owner is TableItem)
                {
                    if (t.Name == (this.Owner as TableItem).TableName)
                    {
                        parent.Down = true;
                    }
                }
                if (t.Name == this.Owner.DataTableName)
                {
                    parent.Down = true;
                }
                items.Add(parent);

                foreach (TableColumn tc in t.Columns)
                {
                    string caption = tc.Name;
                    // A column named "Sum" with caption "Total" shows as "Sum (Total)"; with a
                    // null caption only the name is shown.
                    if (tc.Caption != null)
                        caption += string.Format(" ({0})", tc.Caption);
                    BarButtonItem item = new BarButtonItem();
                    item.Caption = caption;
                    item.Glyph = tc.Image;
                    item.ItemClick += new ItemClickEventHandler(item_Click);
                    // The current cell is marked only inside the pressed table, so a column name
                    // that repeats in another table is not highlighted there.
                    if (tc.Name == this.Owner.DataCellName && parent.Down)
                    {
                        item.ButtonStyle = BarButtonStyle.DropDown;
                        item.Down = true;
                    }
                    item.Tag = tc;
                    pm.AddItem(item);
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// A TableItem becomes a data table bound by TableName; any other owner has its
        /// DataTableName set. The sheet is then redrawn.
        /// </summary>
        void table_Click(object sender, ItemClickEventArgs e)
        {
            if (Owner is TableItem)
            {
                (Owner as TableItem).IsDataTable = true;
                (Owner as TableItem).TableName = (e.Item.Tag as Table).Name;
            }

            else
            {
                Owner.DataTableName = (e.Item.Tag as Table).Name;
            }
            Sheet.Refresh();
        }

        void item_Click(object sender, ItemClickEventArgs e)
        {
            // The page is snapshotted into undo before the assignments, and only when the column
            // or its table actually changes. Re-clicking the current column therefore adds no undo
            // entry. The cast assumes the owner is a page element.
            if (Owner.DataCellName != (e.Item.Tag as TableColumn).Name || Owner.DataTableName != (e.Item.Tag as TableColumn).Owner.Name)
            {
                PageItem page = (Owner as PageElementItem).Page;
                Sheet.DesignerForm.UndoRedoMng.Do(page, "Изменение размера/расположения", false);
            }
            Owner.DataCellName = (e.Item.Tag as TableColumn).Name;
            // The table name comes from the column's owning table, so picking a column from
            // another table switches both bindings together.
            Owner.DataTableName = (e.Item.Tag as TableColumn).Owner.Name;
            Sheet.Refresh();
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {

        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {

        }

        /// <summary>
        /// Возвращает родительский SheetItemControl
        /// </summary>
        public SheetItemControl Sheet
        {
            get
            {
                // An element goes through its page's PageUI; a PageUI returns its own control.
                // Anything else, including an element with no page, yields null.
                if (Owner is PageElementItem && (Owner as PageElementItem).Page != null)
                {
                    return (((Owner as PageElementItem).Page.ItemUI as PageUI).SheetItemControl);
                }
                else if (this is PageUI)
                {
                    return (this as PageUI).SheetItemControl;
                }
                else return null;
            }
        }

        /// <summary>
        /// Prefers the document-level control and falls back to the sheet; the result is null when
        /// neither resolves.
        /// </summary>
        public IDocumentControl IDocumentControl
        {
            get
            {
                if (DocumentControl != null)
                    return DocumentControl;
                return Sheet;
            }
        }
        public DocumentItemControl DocumentControl
        {
            get
            {
                // Needs an element with a page and a page parent. The parent's UI is read as a
                // DocumentUI; a DocumentUI returns its own field.
                if (Owner is PageElementItem && (Owner as PageElementItem).Page != null && (Owner as PageElementItem).Page.Parent != null)
                {
                    return (((Owner as PageElementItem).Page.Parent.ItemUI as DocumentUI).DocumentItemControl);
                }
                else if (this is DocumentUI)
                {
                    return (this as DocumentUI).DocumentItemControl;
                }
                else return null;
            }
        }


        public virtual void OnMouseMove(MouseEventArgs e)
        {

        }

        private bool creation = false;
        /// <summary>
        /// The default cursor signals that nothing can be done at this point.
        /// </summary>
        public virtual System.Windows.Forms.Cursor GetCursor(System.Windows.Forms.MouseEventArgs e)
        {
            return System.Windows.Forms.Cursors.No;
        }
        QuadeDor.Designer.Controls.MenuButton button;
        /// <summary>
        /// Detaches the menu button from its parent control and drops the reference; a repeated
        /// call finds null and does nothing further.
        /// </summary>
        public virtual void Dispose()
        {
            if (button != null && button.Parent != null)
            {
                button.Parent.Controls.Remove(button);
            }
            button = null;
        }
        private Point? startPoint = null;
        bool createExisted = false;
    }
}
