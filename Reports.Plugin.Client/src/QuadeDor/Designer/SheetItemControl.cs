/*
 * Provides the interactive design surface for one report page. Scroll bar values set the page's
 * position, and every paint first recomputes that layout. It then draws the page in layers,
 * followed by each item's UI overlay and the Shift-drag selection band. Mouse events go to the
 * item UIs chosen by the current mode: every page item in selection mode, the selected items in
 * resize mode, or only the creation item in creation mode. Each mode setter clears the other two
 * flags. Every selection change goes through the Selected setter, which keeps each item's UI
 * Selected flag in step, repaints and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Designer
{
    /// <summary>
    /// Содержит отображение страницы
    /// </summary>
    public class SheetItemControl : System.Windows.Forms.UserControl, IDocumentControl
    {
        /// <summary>
        /// Отображаемаа страница
        /// </summary>
        internal QuadeDor.Items.PageItem page;
        /// <summary>
        /// Отступ от линейки
        /// </summary>
        private const int PageOffset = 10;
        /// <summary>
        /// Смещение бэнда на странице
        /// </summary>
        private int bandOffset = 100;
        /// <summary>
        /// Положение мыши при нажатии
        /// </summary>
        System.Drawing.Point mouseDownPos = System.Drawing.Point.Empty;
        /// <summary>
        /// Положение мыши при перемещении
        /// </summary>
        System.Drawing.Point mouseMovePoint = System.Drawing.Point.Empty;
        /// <summary>
        /// Положение страницы в координатах экрана
        /// </summary>
        System.Drawing.Point pageLocation;
        /// <summary>
        /// Прямоугольник выделения
        /// </summary>
        System.Drawing.Rectangle selectionRectangle = System.Drawing.Rectangle.Empty;
        /// <summary>
        /// Объект создания нового объекта
        /// </summary>
        private QuadeDor.Items.BaseItem creationItem;
        /// <summary>
        /// Положение страницы на экране с учетом линейки
        /// </summary>
        System.Drawing.Point realLocation;
        /// <summary>
        /// The current selection. Code in this class replaces it only through the Selected setter,
        /// which also updates the items' UI Selected flags.
        /// </summary>
        BaseItemsList selected = new BaseItemsList();
        /// <summary>
        /// Mode flags that route mouse input. Each property setter clears the other two flags, so
        /// at most one is true; the control starts in selection mode.
        /// </summary>
        bool selectionMode = true;
        bool creationMode = false;
        bool resizeMode = false;
        /// <summary>
        /// Кол-во раз lock должен быть выполнен для блокировки рефреша
        /// </summary>
        int lockRefreshCount = 0;
        /// <summary>
        /// Выполняется обновление
        /// </summary>
        int isrefreshing = 0;
        /// <summary>
        /// The scroll values are the page's pixel offset from its resting position, and their
        /// ValueChanged handlers repaint the control.
        /// </summary>
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Конструктор
        /// </summary>
        public SheetItemControl()
        {
            InitializeComponent();
            // User painting into an optimized double buffer, with a full repaint on resize, lets
            // the layered drawing in OnPaint render as one frame.
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint |
                System.Windows.Forms.ControlStyles.ResizeRedraw |
                System.Windows.Forms.ControlStyles.AllPaintingInWmPaint |
                System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
        }

        internal PageItem Page
        {
            get { return page; }
            set
            {
                // The value must be non-null because its Document is read at once. The page UI
                // gets a back-reference to this control only for editable documents. The scroll
                // ranges are then recomputed for the new page size.
                page = value;
                if(!page.Document.ReadOnly)
                    (page.ItemUI as QuadeDor.UI.PageUI).SheetItemControl = this;
                SetScroll();
            }
        }

        /// <summary>
        /// Adds RealLocation, the content origin (page position plus margins in pixels) last
        /// computed by UpdateLayout. For example, with RealLocation (30,40), the point (5,5)
        /// becomes (35,45).
        /// </summary>
        public Point GetSheetPoint(Point p)
        {
            return new Point(p.X + RealLocation.X, p.Y + RealLocation.Y);
        }

        /// <summary>
        /// Установка или получение объекта для создания нового объекта
        /// </summary>
        public QuadeDor.Items.BaseItem CreationItem
        {
            get { return creationItem; }
            set 
            { 
                // When a creation finishes (old item set, new value null), the item just created
                // becomes the sole selection before the field is cleared.
                if((creationItem != null) && (value == null))
                {
                    Selected = new BaseItemsList(new BaseItem[] { creationItem });
                }
                creationItem = value; 
                // A null value returns to selection mode. Any item switches to creation mode,
                // where mouse input reaches only that item's UI.
                if(creationItem==null)
                    SelectionMode = true;
                else
                    CreationMode = true;
            }
        }
        /// <summary>
        /// Обновление каринки при изменении размера страницы/бэнда 
        /// </summary>
        public void SetScroll()
        {
            // With no page there is nothing to measure, so the scroll bars keep their current
            // ranges.
            if (page == null)
                return;
            page.BackGroundBMP = null;
            System.Drawing.Size need = NeedSize();
            System.Drawing.Size exist = ExistSize();

            // Each scroll range is how far the needed size exceeds the client size, clamped to
            // zero. maxWidth holds the vertical overflow and maxHeight the horizontal one. For
            // example, a needed height of 1200 with a client height of 400 gives 800.
            int maxWidth = need.Height - exist.Height;
            if (maxWidth < 0) maxWidth = 0;
            int maxHeight = need.Width - exist.Width;
            if (maxHeight < 0) maxHeight = 0;

            vScrollBar1.Maximum = maxWidth;
            // LargeChange is one fifth of the range and is then added to Maximum, because a scroll
            // bar's Value can reach only Maximum - LargeChange + 1. With a range of 800,
            // LargeChange is 160 and Maximum 960, so Value can reach 801. A range of 0 leaves
            // Maximum at 0 and hides the bar.
            vScrollBar1.LargeChange = maxWidth / 5;
            vScrollBar1.Maximum += vScrollBar1.LargeChange;
            vScrollBar1.SmallChange = 5;
            vScrollBar1.Visible = (vScrollBar1.Maximum > 0);

            hScrollBar1.Maximum = maxHeight;
            hScrollBar1.LargeChange = maxHeight / 5;
            hScrollBar1.Visible = (hScrollBar1.Maximum > 0);
            hScrollBar1.SmallChange = 5;
            hScrollBar1.Maximum += hScrollBar1.LargeChange;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new client size changes the overflow, so the scroll ranges are recalculated after
            // the base resize handling.
            SetScroll();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }
        /// <summary>
        /// Возвращает размер, необходимый для вывода страницы
        /// </summary>
        /// <returns></returns>
        System.Drawing.Size NeedSize()
        {
            // The thickness of each visible scroll bar is added to the needed size, because the
            // bars sit inside the client area measured by ExistSize.
            float th = 0;
            if (hScrollBar1.Visible) th = hScrollBar1.Height;
            float tw = 0;
            if (vScrollBar1.Visible) tw = vScrollBar1.Width;

            // Starts from the page size in millimetres and grows it to cover any rectangle item
            // reaching past it. Item edges are shifted by the page margins because item
            // coordinates are relative to the content origin.
            float w = page.Size.Width;
            float h = page.Size.Height;

            BaseItemsList items = page.AllItems;
            foreach(BaseItem i in items)
            {
                RectangleItem r = i as RectangleItem;
                if(r!=null)
                {
                    h = Math.Max(h, r.Bottom+page.TopMargin);
                    w = Math.Max(w, r.Right+page.LeftMargin);
                }
            }
            
            // For example, if the width converts to 800 px and the vertical bar (17 px wide) is
            // visible, the width is 800 + 17 + 10 + 5 = 832.
            int width = (int)(page.Converter.ConvertMMToPixels(w, false) + 
                tw +
                PageOffset +
                5);
            int height = (int)(page.Converter.ConvertMMToPixels(h, false) + 
                th +
                PageOffset +
                5);

            System.Drawing.Size s = new Size(width, height);

            return s;
        }

        /// <summary>
        /// Размер окна
        /// </summary>
        /// <returns></returns>
        System.Drawing.Size ExistSize()
        {
            int w;
            int h;

            // ClientSize still includes the area covered by the child scroll bars, which is why
            // NeedSize adds their thickness.
            w = ClientSize.Width;
            h = ClientSize.Height;

            System.Drawing.Size s = new Size(w, h);

            return s;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            
            // Without Ctrl, the wheel scrolls vertically by one LargeChange per 120-unit notch,
            // clamped to the reachable range from Minimum to Maximum - LargeChange. For example,
            // Value 100, LargeChange 160 and one notch up give -60, which clamps to 0. Because of
            // integer division, a partial notch with Delta below 120 does not scroll.
            if (Control.ModifierKeys != Keys.Control)
            {
                int value = vScrollBar1.Value;
                int delta = e.Delta / 120;
                
                value -= vScrollBar1.LargeChange*delta;
                if (value < vScrollBar1.Minimum) value = vScrollBar1.Minimum;
                if (value > vScrollBar1.Maximum - vScrollBar1.LargeChange) value = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                vScrollBar1.Value = value;
            }
            
            // With Ctrl alone held, the wheel is handed to the enclosing designer form instead of
            // scrolling.
            if(Control.ModifierKeys ==  Keys.Control && DesignerForm != null)
            {
                DesignerForm.DoMouseWheel(e);
            }
        }

        /// <summary>
        /// Форма дизайнера, в котором расположен контрол
        /// </summary>
        public DesignerForm DesignerForm
        {
            get 
            {
                // Walks up the parent chain and returns the first DesignerForm ancestor, or null
                // if there is none.
                Control c = Parent;
                while(c!=null)
                {
                    if(c is DesignerForm) 
                        return c as DesignerForm;
                    c = c.Parent;
                }
                return null;
            }
        }

        public override void Refresh()
        {
            // The counter stays above zero while the base repaint runs, including nested calls,
            // which is what IsRefreshing reports.
            isrefreshing++;
            base.Refresh();
            isrefreshing--;

            // When the parent is a Sheet, its two rulers are repainted along with the page.
            if (Parent is Sheet)
            {
                (Parent as Sheet).hRuler.Refresh();
                (Parent as Sheet).vRuler.Refresh();
            }
        }
        public System.Drawing.Point PageLocation
        {
            get { return pageLocation; }
            set
            {
                pageLocation = value; 
            }
        }
        public System.Drawing.Point RealLocation
        {
            get { return realLocation; }
        }

        /// <summary>
        /// Переопределение метода для реализации вывода страницы
        /// </summary>
        /// <param name="e">арг-нты</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The whole client area is first filled with the current DevExpress skin's group panel
            // background.
            Rectangle r = ClientRectangle;
            DevExpress.LookAndFeel.SkinLookAndFeelPainters look = new DevExpress.LookAndFeel.SkinLookAndFeelPainters(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e);
            DevExpress.Utils.Drawing.StyleObjectInfoArgs args = new DevExpress.Utils.Drawing.StyleObjectInfoArgs(cache, r, new DevExpress.Utils.AppearanceObject(), DevExpress.Utils.Drawing.ObjectState.Normal);
            look.GroupPanel.DrawObject(args);

            if( page != null )
            {
                if( page == null || page.Document == null )
                    return;

                // Layout is recomputed from the scroll bars on every paint, so the page location
                // is up to date before anything is drawn.
                UpdateLayout();

                System.Drawing.Drawing2D.Matrix oldmatr = e.Graphics.Transform;

                using(GraphicCache gc = new GraphicCache())
                {
                    // The page draws in three passes that share one graphics cache: content, then
                    // invisible lines, then borders, so borders end up on top.
                    page.Paint(new QuadeDor.Items.PaintArgs(
                        e.Graphics,
                        gc,
                        QuadeDor.Items.PaintMode.Design,
                        QuadeDor.Items.LayoutType.Content));
                    page.Paint(new QuadeDor.Items.PaintArgs(
                        e.Graphics,
                        gc,
                        QuadeDor.Items.PaintMode.Design,
                        QuadeDor.Items.LayoutType.InvisibleLines));
                    page.Paint(new QuadeDor.Items.PaintArgs(
                        e.Graphics,
                        gc,
                        QuadeDor.Items.PaintMode.Design,
                        QuadeDor.Items.LayoutType.Borders));
                }
                
                // The saved transform is restored so that the translation below starts from the
                // control's own coordinates.
                e.Graphics.Transform = oldmatr;

                float left = Page.Converter.ConvertMMToPixels(page.LeftMargin, false);
                float top = Page.Converter.ConvertMMToPixels(page.TopMargin, false);

                // Item UIs draw in page content coordinates, so the origin moves to the page
                // location plus the margins converted to pixels.
                e.Graphics.TranslateTransform(
                    Page.Location.X + left,
                    Page.Location.Y + top);
                foreach (QuadeDor.UI.BaseUI ui in VisibleUI)
                {
                    ui.Paint(new QuadeDor.UI.UIPaintArgs()
                    {
                        Graphics = e.Graphics,
                        DesignMode = true
                    });
                }

                // An item being created is drawn last, above all existing items.
                if (CreationItem != null)
                    CreationItem.ItemUI.Paint(new QuadeDor.UI.UIPaintArgs()
                    {
                        Graphics = e.Graphics,
                        DesignMode = true
                    });

                // The selection rectangle is built from raw mouse coordinates, so it is drawn with
                // the untranslated transform.
                e.Graphics.Transform = oldmatr;

                //отрисовка прямоугольника выделения
                if(selectionRectangle!=Rectangle.Empty)
                {
                    using (Pen pen = new Pen(Color.Black, 1))
                        e.Graphics.DrawRectangle(
                            pen,
                            selectionRectangle);
                }
                oldmatr.Dispose();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape with exactly one item selected moves the selection up to that item's parent
            // and consumes the key. Any other case passes the key to the base handler.
            if(keyData == Keys.Escape)
            {
                if(Selected.Count==1)
                {
                    this.Selected = new BaseItemsList(new BaseItem[] { Selected[0].Parent });
                    return true;
                }
            }
            return base.ProcessCmdKey (ref msg, keyData);
        }
        /// <summary>
        /// Обновить положение объектов при текущих смещениях
        /// </summary>
        internal void UpdateLayout()
        {
            // The page origin is the PageOffset gap minus the scroll values. For example, a
            // horizontal Value of 50 puts the page at x = -40.
            int w = -hScrollBar1.Value + PageOffset;
            int h = -vScrollBar1.Value + PageOffset;
            page.Location = new PointF(w, h);
            int top = (int)Page.Location.Y;
            int left = (int)Page.Location.X;
            PageLocation = new Point(left, top);

            // realLocation adds the margins in pixels to the page position, giving the content
            // origin that GetSheetPoint uses.
            int ileft = (int)page.Converter.ConvertMMToPixels(page.LeftMargin, false);
            int itop = (int)page.Converter.ConvertMMToPixels(page.TopMargin, false);
            realLocation = new Point(PageLocation.X + ileft, PageLocation.Y + itop);
            page.Document.UpdateLayout();
        }

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            
        }

        public event EventHandler SelectionChanged;
        public virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A repaint is enough on scroll, because OnPaint recomputes the layout from the new
        /// values.
        /// </summary>
        private void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // A double-click opens the editor of the single selected item, and only in selection
            // mode with an editable document.
            if(SelectionMode)
            {
                if(Selected.Count==1)
                {
                    if(!Page.Document.ReadOnly)
                    {
                        Selected[0].ActivateEditor();
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            MouseEventArgs args = GetArgs(e);

            mouseDownPos = args.Location;

            // Chooses the UIs that receive the event according to the current mode.
            System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis = null;
            if(SelectionMode)
                uis = VisibleUI;
            if(ResizeMode)
                uis = SelectedUI;
            if(CreationMode)
            {
                uis = new System.Collections.Generic.List<UI.BaseUI>();
                uis.Add(CreationItem.ItemUI);
            }

            // In selection mode, a click with Shift leaves the selection alone, since Shift-drag
            // builds a rubber band. Without Ctrl, any selected UI can veto dropping the selection
            // via CanUnselect; with Ctrl that check is skipped so toggling still works.
            if(SelectionMode)
            {
                bool select = true;
                if(ModifierKeys != Keys.Shift)
                {
                    if (ModifierKeys != Keys.Control)
                    {
                        foreach (UI.BaseUI ui in SelectedUI)
                        {
                            bool can = ui.CanUnselect(args);
                            if (!can)
                            {
                                select=false;
                                break;
                            }
                        }
                    }
                    if(select)
                    {
                        // Already-selected items are tried first, so a click on one of them keeps
                        // it selected. If that pass finds nothing, all visible items are tried.
                        if (!SelectItems(SelectedUI, args, true))
                        {
                            SelectItems(uis, args, false);
                        }
                    }
                }
            }
            // Every target UI still receives the press after any selection change. The list was
            // chosen before that change.
            foreach (QuadeDor.UI.BaseUI ui in uis)
            {
                ui.OnMouseDown(args);
            }
        }

        /// <summary>
        /// Gives the click to the first UI in list order whose CanSelect accepts it and returns
        /// whether one did. With selMode true (searching the current selection), reaching a page,
        /// table or table row UI ends the search with false, so the click falls through to the full
        /// pass.
        /// </summary>
        bool SelectItems(System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis, MouseEventArgs res, bool selMode)
        {
            foreach (QuadeDor.UI.BaseUI ui in uis)
            {
                if (ui is UI.PageUI)
                {
                    if(selMode)
                        return false;
                }

                if (ui is UI.TableUI)
                {
                    if (selMode)
                        return false;
                }

                if (ui is UI.TableRowUI)
                {
                    if (selMode)
                        return false;
                }
                bool can = ui.CanSelect(res);
                if (can)
                {
                    BaseItemsList items = new BaseItemsList();
                    // Without Ctrl, the hit item becomes the sole selection. With Ctrl, it is
                    // toggled in a copy of the current selection.
                    if (ModifierKeys != Keys.Control)
                    {
                        items.Add(ui.Owner);
                    }
                    else
                    {
                        items.AddRange(Selected);
                        if (items.Contains(ui.Owner))
                            items.Remove(ui.Owner);
                        else
                            items.Add(ui.Owner);
                    }
                    Selected = items;
                    return true;
                }
            }
            return false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The drag markers are cleared so a later move without a press builds no band.
            mouseMovePoint = Point.Empty;
            mouseDownPos = Point.Empty;

            MouseEventArgs args = GetArgs(e);
            System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis = null;
            if (SelectionMode)
                uis = VisibleUI;
            if (ResizeMode)
                uis = SelectedUI;
            if (CreationMode)
            {
                uis = new System.Collections.Generic.List<UI.BaseUI>();
                uis.Add(CreationItem.ItemUI);
            }
            // Releasing Shift with a band drawn replaces the selection with every target item that
            // CanSelect accepts for the rectangle. A band that hits nothing clears the selection.
            if (ModifierKeys == Keys.Shift)
            {
                if(selectionRectangle!=Rectangle.Empty)
                {
                    BaseItemsList items = new BaseItemsList();
                    foreach (QuadeDor.UI.BaseUI ui in uis)
                    {
                        bool can = ui.CanSelect(args, selectionRectangle);
                        if (can)
                        {
                            items.Add(ui.Owner);
                        }
                    }
                    this.Selected = items;
                    Refresh();
                }
                
            }
            // The band is discarded whether or not it was used, before the UIs get the mouse-up.
            selectionRectangle = Rectangle.Empty;

            foreach (QuadeDor.UI.BaseUI ui in uis)
            {
                ui.OnMouseUp(args);
            }
        }
        
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            MouseEventArgs args = GetArgs(e);
            mouseMovePoint = args.Location;
            System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis = null;
            // While Shift is held, moves only reshape the band from the press point to the cursor,
            // and item UIs get no move events. Min and max normalize the corners, so press (50,80)
            // and move to (20,100) give left 20, top 80, right 50, bottom 100. A press exactly at
            // (0,0) equals the Point.Empty marker and starts no band.
            if (ModifierKeys == Keys.Shift)
            {
                if (mouseDownPos != Point.Empty && mouseMovePoint != Point.Empty)
                {

                    if (ModifierKeys == Keys.Shift)
                    {
                        int left = Math.Min(mouseDownPos.X, mouseMovePoint.X);
                        int top = Math.Min(mouseDownPos.Y, mouseMovePoint.Y);
                        int right = Math.Max(mouseDownPos.X, mouseMovePoint.X);
                        int bottom = Math.Max(mouseDownPos.Y, mouseMovePoint.Y);
                        selectionRectangle = Rectangle.FromLTRB(left,
                            top,
                            right,
                            bottom);
                    }
                }
                Refresh();
            }
            else
            {
                if (SelectionMode)
                    uis = VisibleUI;
                if (ResizeMode)
                    uis = SelectedUI;
                if (CreationMode)
                {
                    uis = new System.Collections.Generic.List<UI.BaseUI>();
                    uis.Add(CreationItem.ItemUI);
                }
                // The cursor is set from the target UIs before they receive the move.
                GetCursor(args, uis);
                foreach (QuadeDor.UI.BaseUI ui in uis)
                {
                    ui.OnMouseMove(args);
                }
            }
        }

        /// <summary>
        /// The first UI whose cursor is not Cursors.No decides the cursor, since No means "no
        /// opinion". If every UI returns No, the default cursor is shown.
        /// </summary>
        void GetCursor(MouseEventArgs e, System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis)
        {
            System.Windows.Forms.Cursor cur = Cursors.No;
            foreach (QuadeDor.UI.BaseUI ui in uis)
            {
                cur = ui.GetCursor(e);
                if (cur != Cursors.No)
                {
                    Cursor = cur;
                    break;
                }
            }
            if(cur == Cursors.No)
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns the arguments unchanged; every mouse handler passes its event through here.
        /// </summary>
        MouseEventArgs GetArgs(MouseEventArgs e)
        {
            return e;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal System.Collections.Generic.List<QuadeDor.UI.BaseUI>  VisibleUI
        {
            get
            {
                // Rebuilt on each read with one UI per item in the page's AllItems, in that order.
                // This order decides which UI wins in SelectItems and GetCursor.
                System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis = new System.Collections.Generic.List<UI.BaseUI>();
                foreach(BaseItem i in Page.AllItems)
                {
                    uis.Add(i.ItemUI);
                }
                return uis;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        System.Collections.Generic.List<QuadeDor.UI.BaseUI>  SelectedUI
        {
            get 
            {
                // A fresh list of the selected items' UIs, in selection order.
                System.Collections.Generic.List<QuadeDor.UI.BaseUI> uis = new System.Collections.Generic.List<UI.BaseUI>();
                foreach(BaseItem i in Selected)
                {
                    uis.Add(i.ItemUI);
                }
                return uis;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuadeDor.Items.BaseItemsList Selected
        {
            get { return selected; }
            set 
            {
                // Assigning an equal list (by IsEqual) does nothing: no repaint and no event.
                // Otherwise, old items with a parent get ApplyChandges as they are deselected, and
                // then the new items are flagged.
                if (!selected.IsEqual(value))
                {
                    foreach (BaseItem i in selected)
                    {
                        i.ItemUI.Selected = false;
                        if(i.Parent!=null)
                            i.ApplyChandges();
                    }
                    selected = value;
                    foreach (BaseItem i in selected)
                    {
                        i.ItemUI.Selected = true;
                    }
                    Refresh();
                    OnSelectionChanged();
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectionMode
        {
            get { return selectionMode; }
            set
            {
                // Assigning also clears the other two flags even when false is assigned, which
                // leaves no mode active.
                selectionMode = value;
                creationMode = false;
                resizeMode = false;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

        private void alnezaPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Blocks refreshing, useful when you need inserting many items
        /// </summary>
        public void LockRefresh()
        {
            // Locks nest: each LockRefresh needs one UnlockRefresh before LockedRefresh turns
            // false.
            lockRefreshCount++;
        }
        /// <summary>
        /// Разблокирует обновление
        /// </summary>
        public void UnlockRefresh()
        {
            // Extra unlocks are ignored, so the count never goes below zero.
            if (lockRefreshCount > 0)
                lockRefreshCount--;
        }
        /// <summary>
        /// Refresh is blocked
        /// </summary>
        public bool LockedRefresh
        {
            get { return lockRefreshCount > 0; }
        }

        /// <summary>
        /// Выполняется обновление
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return isrefreshing > 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The bars sit along the right and bottom edges and are anchored so they follow resizing.
        /// A change in either bar's value triggers a repaint.
        /// </summary>
        private void InitializeComponent()
        {
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar1.Location = new System.Drawing.Point(410, 0);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 390);
            this.vScrollBar1.TabIndex = 0;
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.hScrollBar1.Location = new System.Drawing.Point(0, 390);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(410, 17);
            this.hScrollBar1.TabIndex = 1;
            this.hScrollBar1.ValueChanged += new System.EventHandler(this.hScrollBar1_ValueChanged);
            // 
            // SheetItemControl
            // 
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.vScrollBar1);
            this.Name = "SheetItemControl";
            this.Size = new System.Drawing.Size(427, 407);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// A panel that, when placed inside a SheetItemControl, paints that control's page: content and
    /// border passes, then the item UIs and any creation item, in page content coordinates.
    /// </summary>
    class SheetPanel : Calculation.Controls.IxsafenPanel
    {
        SheetItemControl SheetItemControl
        {
            // Null when the parent is not a SheetItemControl, in which case OnPaint draws only the
            // base panel.
            get { return Parent as SheetItemControl; }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (SheetItemControl != null)
            {
                if (SheetItemControl.page == null)
                    return;

                SheetItemControl.UpdateLayout();
                // A clone is taken so that the saved matrix can be reassigned after page painting
                // has altered the transform.
                System.Drawing.Drawing2D.Matrix oldmatr = e.Graphics.Transform.Clone();


                using (GraphicCache gc = new GraphicCache())
                {
                    SheetItemControl.page.Paint(new QuadeDor.Items.PaintArgs(
                        e.Graphics,
                        gc,
                        QuadeDor.Items.PaintMode.Design,
                        QuadeDor.Items.LayoutType.Content));
                    SheetItemControl.page.Paint(new QuadeDor.Items.PaintArgs(
                        e.Graphics,
                        gc,
                        QuadeDor.Items.PaintMode.Design,
                        QuadeDor.Items.LayoutType.Borders));
                }

                e.Graphics.Transform = oldmatr;

                // Here the translation uses the page location as pixels together with the margins,
                // as SheetItemControl.OnPaint does.
                e.Graphics.TranslateTransform(
                    (float)(SheetItemControl.Page.Location.X + SheetItemControl.Page.Converter.ConvertMMToPixels(SheetItemControl.Page.LeftMargin, false)),
                    (float)(SheetItemControl.Page.Location.Y + SheetItemControl.Page.Converter.ConvertMMToPixels(SheetItemControl.Page.TopMargin, false)));
                foreach (QuadeDor.UI.BaseUI ui in SheetItemControl.VisibleUI)
                {
                    ui.Paint(new QuadeDor.UI.UIPaintArgs()
                    {
                        Graphics = e.Graphics,
                        DesignMode = true
                    });
                }

                if (SheetItemControl.CreationItem != null)
                    SheetItemControl.CreationItem.ItemUI.Paint(new QuadeDor.UI.UIPaintArgs()
                    {
                        Graphics = e.Graphics,
                        DesignMode = true
                    });

                
            }
        }
    }
}
