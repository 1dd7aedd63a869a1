/*
 * Defines a rectangular page element and the XML persistence it relies on. The element keeps its
 * bounds, padding, height limits, fill, border and reference. It docks itself inside a rectangular
 * parent and shifts its anchored children whenever its bounds change. Every geometry setter writes
 * through Bounds, and Bounds passes the old and new rectangles to each child's UpdateAnchors. When
 * UpdateLayout clamps a height, it can resize an ancestor and run that ancestor's layout again. On
 * the XML side, ReadXml reads the attributes and then the child elements, which are dispatched one
 * by one to ReadElement. The element's XML namespace names the type through a shared two-way
 * registry, and short keys resolve only after RegisterTypes has filled that registry.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using Calculation.Service;
using Calculation.BaseControls;

namespace QuadeDor.Items
{
    /// <summary>
    ///Прямоугольный элемент
    /// </summary>
    public class RectangleItem : PageElementItem
    {
        /// <summary>
        /// The border is assigned through the Border setter so that its Owner is set to this item;
        /// the field initializer alone does not set Owner.
        /// </summary>
        public RectangleItem()
        {
            Border = new Border();
        }

        protected override QuadeDor.UI.BaseUI GetUI()
        {
            return new QuadeDor.UI.RectangleUI();
        }
        /// <summary>
        /// Смещения содержимого элемента относительно его границ
        /// </summary>
        private Padding padding;
        /// <summary>
        /// GetPaddingBounds shrinks a rectangle by these values. Padding.Empty counts as unset, so
        /// without a template no Padding attribute is written.
        /// </summary>
        [DisplayName("Поля")]
        [Category("Внешний вид")]
        [Description("Поля элемента")]
        public Padding Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        /// <summary>
        /// Координаты на странице
        /// </summary>
        private RectangleF bounds;
        /// <summary>
        /// Every geometry property funnels into this setter. Assigning an equal rectangle does
        /// nothing. A real change stores the value and, when NeedUpdateAnchors is on, hands the old
        /// and new rectangles to each child's UpdateAnchors so that anchored children follow.
        /// </summary>
        [Reports.Plugin.QuadeDor.Service.DebugBrowsable]
        [System.ComponentModel.TypeConverter(typeof(Calculation.Service.RectangleFConverter))]
        public virtual RectangleF Bounds
        {
            get { return bounds; }
            set
            {
                if (bounds != value)
                {
                    var oldBounds = bounds;

                    // When the document has logging on, each real change is recorded with the item
                    // id and the current call stack.
                    if (Document != null && Document.CreateLog)  {
                        Calculation.Service.LogManager.Add(string.Format("Bounds ID = {0} ; oldBounds = {1} , bounds = {2}", Id, oldBounds.ToString(), bounds.ToString()), false);
                        Calculation.Service.LogManager.Add(Environment.StackTrace, false);
                    }
                    // The field is stored before the children are notified, so any cascade through
                    // the children's own Bounds setters runs after this item already holds its new
                    // rectangle.
                    bounds = value;
                    if (NeedUpdateAnchors)
                        foreach (var child in Items)
                            child.UpdateAnchors(oldBounds, bounds);
                }
            }
        }

        /// <summary>
        /// Минимально допустимая высота элемента
        /// </summary>
        private float minHeight = 0;
        /// <summary>
        /// Zero means no minimum in the Fill case of UpdateLayout. The final clamp there still
        /// compares against this value for every dock style.
        /// </summary>
        [DisplayName("Минимальная высота")]
        [Category("Геометрия")]
        [Description("Минимальная высота")]
        public float MinHeight
        {
            get { return minHeight; }
            set { minHeight = value; }
        }

        /// <summary>
        /// Максимально допустимая высота элемента
        /// </summary>
        private float maxHeight = 0;
        /// <summary>
        /// Zero means no maximum: UpdateLayout clamps only when this is non-zero.
        /// </summary>
        [DisplayName("Максимальная высота")]
        [Category("Геометрия")]
        [Description("Максимальная высота")]
        public float MaxHeight
        {
            get { return maxHeight; }
            set { maxHeight = value; }
        }

        /// <summary>
        /// Перемещает внутренние и внешние элементы в случае изменения размеров 
        /// </summary>
        public override void UpdateLayout()
        {
            // Works on a copy of the rectangle and assigns it back once at the end, so the anchor
            // cascade runs a single time. Items whose parent is not a RectangleItem skip straight
            // to the base layout.
            var bounds = Bounds;
            if (Parent is RectangleItem)
            {
                var parentBounds = (Parent as RectangleItem).GetBounds();
                RectangleItem prevItem = null;
                bool shitedByMinHeight = false;
                switch (Dock)
                {
                    // Bottom and Top docks stretch the item to the parent's width and keep its own
                    // height. They stack in sibling order through PrevItem.
                    case DockStyle.Bottom:
                        prevItem = PrevItem as RectangleItem;
                        bounds.X = parentBounds.Left;
                        bounds.Width = parentBounds.Width;
                        // A bottom-docked item is placed directly above the previous sibling's
                        // top edge, or at the parent's bottom edge when it is the first one.
                        if (prevItem != null) bounds.Y = prevItem.Top - Bounds.Height;
                        else bounds.Y = parentBounds.Bottom - Bounds.Height;
                        break;
                    // A top-docked item starts at the previous sibling's bottom edge, or at the
                    // parent's top when it has none. Example: parent (10,20,100,50) and a previous
                    // sibling with bottom 35 give X=10, Width=100, Y=35.
                    case DockStyle.Top:
                        prevItem = PrevItem as RectangleItem;
                        bounds.X = parentBounds.Left;
                        bounds.Width = parentBounds.Width;
                        if (prevItem != null) bounds.Y = prevItem.Bottom;
                        else bounds.Y = parentBounds.Top;
                        break;
                    // Left and Right docks take the parent's full height and top edge and keep
                    // their own width.
                    case DockStyle.Left:
                        bounds.X = parentBounds.Left;
                        bounds.Height = parentBounds.Height;
                        bounds.Y = parentBounds.Top;
                        break;
                    case DockStyle.Right:
                        // Example: parent right edge 110 and own width 30 place the item at X=80.
                        bounds.X = parentBounds.Right - Bounds.Width;
                        bounds.Height = parentBounds.Height;
                        bounds.Y = parentBounds.Top;
                        break;
                    // Fill takes the parent's full rectangle, then applies the height limits. Any
                    // clamp sets the flag that later resizes an ancestor.
                    case DockStyle.Fill:
                        bounds.X = parentBounds.Left;
                        bounds.Height = parentBounds.Height;
                        // When no minimum is set and the item already has a height, the minimum
                        // clamp is skipped. Otherwise a parent height of 20 with MinHeight 30
                        // raises the height to 30 and sets the flag.
                        if (MinHeight == 0 && Height != 0) { }
                        else if (bounds.Height < MinHeight)
                        {
                            if (bounds.Height < MinHeight) bounds.Height = MinHeight;
                            shitedByMinHeight = true;
                        }
                        // Example: a parent height of 40 with MaxHeight 25 cuts the height to 25
                        // and sets the flag.
                        if (MaxHeight != 0 && bounds.Height > MaxHeight)
                        {
                            if (bounds.Height > MaxHeight) bounds.Height = MaxHeight;
                            shitedByMinHeight = true;
                        }
                        bounds.Width = parentBounds.Width;
                        bounds.Y = parentBounds.Top;
                        break;
                }
                // This final clamp applies to every dock style, including None, but it does not
                // set the flag. No ancestor is resized for it.
                if (bounds.Height < MinHeight) bounds.Height = MinHeight;
                Bounds = bounds;

                // Walks up through Fill-docked ancestors and table cells and stops at the first
                // ancestor that is neither. That ancestor is resized to match this item's clamped
                // height. If the walk runs past the top, nothing is resized.
                if (shitedByMinHeight)
                {
                    var parent = Parent as RectangleItem;
                    for (; parent != null; parent = parent.Parent as RectangleItem)
                    {
                        if (parent.Dock != DockStyle.Fill && !(parent is TableCellItem)) 
                            break;
                    }
                    if (parent != null)
                    {
                        // Example: this item is 30 high after the clamp and the ancestor is 20.
                        // The ancestor becomes 30 high and its layout runs again.
                        if (MinHeight != 0 || Height == 0)
                        {
                            if (parent.Height < Height)
                            {
                                parent.Height = Height;
                                // Raising the ancestor's MinHeight as well keeps the ancestor's
                                // own final clamp from pulling it back under this height when its
                                // layout reruns.
                                parent.MinHeight = Height;
                                parent.UpdateLayout();
                            }
                        }
                        if (MaxHeight != 0 || Height == 0)
                        {
                            // The ancestor shrinks only while it stays above its own minimum.
                            // Example: ancestor 40 high with MinHeight 10 and this item 25 gives
                            // an ancestor height of 25.
                            if (parent.Height > Height && Height > parent.MinHeight)
                            {
                                parent.Height = Height;
                                parent.UpdateLayout();
                            }
                        }
                    }
                }
            }
            // The base layout runs for every item, whether or not the parent is a RectangleItem.
            base.UpdateLayout();
        }

        /// <summary>
        /// Устанавливает размеры и позицию элемента относительно его родителя
        /// </summary>
        /// <param name="oldBounds">Прежние координаты родителя</param>
        /// <param name="newBounds">Новые координаты родителя</param>
        internal override void UpdateAnchors(RectangleF oldBounds, RectangleF newBounds)
        {
            // Docked items are placed by UpdateLayout, so only undocked items react to the
            // parent's change here.
            if (Dock != DockStyle.None) return;

            // Each edge moves by the same amount as the matching parent edge, so an item with no
            // anchor flags keeps its absolute position.
            var itemBounds = Bounds;
            var resultBounds = Bounds;

            if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Left))
            {
                resultBounds.X = itemBounds.Left +
                    ((newBounds.Left) - (oldBounds.Left));
            }
            if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Top))
            {
                resultBounds.Y = itemBounds.Top +
                    ((newBounds.Top) - (oldBounds.Top));
            }
            // With Left and Right both set, the item stretches by the right-edge delta; with Right
            // alone it moves. Example: parent right edge goes from 100 to 120. A Left|Right item
            // of width 30 becomes 50 wide, and a Right-only item at X=60 moves to X=80.
            if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Right))
            {
                if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Left))
                    resultBounds.Width = itemBounds.Width +
                    ((newBounds.Right) - (oldBounds.Right));
                else
                    resultBounds.X = itemBounds.Left +
                    ((newBounds.Right) - (oldBounds.Right));
            }
            // Bottom follows the same rule vertically: with Top as well the item grows, and
            // without Top it moves.
            if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Bottom))
            {
                if (FlagsHelper.FlagExist(Anchor, AnchorStyles.Top))
                    resultBounds.Height = itemBounds.Height +
                    ((newBounds.Bottom) - (oldBounds.Bottom));
                else
                    resultBounds.Y = itemBounds.Y +
                    ((newBounds.Bottom) - (oldBounds.Bottom));
            }

            // A single assignment means the item's own children receive one anchor update with the
            // combined rectangle.
            Bounds = resultBounds;
        }

        /// <summary>
        /// Вставляет данные из ячейки xls шаблона
        /// </summary>
        public override void SetDataValue(Reports.Plugin.TableCell cell)
        {
            // The cell's reference is copied only when both the cell and this item already have
            // one. In every other case the item's reference is dropped, so a cell cannot add a
            // reference that was not there.
            base.SetDataValue(cell);
            if (cell.Reference != null && Reference != null)
            {
                Reference.Copy(cell.Reference);
            }
            else Reference = null;
            // Padding and background color from the cell override the item only when they are
            // non-empty; otherwise the current values stay.
            if (cell.Padding != Padding.Empty)
            {
                Padding = cell.Padding;
            }
            if (cell.BackColor != Color.Empty)
            {
                Fill = new SolidFill(cell.BackColor);
            }
        }

        [DisplayName("Левая сторона")]
        [Category("Размеры")]
        [Description("Левая сторона")]
        [TypeConverter(typeof(FloatConverter))]
        public float Left
        {
            // The getter is rounded through Converter.Round, while the setter moves X and keeps
            // the width.
            get { return Converter.Round(bounds.Left); }
            set
            {
                var a = Bounds;
                a.X = value;
                Bounds = a;
            }
        }
        [DisplayName("Отступ слева")]
        [Category("Расположение")]
        [Description("Отступ слева")]
        [TypeConverter(typeof(FloatConverter))]
        public float IndentLeft
        {
            // Reads the same value as Left. The setter keeps the right indent by resizing first
            // and then moving X. Example: page width 210, IndentRight 15 and value 20 give Width
            // 175 and X 20. A non-positive width would leave the width unchanged.
            get { return Converter.Round(bounds.Left); }
            set
            {
                if (Page.Size.Width - value - IndentRight > 0) Width = Page.Size.Width - value - IndentRight;
                var a = Bounds;
                a.X = value;
                Bounds = a;
            }
        }
        [DisplayName("Отступ справа")]
        [Category("Расположение")]
        [Description("Отступ справа")]
        [TypeConverter(typeof(FloatConverter))]
        public float IndentRight
        {
            // Measured from the right page edge. The setter changes only the width and keeps X.
            // Example: page width 210, Left 20 and value 10 give Width 180.
            get { return Converter.Round(Page.Size.Width - bounds.Right); }
            set
            {
                if (Page.Size.Width - value - Left > 0) Width = Page.Size.Width - value - Left;
            }
        }

        [DisplayName("Отступ сверху")]
        [Category("Расположение")]
        [Description("Отступ сверху")]
        [TypeConverter(typeof(FloatConverter))]
        public float IndentTop
        {
            // The vertical counterpart of IndentLeft: the height is recomputed from the bottom
            // indent before Y moves.
            get { return Converter.Round(bounds.Top); }
            set
            {
                if (Page.Size.Height - value - IndentBottom > 0) Height = Page.Size.Height - value - IndentBottom;
                var a = Bounds;
                a.Y = value;
                Bounds = a;
            }
        }
        [DisplayName("Отступ снизу")]
        [Category("Расположение")]
        [Description("Отступ снизу")]
        [TypeConverter(typeof(FloatConverter))]
        public float IndentBottom
        {
            // Measured from the bottom page edge. The setter changes only the height, computed
            // from the rounded Top.
            get { return Converter.Round(Page.Size.Height - bounds.Bottom); }
            set
            {
                if (Page.Size.Height - value - Top > 0) Height = Page.Size.Height - value - Top;
            }
        }
        /// <summary>
        /// Starts as a default SolidFill. ReadElements sets it to null briefly when a template is
        /// present, to tell whether the XML supplied one.
        /// </summary>
        private FillBase fill = new SolidFill();
        [DisplayName("Заполнение")]
        [Category("Внешний вид")]
        [Description("Заполнение элемента")]
        [Editor(typeof(TypeEditors.FillEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public FillBase Fill
        {
            get { return fill; }
            set { fill = value; }
        }

        private Border border = new Border();
        [Reports.Plugin.QuadeDor.Service.DebugBrowsable]
        public Border Border
        {
            get { return border; }
            // Owner is set only for a non-null border; a null assignment is stored as it is.
            set { border = value; if (border != null) border.Owner = this; }
        }

        [DisplayName("Верхняя сторона")]
        [Category("Размеры")]
        [Description("Верхняя сторона")]
        [TypeConverter(typeof(FloatConverter))]
        public float Top
        {
            get { return Converter.Round(bounds.Top); }
            set
            {
                // The comparison uses the rounded Top, so a value equal to the current rounded Top
                // causes no Bounds assignment.
                if (!(Top == value))
                {
                    var a = Bounds;
                    a.Y = value;
                    Bounds = a;
                }
            }
        }

        [DisplayName("Ширина")]
        [Category("Размеры")]
        [Description("Ширина")]
        [TypeConverter(typeof(FloatConverter))]
        public float Width
        {
            get { return Converter.Round(bounds.Width); }
            set
            {
                // Keeps X, so the left edge stays fixed and the right edge moves.
                var a = Bounds;
                a.Width = value;
                Bounds = a;
            }
        }

        [DisplayName("Высота")]
        [Category("Размеры")]
        [Description("Высота")]
        [TypeConverter(typeof(FloatConverter))]
        public virtual float Height
        {
            get { return Converter.Round(bounds.Height); }
            set
            {
                // Keeps Y, so the top edge stays fixed. UpdateLayout and the indent setters use
                // this setter to resize.
                var a = Bounds;
                a.Height = value;
                Bounds = a;
            }
        }

        private ReferenceBase reference;
        [DisplayName("Ссылка")]
        [Category("Данные")]
        [Description("Ссылка на карточку или другой отчет")]
        [Editor(typeof(TypeEditors.ReferenceEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ReferenceBase Reference
        {
            get { return reference; }
            // As with Border, the item becomes the reference's Owner whenever a non-null value is
            // set.
            set { reference = value; if (reference != null) reference.Owner = this; }
        }

        [DisplayName("Правая сторона")]
        [Category("Размеры")]
        [Description("Правая сторона")]
        [TypeConverter(typeof(FloatConverter))]
        public float Right
        {
            get { return Converter.Round(bounds.Right); }
            set
            {
                var a = Bounds;
                // Moves the right edge by changing the width. Example: X 20 and value 100 give
                // Width 80.
                a.Width = value - bounds.X;
                Bounds = a;
            }
        }

        [DisplayName("Нижняя сторона")]
        [Category("Размеры")]
        [Description("Нижняя сторона")]
        [TypeConverter(typeof(FloatConverter))]
        public float Bottom
        {
            get { return Converter.Round(bounds.Bottom); }
            set
            {
                // Skips the assignment when the rounded Bottom already equals the value; otherwise
                // sets Height to value minus Y.
                if (Bottom != value)
                {
                    var a = Bounds;
                    a.Height = value - bounds.Y;
                    Bounds = a;
                }
            }
        }

        /// <summary>
        /// Derived items can return false to skip the fill, the first selection highlight and the
        /// border. The selection is then painted by the later block in Paint.
        /// </summary>
        protected virtual bool PaintBorders()
        {
            return true;
        }

        public override void Paint(PaintArgs e)
        {
            // Returns early for items that are hidden now, have empty bounds, are invisible
            // template instances, are excluded from printing in print mode, or are still being
            // created in the UI outside print mode.
            if (!IsVisibleNow) return;
           
            if (GetBounds() == RectangleF.Empty) return;

            if (Template != null && !Visible)
            {
                return;
            }

            if (e.PaintMode == PaintMode.Print && !Print)
            {
                return;
            }

            if (e.PaintMode != PaintMode.Print)
            {
                if (ItemUI.Creation) return;
            }

            RectangleF bounds = GetBounds();
            // Outside print mode the bounds go through the page converter into screen pixels; in
            // print mode they are used as stored.
            if (e.PaintMode != PaintMode.Print)
                bounds = Page.Converter.ConvertMMToPixels(bounds, false);
            // The selection highlight is painted only in View mode or the default mode, and only
            // while the UI marks the item selected.
            var paintSelection = (e.PaintMode == PaintMode.View || e.PaintMode == default(PaintMode)) && ItemUI.Selected;

            if (bounds != RectangleF.Empty)
            {
                if (PaintBorders())
                {
                    // Paint runs once per layout pass: the Content pass paints the fill and the
                    // highlight, and the Borders pass draws the border.
                    if (e.LayoutType == LayoutType.Content)
                    {
                        using (var b = Fill.CreateBrush(bounds))
                            e.Graphics.FillRectangle(b, bounds);
                    }
                    if (paintSelection && e.LayoutType == LayoutType.Content)
                    {
                        if (bounds.Height > 0)
                        {
                            using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, Color.AliceBlue, Color.Azure, 0f))
                                e.Graphics.FillRectangle(b, bounds);
                        }
                        // Clearing the flag stops the later block from painting the highlight a
                        // second time.
                        paintSelection = false;
                    }
                    if (e.LayoutType == LayoutType.Borders)
                        Border.Draw(e, bounds);
                }
            }

            // This block is reached with the flag still set only when PaintBorders returned false
            // or the bounds were empty. It also requires a positive width.
            if (paintSelection && e.LayoutType == LayoutType.Content)
            {
                if (bounds.Height > 0 && bounds.Width>0)
                {
                    using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, Color.AliceBlue, Color.Azure, 0f))
                        e.Graphics.FillRectangle(b, bounds);
                }
            }

            base.Paint(e);
        }

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
            // A newly created item starts as a 10 by 10 rectangle at the origin.
            Bounds = new RectangleF(0, 0, 10, 10);
        }

        /// <summary>
        /// UpdateLayout and Paint read the rectangle through this method, so overrides change both
        /// docking and drawing.
        /// </summary>
        public virtual RectangleF GetBounds()
        {
            return Bounds;
        }

        internal RectangleF GetPaddingBounds(RectangleF bounds)
        {
            var newBounds = bounds;
            // Example: (0,0,100,50) with padding 5 on every side gives (5,5,90,40). There is no
            // clamp, so padding larger than the size yields a negative width or height.
            newBounds = RectangleF.FromLTRB(newBounds.Left + Padding.Left, newBounds.Top + Padding.Top,
                 newBounds.Right - Padding.Right, newBounds.Bottom - Padding.Bottom);
            return newBounds;
        }

        #region Serialization

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);

            RectangleConverter converter = new RectangleConverter();

            // Table cells read geometry only when a Height attribute exists. Every other item
            // needs Height, because float.Parse throws on a missing value.
            if (!(this is TableCellItem) || reader.GetAttribute("Height") != null)
            {
                var Width = 0f;
                var Left = 0f;
                var Top = 0f;
                var propHeight = float.Parse(reader.GetAttribute("Height"), System.Globalization.CultureInfo.InvariantCulture);
                // Table rows read only Height, and their Left, Top and Width stay 0. Other items
                // also need Width, Left and Top.
                if (!(this is TableRowItem))
                {
                    Width = float.Parse(reader.GetAttribute("Width"), System.Globalization.CultureInfo.InvariantCulture);
                    Left = float.Parse(reader.GetAttribute("Left"), System.Globalization.CultureInfo.InvariantCulture);
                    Top = float.Parse(reader.GetAttribute("Top"), System.Globalization.CultureInfo.InvariantCulture);
                }
                Bounds = new RectangleF(Left, Top, Width, propHeight);
            }

            var propPadding = reader.GetAttribute("Padding");
            // Each of Padding, MaxHeight and MinHeight falls back to the template's value when its
            // attribute is absent. The template is assumed to be a RectangleItem.
            if (propPadding != null) Padding = (Padding)TypeDescriptor.GetConverter(typeof(Padding)).ConvertFromInvariantString(propPadding);
            else
            {
                if (Template != null) Padding = (Template as RectangleItem).Padding;
            }
            var propMaxHeight = reader.GetAttribute("MaxHeight");
            if (propMaxHeight != null) MaxHeight = (float)float.Parse(reader.GetAttribute("MaxHeight"), System.Globalization.CultureInfo.InvariantCulture);
            else
            {
                if (Template != null) MaxHeight = (Template as RectangleItem).MaxHeight;
            }
            var propMinHeight = reader.GetAttribute("MinHeight");
            if (propMinHeight != null) MinHeight = (float)float.Parse(reader.GetAttribute("MinHeight"), System.Globalization.CultureInfo.InvariantCulture);
            else
            {
                if (Template != null) MinHeight = (Template as RectangleItem).MinHeight;
            }
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);

            RectangleConverter converter = new RectangleConverter();
            // Mirrors ReadAttributes: a table cell writes geometry only when it has child items,
            // which is also when the reader finds its Height attribute. Rows write Height alone.
            if (!(this is TableCellItem) || ItemsCount > 0)
            {
                writer.WriteAttributeString("Height", Bounds.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (!(this is TableRowItem))
                {
                    writer.WriteAttributeString("Width", Bounds.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Left", Bounds.Left.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Top", Bounds.Top.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            // Padding, MinHeight and MaxHeight are written when they are set, or, with a template,
            // when they differ from the template's; ReadAttributes falls back to the template's values when the attribute
            // is absent, so the round trip keeps the value.
            if (Template == null ? Padding != Padding.Empty : (Template as RectangleItem).Padding != Padding)
                writer.WriteAttributeString("Padding", TypeDescriptor.GetConverter(typeof(Padding)).ConvertToInvariantString(Padding));
            if (Template == null ? MinHeight > 0 : (Template as RectangleItem).MinHeight != MinHeight)
                writer.WriteAttributeString("MinHeight", MinHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (Template == null ? MaxHeight > 0 : (Template as RectangleItem).MaxHeight != MaxHeight)
                writer.WriteAttributeString("MaxHeight", MaxHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);
            // A non-solid fill is always written. A solid fill is written only when it is not
            // transparent and either there is no template or it differs from the template's fill.
            if (!(Fill is SolidFill) || ((Fill as SolidFill).Color != Color.Transparent &&
                (Template == null ||
                (!(Template as RectangleItem).Fill.Equals(Fill))
                )
                ))
            {
                // The element namespace carries the type key from GetStr, and ReadElement resolves
                // the concrete type from it.
                writer.WriteStartElement("Fill", GetStr(Fill.GetType()));
                Fill.WriteXml(writer);
                writer.WriteEndElement();
            }
            // An empty border is never written. A non-empty one is omitted when it equals the
            // template's border.
            if (!border.IsEmpty() &&
                (Template == null
                || !(Template as RectangleItem).Border.Equals(Border)
                ))
            {
                writer.WriteStartElement("Border", GetStr(Border.GetType()));
                Border.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Reference != null)
            {
                writer.WriteStartElement("Reference", GetStr(Reference.GetType()));
                Reference.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public override void ReadElements(XmlReader reader)
        {
            // Without a template, a missing Border element means an empty border. With a template,
            // Fill and Border are cleared so that afterwards the code can tell which ones the XML
            // supplied.
            if (Template == null)
            {
                Border = QuadeDor.Items.Border.GetEmpty();
            }
            else
            {
                Fill = null;
                Border = null;
            }
            base.ReadElements(reader);
            if (Template != null)
            {
                // Anything the XML left out is cloned from the template, so the item never shares
                // its template's fill or border.
                if (Fill == null) Fill = (Template as RectangleItem).Fill.Clone();
                if (Border == null) Border = (Template as RectangleItem).Border.Clone();
            }
        }

        #endregion

        protected override void CopyParams(BaseItem source)
        {
            // The source must be a RectangleItem; any other type makes the cast yield null and the
            // next line throws.
            var right = source as RectangleItem;

            // Правила перемещения
            Bounds = right.Bounds;
            MinHeight = right.MinHeight;
            MaxHeight = right.MaxHeight;

            // Оформление

            Fill = right.Fill.Clone();
            // Fill and Border are cloned so that the two items do not share and alter the same
            // objects.
            Border = right.Border.Clone();

            // Padding

            Padding = right.Padding;
            // A source without a reference leaves this item's current reference in place.
            if (right.Reference != null)
            {
                Reference = right.Reference.Clone();
            }
            base.CopyParams(source);
        }

        public override void ReadElement(XmlReader reader)
        {
            string type;
            // Each known child element names its concrete type through its XML namespace. Unknown
            // names are passed to the base class.
            switch (reader.LocalName)
            {
                case "Fill":
                    type = reader.NamespaceURI;
                    // The variable t is declared in this case and reused by the later cases, since
                    // they all share the switch's scope.
                    Type t = SaveableItem.GetType(type);
                    Fill = CreateElementInstance<FillBase>(t, type);
                    Fill.ReadXml(reader);
                    break;
                case "Border":
                    type = reader.NamespaceURI;
                     t = SaveableItem.GetType(type);
                    Border = CreateElementInstance<Border>(t, type);
                    Border.ReadXml(reader);
                    break;

                case "Reference":
                    type = reader.NamespaceURI;
                     t = SaveableItem.GetType(type);
                    Reference = CreateElementInstance<ReferenceBase>(t, type);
                    Reference.ReadXml(reader);
                    break;
                default:
                    {
                        base.ReadElement(reader);
                        break;
                    }
            }
        }

        private static T CreateElementInstance<T>(Type t, string name) where T : class
        {
            // Throws XmlException when the key does not resolve to a type or the type does not
            // derive from T. Activator.CreateInstance needs a public parameterless constructor.
            if (t == null || !typeof(T).IsAssignableFrom(t))
                throw new XmlException("Unexpected element type: " + name);
            return Activator.CreateInstance(t) as T;
        }
    }

    /// <summary>
    /// Wraps the page content as a parentless top-level container around one or more items.
    /// </summary>
    public class RootItem : BaseItem
    {
        public override void ReadElement(XmlReader reader)
        {
            // After the Items element is read, each item's Parent is cleared so that top-level
            // items have no parent.
            base.ReadElement(reader);
            switch (reader.LocalName)
            {
                case "Items":
                    foreach (var item in Items)
                        item.Parent = null;
                    break;
            }
        }

        public override void AddItem(BaseItem item)
        {
            // Adds the item straight to Items without any other step.
            Items.Add(item);
        }

        /// <summary>
        /// Содержимое страницы
        /// </summary>
        public BaseItem Item { get { return Items.Count > 0 ? Items[0] : null; } set { Items = new BaseItemsList(new BaseItem[] { value }); } }

        public RootItem() { }

        public RootItem(BaseItem item)
        {
            Items.Add(item);
        }

        public RootItem(BaseItemsList items)
        {
            Items = items;
        }
    }
    /// <summary>
    /// Класс, объекты которого могут сохраняться в xml
    /// </summary>
    public class SaveableItem : IXmlSerializable
    {
        /// <summary>
        /// The two dictionaries are static, so one registry is shared by every SaveableItem.
        /// SetType keeps them as inverses of each other.
        /// </summary>
        private static Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static Dictionary<Type, string> keys = new Dictionary<Type, string>();

        public virtual System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Attributes are read first because they are available only while the reader is on the
        /// start tag, and ReadElements moves past that tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteAttributes(writer);
            WriteElements(writer);
        }

        /// <summary>
        /// Returns the value of the first name present, so older or alternative attribute names can
        /// be accepted; returns null when none is present.
        /// </summary>
        protected string GetAttribute(XmlReader reader, params string[] names)
        {
            foreach (var name in names)
            {
                var value = reader.GetAttribute(name);
                if (value != null) return value;
            }
            return null;
        }

        public virtual void WriteAttributes(XmlWriter writer)
        {
        }

        public virtual void WriteElements(XmlWriter writer)
        {
        
        }

        public virtual void ReadAttributes(XmlReader reader)
        {

        }

        public virtual void ReadElements(XmlReader reader)
        {
            // An empty element consumes nothing, so the caller must advance past it, as
            // SaveableList.ReadXml does through its isEmpty check.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // Loops while the reader sits on a child element. Each ReadElement override is
                // expected to consume its element.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.LocalName;
                    ReadElement(reader);
                    // When an override left the reader on an empty element of the same name, that
                    // element is skipped so the loop cannot stall on it.
                    if (reader.IsEmptyElement && reader.LocalName == name)
                        reader.ReadStartElement();
                }
                // Consumes the closing tag of this item when the loop ends on it.
                if (reader.NodeType == XmlNodeType.EndElement) reader.ReadEndElement();
            }
        }

        public virtual void ReadElement(XmlReader reader)
        {

        }


        public SaveableItem()
        {

        }

        public static Type GetType(string name)
        {
            // Looks up registered short keys first and otherwise falls back to Type.GetType, which
            // returns null for a name it cannot resolve.
            if (types.ContainsKey(name))
                return types[name];
            return Type.GetType(name);
        }

        public static string GetStr(Type t)
        {
            // Unregistered types are written under their full name, and GetType can read that back
            // through Type.GetType.
            if (keys.ContainsKey(t))
                return keys[t];
            return t.FullName;
        }

        public static void SetType(string name, Type type)
        {
            // Registers both directions. Example: after SetType("sf", typeof(SolidFill)),
            // GetStr(typeof(SolidFill)) returns "sf" and GetType("sf") returns SolidFill.
            // Registering the same name again overwrites the entry.
            types[name] = type;
            keys[type] = name;
        }

        public static void RegisterTypes()
        {
            // Items written with these short keys can be read back only after this method has run.
            SetType("di", typeof(DocumentItem));
            SetType("tbi", typeof(TableItem));
            SetType("tei", typeof(SimpleTextItem));
            SetType("ii", typeof(ImageItem));
            SetType("rtei", typeof(RichTextItem));
            SetType("bci", typeof(BarCodeItem));
            SetType("tbci", typeof(TableCellItem));
            SetType("tri", typeof(TableRowItem));
            SetType("tci", typeof(TableColumnItem));
            SetType("pi", typeof(PageItem));
            SetType("hf", typeof(HatchFill));
            SetType("lgf", typeof(LinearGradientFill));
            SetType("sf", typeof(SolidFill));
            SetType("bb", typeof(Border));
            SetType("rcr", typeof(ReferenceToCard));
            SetType("rrr", typeof(ReferenceToReport));
            SetType("rsr", typeof(ReferenceToSign));
        }
    }

    /// <summary>
    /// Static helpers for reading and writing a list of items, each stored as one element whose
    /// namespace is its type key.
    /// </summary>
    public class SaveableList
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public static void ReadXml(XmlReader reader, System.Collections.IList list, BaseItem parent = null)
        {
            // An empty container adds nothing. Otherwise the container is entered and each child
            // named "Item" or "i" is read.
            if (!reader.IsEmptyElement)
            {
                string n = reader.LocalName;
                reader.ReadStartElement();
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    return;
                }
                // The first child's name is kept so that an unreadable child can be skipped to its
                // next sibling of that name.
                string name = reader.Name;
                while (reader.Name == "Item" || reader.Name == "i")
                {
                    bool isEmpty = reader.IsEmptyElement;
                    string type = reader.NamespaceURI;
                    // Items stored under the legacy TextItem name are read as SimpleTextItem.
                    if (type == "QuadeDor.Items.TextItem") type = "QuadeDor.Items.SimpleTextItem";
                    Type t = SaveableItem.GetType(type);
                    if (t != null && typeof(SaveableItem).IsAssignableFrom(t))
                    {
                        var item = Activator.CreateInstance(t);
                        if (item is BaseItem)
                        {
                            (item as BaseItem).Parent = parent;
                        }
                        (item as SaveableItem).ReadXml(reader);
                        list.Add(item);
                    }
                    else
                    {
                        // Types that cannot be resolved, or that are not SaveableItem, are
                        // skipped. ReadToNextSibling already moves the reader, so the
                        // empty-element skip is turned off.
                        reader.ReadToNextSibling(name);
                        isEmpty = false;
                    }
                    // A known item written as an empty element is not advanced by its own ReadXml,
                    // so it is skipped here.
                    if (isEmpty)
                        reader.ReadStartElement();
                }
                // Consumes the container's closing tag only when its name matches the container
                // that was opened.
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == n) reader.ReadEndElement();
            }
        }

        public static void Write(System.Collections.IList list, XmlWriter writer)
        {
            for (int i = 0; i < list.Count; i++)
            {
                object item = list[i];
                // Each item is written as "i", a name the read loop accepts. Each entry must be a
                // non-null SaveableItem: a null fails at GetType and any other type fails the
                // cast.
                writer.WriteStartElement("i", SaveableItem.GetStr(item.GetType()));
                ((SaveableItem)item).WriteXml(writer);
                writer.WriteEndElement();
            }
        }
    }
}
