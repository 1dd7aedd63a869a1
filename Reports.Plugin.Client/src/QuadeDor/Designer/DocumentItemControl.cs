/*
 * Shows a document's pages in a scrollable, owner-drawn view and passes mouse input on to the UI
 * objects of the page items. Assigning Document lays the pages out, recomputes the scroll ranges
 * and, when needed, makes the preview's active document match. Every paint runs UpdateLayout,
 * which turns the current scroll bar values into page positions. The mouse handlers choose their
 * target list by mode (visible items in selection mode, selected items in resize mode), then
 * update the selection and the cursor and forward the event. Two lists hold back and forward
 * document history, and SetSelected keeps each item's ItemUI.Selected flag in step with the
 * Selected list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using QuadeDor.Items;
using QuadeDor.UI;
using Reports.Plugin.QuadeDor.Viewer;

namespace QuadeDor.Designer
{
    public class DocumentItemControl : System.Windows.Forms.UserControl, IDocumentControl, IViewDocumentControl
    {
        QuadeDor.Items.DocumentItem document = null;
        /// <summary>
        /// Gap in pixels placed before each page during layout. NeedSize also adds it to the
        /// required size.
        /// </summary>
        const int PageOffset = 4;
        /// <summary>
        /// Set by UpdateLayout to the first page's on-screen position. GetSheetPoint adds it to
        /// points.
        /// </summary>
        Point pageLocation;
        private VScrollBar vScrollBar1;
        private HScrollBar hScrollBar1;
        internal FindReplaceManager FindReplaceManager = null; //вообще-то класс не обязательно здесь создавать
        
        /// <summary>
        /// prevdocuments works as a stack whose last entry is the most recent. nextdocuments works
        /// as a queue whose first entry is the next document.
        /// </summary>
        List<DocumentItem> prevdocuments = new List<DocumentItem>();
        List<DocumentItem> nextdocuments = new List<DocumentItem>();

        System.Drawing.RectangleF scrollBounds = System.Drawing.RectangleF.Empty;
                
        int bandOffset = 100;
        QuadeDor.Items.BaseItemsList selected = new BaseItemsList();
        bool selectionMode = true;
        bool creationMode = false;
        bool resizeMode = false;
        /// <summary>
        /// Nesting counter changed only by LockRefresh and UnlockRefresh, and read only through
        /// LockedRefresh.
        /// </summary>
        int lockRefreshCount = 0;
        /// <summary>
        /// Raised for the whole of each Refresh call, so IsRefreshing stays true while the control
        /// and the rulers repaint, including re-entrant calls.
        /// </summary>
        int isrefreshing = 0;
        bool bShowRealNum = false;
        System.ComponentModel.IContainer components = null;

        public DocumentItemControl()
        {
            //Разметка был в коде, теперь ее можно перетащить визуально.
            InitializeComponent();

            // With UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer, all drawing happens
            // in OnPaint into an off-screen buffer. ResizeRedraw repaints the whole control on
            // every resize rather than only the newly exposed strip.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            this.DoubleBuffered = true;

            // The manager gets this control at construction, so it exists before any document is
            // assigned.
            FindReplaceManager = new FindReplaceManager(this);
        }


        //Текущий документ. Без него работать не будет. Он создается в 
        //редакторе шаблона.

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuadeDor.Items.DocumentItem Document
        {
            get { return document; }
            set
            {
                document = value;
                ((document.ItemUI as QuadeDor.UI.DocumentUI)).DocumentItemControl = this;

                // The first page gets a fresh Converter. UpdateLayout and NeedSize use that one
                // converter to turn every page's millimetre height into pixels, so it must be set
                // before UpdateLayout runs.
                if (document != null && Document.Items.Count > 0)
                {
                    QuadeDor.Items.PageItem p = Document.Items[0] as QuadeDor.Items.PageItem;
                    p.Converter = new Converter();
                }

                // Layout has to come before SetScroll because NeedSize reads the page locations
                // that UpdateLayout has just written.
                UpdateLayout(true);
                SetScroll();



                if (PreviewControl != null)
                {
                    //может быть одинаковыми, если включен ReportOutline (в ViewDocumentControl)
                    //проверяем, что активен именно данный документ, чтобы не было вылетов с NullReferenceException
                    if (PreviewControl.ActiveDocumentControl == this)
                    {
                        // The preview's document is assigned only when it differs, so the same
                        // document is not pushed back to it again.
                        if (PreviewControl.ActiveDocument != Document)
                            PreviewControl.ActiveDocument = Document;
                    }
                }
            }
            
        }
        public List<DocumentItem> PrevDocuments
        {
            get { return prevdocuments; }
            set { prevdocuments = value; }
        }
        public List<DocumentItem> NextDocuments
        {
            get { return nextdocuments; }
            set { nextdocuments = value; }
        }
        public bool CanGoNext()
        {
            return NextDocuments.Count > 0;
        }
        public bool CanGoPrev()
        {
            return PrevDocuments.Count > 0;
        }
        /// <summary>
        /// Requires CanGoNext(). Example: with Prev [A], current B and Next [C, D], the result is
        /// Prev [A, B], current C and Next [D]. PrevDocument reverses this exactly.
        /// </summary>
        public void NextDocument()
        {
            DocumentItem prev = NextDocuments[0];
            NextDocuments.Remove(prev);
            PrevDocuments.Add(Document);
            // Assigning through the property reruns the full setter: layout, scroll ranges and
            // preview sync.
            Document = prev;

            Refresh();
        }
        /// <summary>
        /// Requires CanGoPrev(). It takes the last entry of PrevDocuments and puts the current
        /// document at the start of NextDocuments.
        /// </summary>
        public void PrevDocument()
        {
            DocumentItem next = PrevDocuments[PrevDocuments.Count - 1];
            PrevDocuments.RemoveAt(PrevDocuments.Count - 1);
            NextDocuments.Insert(0, Document);
            Document = next;

            Refresh();
        }
        /// <summary>
        /// Shifts a point by the first page's on-screen location. Example: (10, 20) with
        /// PageLocation (54, -96) gives (64, -76).
        /// </summary>
        public Point GetSheetPoint(Point p)
        {
            return new Point(p.X + PageLocation.X,
                p.Y + PageLocation.Y);
        }

        //Нужен ли скроллинг страниц?
        public void SetScroll()
        {
            if (document == null) return;



            // Each scroll range is the amount by which the needed size exceeds the client size,
            // floored at zero. Example: needed height 3000, client height 400 and 2 pages give rh
            // 2600, LargeChange 2600/2/6 = 216 and Maximum 2816.
            System.Drawing.Size required = NeedSize();
            System.Drawing.Size exist = ExistSize();
            int rh = required.Height - exist.Height;
            if (rh < 0) rh = 0;
            int rw = required.Width - exist.Width;
            if (rw < 0) rw = 0;
            vScrollBar1.Maximum = rh;
            if (Document.ItemsCount > 0)
                vScrollBar1.LargeChange = rh / Document.ItemsCount / 6;

            // Adding LargeChange to Maximum is needed because a WinForms scroll bar can only be
            // dragged to Maximum - LargeChange + 1. Without it, the last part of the document
            // could not be reached.
            vScrollBar1.Maximum += vScrollBar1.LargeChange;

            vScrollBar1.SmallChange = 5;
            vScrollBar1.Visible = vScrollBar1.Maximum > 0; //вертикальная прокрутка

            // The horizontal bar's visibility is decided from rw alone, before LargeChange is
            // added. When the content fits, rw is 0 and the bar is hidden.
            hScrollBar1.Maximum = rw;
            hScrollBar1.LargeChange = rw / 5;
            hScrollBar1.Visible = hScrollBar1.Maximum > 0;
            hScrollBar1.SmallChange = 5;
            hScrollBar1.Maximum += hScrollBar1.LargeChange;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize changes the client size, so both scroll ranges are recomputed.
            SetScroll();
        }

        /// <summary>
        /// Returns the pixel size the whole document needs, including room for any scroll bars that
        /// are visible. Width is the larger of the first page's width and the rightmost rectangle
        /// item plus the left margin, then converted. Height runs from the first page's top to the
        /// last page's bottom.
        /// </summary>
        private System.Drawing.Size NeedSize()
        {
            if (Document.Items.Count == 0) return new System.Drawing.Size(0, 0);
            
            PageItem page = Document.Items[0] as PageItem;

            float w = 0;
            if (hScrollBar1.Visible) w += hScrollBar1.Height;

            float h = 0;
            if (vScrollBar1.Visible) h += vScrollBar1.Width;

            // The horizontal bar's height ends up in the height total and the vertical bar's width
            // in the width total, each plus PageOffset and 5.
            int width = (int)(h + PageOffset + 5);
            int height = (int)(w + PageOffset + 5);


            PageItem lastpage = Document.Items[Document.Items.Count - 1] as PageItem;

            float w1 = page.Size.Width;
            float h1 = page.Size.Height;
            BaseItemsList allItems = Document.AllItems;

            foreach (BaseItem item in allItems)
            {
                RectangleItem r = item as RectangleItem;
                if (r != null)
                {
                    // Item right edges are compared in the same unit as the page size and are
                    // converted to pixels only after the loop.
                    w1 = Math.Max(w1, r.Right + page.LeftMargin);
                }


            }

            // Both locations include the same scroll offset, so taking their difference cancels
            // it. For example, first page Y -96 and last page Y 1804 with a 1100 px page height
            // give 3000.
            height += (int)(lastpage.Location.Y + page.Converter.ConvertMMToPixels(lastpage.Size.Height, false) - page.Location.Y);

            width += page.Converter.ConvertMMToPixels(w1, false);
            return new Size(width, height);
        }

        private System.Drawing.Size ExistSize()
        {
            if (Document.Items.Count == 0) return new System.Drawing.Size(0, 0);
            PageItem page = Document.Items[0] as PageItem;


            // The client size includes the area under the scroll bars, because they are child
            // controls inside it.
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            return new System.Drawing.Size(width, height);
        }
        /// <summary>
        /// The visible window in scrolled document coordinates: the scroll values give its origin
        /// and the client size gives its extent.
        /// </summary>
        private Rectangle ExistRectangle()
        {
            return new Rectangle(new Point(hScrollBar1.Value, vScrollBar1.Value),
               ExistSize());
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (ModifierKeys != Keys.Control)
            {
                int scrollValue = vScrollBar1.Value;
                // One wheel notch is 120 units of delta and moves by one LargeChange. Example:
                // Value 100, LargeChange 216 and delta -120 give v = -1 and a new value of 316.
                int v = e.Delta / 120;
                scrollValue -= this.vScrollBar1.LargeChange * v;
                if (scrollValue < vScrollBar1.Minimum)
                    scrollValue = vScrollBar1.Minimum;
                // The value is clamped to the highest value the user can reach. If Maximum is
                // smaller than LargeChange, the clamp goes negative and the check below leaves
                // Value unchanged.
                if (scrollValue > vScrollBar1.Maximum - vScrollBar1.LargeChange)
                    scrollValue = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                if (scrollValue >= 0)
                    vScrollBar1.Value = scrollValue;
            }
            // The wheel event goes to the preview control whether or not Control is held.
            if (PreviewControl != null) PreviewControl.ForwardMouseWheel(e); //костыль для последующего скроллинга списка страниц слева
        }

        public override void Refresh()
        {
            isrefreshing++;
            base.Refresh();
            // When the parent is a Sheet, its rulers are repainted along with this control, so
            // their marks follow the current scroll.
            if (Parent is Sheet)
            {
                //нарисовать горизонтальную и вертикальную линейки с пометками в пикселях (сдвиг как в основном окне)
                (Parent as Sheet).hRuler.Refresh();
                (Parent as Sheet).vRuler.Refresh();
            }
            isrefreshing--;
        }

        public Point PageLocation
        {
            get { return pageLocation; }
            set { pageLocation = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (document == null) return;

            // The skin's group panel background is drawn over the whole client area before the
            // pages.
            Rectangle onPaintArea = ClientRectangle;
            DevExpress.LookAndFeel.SkinLookAndFeelPainters styleRender = new DevExpress.LookAndFeel.SkinLookAndFeelPainters(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            DevExpress.Utils.Drawing.GraphicsCache c = new DevExpress.Utils.Drawing.GraphicsCache(e);
            (styleRender.GroupPanel as DevExpress.Utils.Drawing.ObjectPainter).DrawObject(new DevExpress.Utils.Drawing.StyleObjectInfoArgs(c, onPaintArea, new DevExpress.Utils.AppearanceObject(), DevExpress.Utils.Drawing.ObjectState.Normal));
            
            //Обновляем позиции всех страниц и расположенных на них объектов
            UpdateLayout(false);

            //Отрисовываем все страницы и расположенные на них объекты, исключая маркеры
            System.Drawing.Drawing2D.Matrix old = e.Graphics.Transform;

            List<BaseUI> hoverUI = new List<BaseUI>(); //список UI элементов видимых страниц
            using (GraphicCache cache = new GraphicCache())
            {
                for (int k = 0; k < Document.Items.Count; k++)
                {
                    PageItem page = Document.Items[k] as PageItem;
                    // Pages that fail this bounds test are neither painted nor added to hoverUI.
                    // VisibleUI uses the same test, so mouse input reaches only the items of pages
                    // that are painted.
                    if (this.Bounds.IntersectsWith(page.PixelBounds) || this.Bounds.Contains(page.PixelBounds))
                    {
                        //Разделение рисования на содержимое и границы.
                        page.Paint(new PaintArgs(e.Graphics, cache, QuadeDor.Items.PaintMode.View, LayoutType.Content));
                        // Content is painted before borders, so borders stay on top of page
                        // content.
                        page.Paint(new PaintArgs(e.Graphics, cache, QuadeDor.Items.PaintMode.View, LayoutType.Borders));

                        foreach (BaseItem item in page.AllItems)
                        {
                            //Добавление элемента в общий список для последующей отрисовки
                            hoverUI.Add(item.ItemUI);
                        }

                    }
                }
            }
            // The transform saved before page painting is restored, so the item UIs are drawn with
            // it rather than with whatever the pages left behind.
            e.Graphics.Transform = old;
            old.Dispose();
            
            // Item UIs are painted after every page, so selection markers and similar overlays are
            // never covered by a later page.
            foreach(BaseUI ui in hoverUI)
            {
                ui.Paint(new UIPaintArgs { Graphics = e.Graphics, DesignMode = false });
            }
        }



        /// <summary>
        /// Stacks the pages top to bottom, starting at the negative scroll offsets, with each page
        /// PageOffset below the previous one's bottom. A page narrower than the control is centred.
        /// Example: hScroll 0, Width 600 and a 500 px page give x = 0 + 4 + 50 = 54. vScroll 100
        /// puts the first page at y = -96.
        /// </summary>
        public void UpdateLayout(bool updatePages)
        {
            if (Document.Items.Count == 0) return;
            PageItem page = Document.Items[0] as PageItem;
            int x = -hScrollBar1.Value;
            int y = -vScrollBar1.Value;

            for (int k = 0; k < Document.Items.Count; k++)
            {
                int pageoffsetx = x + PageOffset;
                int cwidth = this.Width;


                PageItem apage = Document.Items[k] as PageItem;

                System.Drawing.Rectangle pbounds = apage.PixelBounds;

                if (cwidth > pbounds.Width)
                {
                    pageoffsetx += (cwidth - pbounds.Width) / 2; //для точного совмещения с осью у линейки, т.к. ширина линейки = vScrollBar1.Width
                }


                int pageoffsety = y + PageOffset;


                apage.Location = new PointF(pageoffsetx, pageoffsety);
                // Every page's height is converted with the first page's Converter.
                y = (int)(apage.Location.Y + page.Converter.ConvertMMToPixels(apage.Size.Height, false));
            }

            if (updatePages)
            {
                // The document's own layout runs only when asked, as in the Document setter.
                // OnPaint passes false.
                Document.UpdateLayout();
            }

            //отступ слева
            int pagex = (int)page.Location.Y;
            // Despite the names of the locals, the result is (first page X, first page Y).
            int pagey = (int)page.Location.X;
            PageLocation = new Point(pagey, pagex);
        }

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {

        }



        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised by SetSelected only when the selection actually changed, after the repaint.
        /// </summary>
        public virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // A scroll value change repaints the control, and OnPaint's UpdateLayout moves the
            // pages to the new offset.
            Refresh();
        }
        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (SelectionMode)
            {
                if (Selected.Count == 1)
                {
                }
            }

        }
        /// <summary>
        /// If every selected UI agrees to be unselected at this point, the first UI in VisibleUI
        /// whose CanSelect accepts the point becomes the only selection. If none accepts, the
        /// selection stays as it was. In creation mode the list stays empty, so nothing is
        /// forwarded.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            MouseEventArgs ee = GetArgs(e);

            List<BaseUI> list3 = new List<BaseUI>();
            if (SelectionMode) list3 = VisibleUI;
            if (ResizeMode) list3 = SelectedUI;

            if (SelectionMode)
            {
                bool selectedcannotUnselect = true;
                foreach(BaseUI ui in SelectedUI)
                {
                    if (!ui.CanUnselect(ee))
                    {
                        selectedcannotUnselect = false;
                        break;
                    }
                }

                if (selectedcannotUnselect)
                {
                    foreach (BaseUI ui in list3)
                    {
                        if (ui.CanSelect(ee))
                        {
                            // The first hit in page order wins, and no scrolling is requested.
                            SetSelected(new BaseItemsList(new BaseItem[] { ui.Owner }), false);
                            break;
                        }
                    }
                }
            }

            // Every UI in the list receives the press after the selection update, so newly
            // selected items already have their flags set.
            foreach (BaseUI ui in list3)
            {
                ui.OnMouseDown(ee);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            MouseEventArgs ee = GetArgs(e);

            List<BaseUI> listUI = new List<BaseUI>();
            // The choice between visible and selected UIs follows the same rule as in OnMouseDown,
            // so a drag started in one mode ends on the same targets.
            if (SelectionMode) listUI = VisibleUI;
            if (ResizeMode) listUI = SelectedUI;
            foreach (BaseUI ui in listUI)
            {
                ui.OnMouseUp(ee);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            
            base.OnMouseMove(e);
            MouseEventArgs ee = GetArgs(e);

            List<BaseUI> listUI = new List<BaseUI>();

            if (SelectionMode) listUI = VisibleUI;
            if (ResizeMode) listUI = SelectedUI;

            // The cursor is set before the move is forwarded.
            GetCursor(ee, listUI);

            foreach (BaseUI ui in listUI)
            {
                ui.OnMouseMove(ee);
            }
        }

        /// <summary>
        /// The first UI that returns a cursor other than No decides the cursor. If no UI does,
        /// including when the list is empty, the Default cursor is used.
        /// </summary>
        private void GetCursor(MouseEventArgs e, List<BaseUI> uis)
        {
            Cursor cursor = Cursors.No;
            foreach (BaseUI ui in uis)
            {
                cursor = ui.GetCursor(e);
                if (cursor == Cursors.No) continue;
                Cursor = cursor;
                break;
            }
            if (cursor == Cursors.No)
            {
                Cursor = Cursors.Default;
            }
        }
        private MouseEventArgs GetArgs(MouseEventArgs e)
        {
            return e;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private List<BaseUI> VisibleUI
        {
            // Returns the UIs of all items on the pages that pass the same bounds test as OnPaint,
            // in page order. The list is empty when there is no document.
            get
            {
                List<BaseUI> items = new List<BaseUI>();
                if (Document != null)
                {
                    for (int k = 0; k < Document.Items.Count; k++)
                    {
                        PageItem page = Document.Items[k] as PageItem;
                        if (Bounds.IntersectsWith(page.PixelBounds) || this.Bounds.Contains(page.PixelBounds))
                        {
                            foreach (BaseItem item in page.AllItems)
                            {
                                items.Add(item.ItemUI);
                            }
                        }
                    }
                }

                return items;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private List<BaseUI> SelectedUI
        {
            get
            {
                List<BaseUI> items = new List<BaseUI>();
                foreach (BaseItem item in Selected)
                {
                    items.Add(item.ItemUI);
                }

                return items;
            }
        }


        PreviewControl previewControl = null;
        public PreviewControl PreviewControl
        {
            get { return previewControl; }
            set { previewControl = value; }
        }

        public BaseItem SelectedItem
        {
            get
            {
                if (Selected != null && Selected.Count > 0)
                    return Selected[0];
                else
                    return null;
            }
        }
        /// <summary>
        /// Does nothing when the new list equals the current one. Otherwise it clears the flag and
        /// applies changes on each old item, flags the new items, optionally scrolls, repaints, and
        /// raises SelectionChanged.
        /// </summary>
        public void SetSelected(BaseItemsList items, bool scrollToItems)
        {
            if (!selected.IsEqual(items))
            {
                foreach (BaseItem item in selected)
                {
                    item.ItemUI.Selected = false;
                    item.ApplyChandges();
                }
                selected = items;
                foreach (BaseItem item in selected)
                {
                    item.ItemUI.Selected = true;
                }
                if (scrollToItems)
                {
                    if (selected.Count > 0)
                    {
                        RectangleItem item = selected[0] as RectangleItem;
                        if (item != null)
                        {
                            // The item's bounds are moved into scrolled document coordinates by
                            // its page location plus the scroll offset, then compared with the
                            // visible window. Scrolling happens only when they do not overlap.
                            // Each axis moves to the item's coordinate, capped at that bar's
                            // Maximum.
                            Rectangle r = ((item.ItemUI as RectangleUI)).GetBounds();
                            Rectangle exist = ExistRectangle();
                            r.Offset((int)item.Page.Location.X + exist.X,
                                (int)item.Page.Location.Y + exist.Y);
                            if (!exist.Contains(r) && !exist.IntersectsWith(r))
                            {
                                int y = vScrollBar1.Value;
                                int x = hScrollBar1.Value;
                                if (r.Y < exist.Top || r.Y > exist.Bottom)
                                    y = Math.Min(r.Y, vScrollBar1.Maximum);
                                if (r.X < exist.Left || r.X > exist.Right)
                                    x = Math.Min(r.X, hScrollBar1.Maximum);
                                vScrollBar1.Value = y;
                                hScrollBar1.Value = x;
                            }
                        }
                    }
                }


                Refresh();
                OnSelectionChanged();
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseItemsList Selected
        {
            get { return selected; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectionMode
        {
            get { return selectionMode; }
            // Each mode setter clears the other two modes. Setting any of them to false therefore
            // leaves all three false.
            set
            {
                selectionMode = value;
                creationMode = false;
                resizeMode = false;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CreationMode
        {
            get { return creationMode; }
            set
            {
                creationMode = value;
                selectionMode = false;
                resizeMode = false;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ResizeMode
        {
            get { return resizeMode; }
            set
            {
                resizeMode = value;
                selectionMode = false;
                creationMode = false;
            }
        }

        public void LockRefresh()
        {
            // Calls nest. UnlockRefresh never lets the count drop below zero, so an extra unlock
            // has no effect.
            lockRefreshCount++;
        }
        public void UnlockRefresh()
        {
            if (lockRefreshCount > 0) lockRefreshCount--;
        }
        public bool LockedRefresh
        {
            get { return lockRefreshCount > 0; }
        }

        public bool IsRefreshing
        {
            get { return isrefreshing > 0; }
        }
        public bool IsShowRealNumber
        {
            get { return bShowRealNum; }
            set { bShowRealNum = value; }
        }



        /// <summary>
        /// Disposes the designer container when there is one, then the base control with its child
        /// scroll bars.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both bars are 17 px thick and anchored to the right and bottom edges. ValueChanged on
        /// each bar triggers the repaint.
        /// </summary>
        private void InitializeComponent()
        {
            vScrollBar1 = new System.Windows.Forms.VScrollBar();
            hScrollBar1 = new System.Windows.Forms.HScrollBar();
            SuspendLayout();
            vScrollBar1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            vScrollBar1.Location = new System.Drawing.Point(410, 0);
            vScrollBar1.Name = "vScrollBar1";
            vScrollBar1.Size = new System.Drawing.Size(17, 390);
            vScrollBar1.TabIndex = 0;
            vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(vScrollBar1_Scroll);
            vScrollBar1.ValueChanged += new System.EventHandler(vScrollBar1_ValueChanged);
            hScrollBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            hScrollBar1.Location = new System.Drawing.Point(0, 390);
            hScrollBar1.Name = "hScrollBar1";
            hScrollBar1.Size = new System.Drawing.Size(410, 17);
            hScrollBar1.TabIndex = 1;
            hScrollBar1.ValueChanged += new System.EventHandler(hScrollBar1_ValueChanged);
            Controls.Add(hScrollBar1);
            Controls.Add(vScrollBar1);
            Name = "SheetItemControl";
            Size = new System.Drawing.Size(427, 407);
            ResumeLayout(false);
        }
    }
}
