/*
 * Models one report sheet measured in millimetres, with its size, margins, orientation, page count
 * and on-screen pixel position. Paint sets up the coordinates before base.Paint runs. When
 * printing, it uses millimetres shifted by the margins. On screen, it shifts by Location, draws a
 * white sheet, and converts the margins to pixels through a Converter borrowed from the parent's
 * first page. CreatePageMetafile replays the print path into an EMF. Changing orientation swaps
 * width and height and rotates the margins, and size changes reach children through UpdateAnchors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using Reports.Plugin.QuadeDor.Service;
using Service;
using Reports.Plugin.QuadeDor.Items;
using Reports.Plugin.QuadeDor.Items.Service;
using System.Runtime.InteropServices;

namespace QuadeDor.Items
{
    public class PageItem : BaseItem
    {
        private bool landscape = false;
        private float leftMargin;
        private float topMargin;
        private float rightMargin;
        private float bottomMargin;
        private SizeF size;
        /// <summary>
        /// On-screen position of the sheet's top-left corner in pixels, used as the offset in
        /// Paint, RealLocation and PixelBounds.
        /// </summary>
        private PointF location;
        private int count;
        private Converter converter;
        internal Bitmap BackGroundBMP;

        public PageItem()
            : base()
        {
            Name = "Страница";
        }
        internal void AddPageNumber()
        {
            AddPageNumber(true);
        }
        /// <summary>
        /// Adds a locked text item with Id "PageNumber" showing the PageNumber and PagesNumber
        /// placeholders. Its bounds (185, 286, 20, 6) in millimetres end at 205 x 292, which is 5
        /// mm in from the right and bottom edges of the default 210 x 297 sheet. The item is
        /// anchored bottom-right.
        /// </summary>
        private void AddPageNumber(bool dynamic)
        {
            SimpleTextItem textItem = new SimpleTextItem();
            textItem.Id = "PageNumber";
            textItem.InitNew(dynamic);
            textItem.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            textItem.Bounds = new RectangleF(185, 286, 20, 6);
            textItem.Mask = new Reports.Plugin.QuadeDor.Items.Service.Mask();
            textItem.Mask.Active = true;
            textItem.Mask.MaskString = new MaskString("{PageNumber} из {PagesNumber}", "", "");
            textItem.Border.Lines = BorderLines.None;
            textItem.Border.Width = 0;
            textItem.Locked = true;
            textItem.VertAlign = VertAlign.Center;
            textItem.HorzAlign = HorzAlign.Right;
            AddItem(textItem);
        }

        /// <summary>
        /// Size is set before the page number is added, so the new text item is not passed through
        /// UpdateAnchors for the change from the empty default size.
        /// </summary>
        public override void InitNew(bool dynamic)
        {
            Size = new SizeF(210, 297);
            AddPageNumber(dynamic);
        }

        /// <summary>
        /// Per-type cached icon, loaded from an embedded resource on first use.
        /// </summary>
        internal override Image Image
        {
            get
            {
                if (image == null)
                {
                    image = GetImage(typeof(PageItem));
                    if (image == null)
                    {
                        base.Image = ImageHelper.LoadImage(this.GetType(), "Reports.Plugin.Resources.Style Sheet.png");
                        SetImage(typeof(PageItem), image);
                    }
                }
                return (base.Image);
            }
            set
            {
                base.Image = value;
            }
        }
        protected override QuadeDor.UI.BaseUI GetUI()
        {
            return new QuadeDor.UI.PageUI();
        }

        public override void Paint(PaintArgs e)
        {
            // The caller's PageUnit and transform are saved here and restored at the end, leaving
            // the caller's Graphics as it was.
            GraphicsUnit graphicsUnit = e.Graphics.PageUnit;
            if (e.PaintMode == PaintMode.Print) e.Graphics.PageUnit = GraphicsUnit.Millimeter;
            Matrix oldMatrix = e.Graphics.Transform;
            if (e.PaintMode != PaintMode.Print)
            {
                e.Graphics.TranslateTransform(Location.X, Location.Y);
            }
            if(e.PaintMode == PaintMode.Print)
            {
                e.Graphics.TranslateTransform(LeftMargin, TopMargin);
            }
            // Sheet size in pixels, used only for the white sheet drawn in Edit and View modes.
            float X = Converter.ConvertMMToPixels(size.Width, false);
            float Y = Converter.ConvertMMToPixels(size.Height, false);
            if (e.LayoutType == LayoutType.Content)
            {
                if (e.PaintMode == PaintMode.Edit || e.PaintMode == PaintMode.View)
                {
                    e.Graphics.FillRectangle(Brushes.White, new RectangleF(0, 0, X, Y));
                    using (Pen pen = new Pen(Color.Black, 0.2f))
                        e.Graphics.DrawRectangle(pen, 0, 0, X, Y);
                }
            }
            // On screen, the margins are converted to pixels and applied after the sheet is drawn.
            // The sheet therefore covers the whole paper, while base.Paint works from the top-left
            // corner of the printable area.
            if (e.PaintMode != PaintMode.Print)
            {
                float marginLeft = Converter.ConvertMMToPixels(LeftMargin, false);
                float marginTop = Converter.ConvertMMToPixels(TopMargin, false);
                e.Graphics.TranslateTransform(marginLeft, marginTop);
            }
            base.Paint(e);
            // Graphics.Transform returns a copy, so the saved matrix is assigned back and then
            // disposed.
            e.Graphics.Transform = oldMatrix;
            oldMatrix.Dispose();
            e.Graphics.PageUnit = graphicsUnit;
        }

        public override bool CanAddItem(BaseItem item)
        {
            return true;
        }

        /// <summary>
        /// Adding a PageItem to a page does not nest it; it is inserted into the top parent right
        /// after this page, so pages stay siblings.
        /// </summary>
        public override void AddItem(BaseItem item)
        {
            if (item is PageItem)
            {
                TopParent.InsertItem(item, Index + 1);
            }
            else
                base.AddItem(item);
        }
        public override void UpdateLayout()
        {
            base.UpdateLayout();
            
        }
        /// <summary>
        /// Zero-based position among all pages of the top document. It is -1 when there is no
        /// document or when IndexOf does not find this page.
        /// </summary>
        [DebugBrowsable]
	    public int ComplectPageNumber
	    {
		    get
            {
                if (TopDocument != null)
                {
                    return TopDocument.GetAllPages().IndexOf(this);
                }
                return -1;
            }
	    }
        /// <summary>
        /// The next sibling when that sibling is a PageItem; null for the last item, for a page
        /// with no parent, or for a non-page sibling.
        /// </summary>
        [DebugBrowsable]
        public PageItem NextPage
        {
            get
            {
                if (Parent == null) return null;
                else if (Parent.Items.Count == Index + 1)
                {
                    return null;
                }
                else
                    return Parent.Items[Index + 1] as PageItem;

            }
        }

        #region Properties

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Renders the page as an EMF, using the screen DC as the reference device and releasing it
        /// after drawing. The Graphics works in millimetres and is clipped to the page size. The
        /// content pass runs before the border pass, so borders land on top, and print mode makes
        /// Paint shift by the margins.
        /// </summary>
        public Metafile CreatePageMetafile(PointF dpi)
        {

            Metafile metafile = null;

            IntPtr ptrDC = GetDC(IntPtr.Zero);
            metafile = new Metafile(ptrDC, EmfType.EmfOnly);

            using (Graphics g = Graphics.FromImage(metafile))
            {
                g.PageUnit = GraphicsUnit.Millimeter;
                RectangleF rect = new RectangleF(PointF.Empty, Size);
                g.SetClip(rect);
                using (Pen pen = new Pen(Color.White, 0.0f))
                    g.DrawRectangle(pen, 0, 0, Size.Width, Size.Height);
                using (GraphicCache graphicCache = new GraphicCache())
                {
                    
                    Paint(new PaintArgs(g, graphicCache, PaintMode.Print, LayoutType.Content));
                    Paint(new PaintArgs(g, graphicCache, PaintMode.Print, LayoutType.Borders));
                }
            }
            ReleaseDC(IntPtr.Zero, ptrDC);
            return metafile;
        }

        [DisplayName("Альбомная ориентация")]
        [Category("Внешний вид")]
        [Description("Альбомная ориентация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Landscape
        {
            get
            {
                return landscape;
            }
            // Switching orientation swaps Width and Height through their setters, each of which
            // runs the Size anchor update, and rotates the margins. Example: portrait L10 T20 R15
            // B25 becomes landscape L20 T15 R25 B10, and switching back restores L10 T20 R15 B25.
            // Setting the current value changes nothing.
            set
            {
                if (landscape != value)
                {
                    float size = this.Width;
                    Width = Height;
                    Height = size;
                    float margin = leftMargin;
                    float margin2 = rightMargin;
                    float margin3 = topMargin;
                    float margin4 = bottomMargin;
                    if (value)
                    {
                        leftMargin = margin3;
                        rightMargin = margin4;
                        topMargin = margin2;
                        bottomMargin = margin;
                    }
                    else
                    {
                        leftMargin = margin4;
                        rightMargin = margin3;
                        topMargin = margin;
                        bottomMargin = margin2;
                    }
                }
                landscape = value;

            }
        }
        [DisplayName("Отступ слева")]
        [Category("Геометрия")]
        [Description("Отступ слева при печати")]
        public float LeftMargin
        {
            get
            {
                return leftMargin;
            }
            set
            {
                leftMargin = value;
            }
        }
        [DisplayName("Отступ сверху")]
        [Category("Геометрия")]
        [Description("Отступ сверху при печати")]
        public float TopMargin
        {
            get
            {
                return topMargin;
            }
            set
            {
                topMargin = value;
            }
        }
        [DisplayName("Отступ справа")]
        [Category("Геометрия")]
        [Description("Отступ справа при печати")]
        public float RightMargin
        {
            get
            {
                return rightMargin;
            }
            set
            {
                rightMargin = value;
            }
        }
        [DisplayName("Отступ снизу")]
        [Category("Геометрия")]
        [Description("Отступ снизу при печати")]
        public float BottomMargin
        {
            get
            {
                return bottomMargin;
            }
            set
            {
                bottomMargin = value;
            }
        }

        [DisplayName("Размер листа")]
        [Category("Геометрия")]
        [Description("Размер листа")]
        public SizeF Size
        {
            get
            {
                return size;
            }
            // Every direct child gets UpdateAnchors with the old and new page rectangles, both
            // placed at Location.
            set
            {
                RectangleF oldRect = new RectangleF(this.Location, Size);
                this.size = value;
                RectangleF newRect = new RectangleF(this.Location, Size);
                foreach(BaseItem item in Items)
                {
                    item.UpdateAnchors(oldRect, newRect);
                }
            }
        }

        [Browsable(false)]
        public float Width
        {
            get
            {
                return Size.Width;
            }
            // Goes through Size so that anchored children are updated.
            set
            {
                SizeF size = Size;
                size.Width = value;
                Size = size;
            }
        }
        [Browsable(false)]
        public float Height
        {
            get
            {
                return Size.Height;
            }
            set
            {
                SizeF size = Size;
                size.Height = value;
                Size = size;
            }
        }

        #endregion

        /// <summary>
        /// Opens the page setup dialog on this page; after OK, the sheet's scrolling and drawing
        /// are refreshed. Returns true in every case.
        /// </summary>
        internal override bool ActivateEditor()
        {
            using (QuadeDor.Forms.PageSetupForm setupForm = new QuadeDor.Forms.PageSetupForm())
            {
                setupForm.Page = this;
                if (setupForm.ShowDialog() == DialogResult.OK)
                {
                    ItemUI.Sheet.SetScroll();
                    ItemUI.Sheet.Refresh();
                }
            }
            return true;
        }

        /// <summary>
        /// Landscape is copied first because its setter swaps the current size and margins. The
        /// lines after it overwrite those values with the source's, so the result matches the
        /// source either way.
        /// </summary>
        protected override void CopyParams(BaseItem source)
        {
            PageItem page = source as PageItem;
            Landscape = page.Landscape;
            Size = page.Size;
            LeftMargin = page.LeftMargin;
            RightMargin = page.RightMargin;
            TopMargin = page.TopMargin;
            BottomMargin = page.BottomMargin;
            Count = page.Count;
            base.CopyParams(source);
        }

        /// <summary>
        /// All values use the invariant culture, so decimal points read back correctly under any
        /// locale.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            SizeConverter sc = new SizeConverter();
            writer.WriteAttributeString("Width", Size.Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Height", Size.Height.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Landscape", Landscape.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("LeftMargin", LeftMargin.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("RightMargin", RightMargin.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("TopMargin", TopMargin.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("BottomMargin", BottomMargin.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Count", Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Every attribute written by WriteAttributes must be present; a missing one makes
        /// GetAttribute return null, and the Parse call throws.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            SizeConverter sc = new SizeConverter();

            // The landscape field is set directly, bypassing the setter, so the stored width,
            // height and margins are not swapped again.
            this.landscape = bool.Parse(reader.GetAttribute("Landscape"));
            float width = float.Parse(reader.GetAttribute("Width"), CultureInfo.InvariantCulture);
            float height = float.Parse(reader.GetAttribute("Height"), CultureInfo.InvariantCulture);
            Size = new SizeF(width, height);
            LeftMargin = float.Parse(reader.GetAttribute("LeftMargin"), CultureInfo.InvariantCulture);
            RightMargin = float.Parse(reader.GetAttribute("RightMargin"), CultureInfo.InvariantCulture);
            TopMargin = float.Parse(reader.GetAttribute("TopMargin"), CultureInfo.InvariantCulture);
            BottomMargin = float.Parse(reader.GetAttribute("BottomMargin"), CultureInfo.InvariantCulture);
            Count = int.Parse(reader.GetAttribute("Count"), CultureInfo.InvariantCulture);
            
        }

        [Browsable(false)]
        internal PointF Location { get { return location; } set { location = value; } }
        /// <summary>
        /// Pixel position of the printable area: Location plus the margins, converted with
        /// ConvertMMToPixels and held as int.
        /// </summary>
        [Browsable(false)]
        internal PointF RealLocation
        {
            get
            {
                int marginLeft = Converter.ConvertMMToPixels(LeftMargin, false);
                int marginTop = Converter.ConvertMMToPixels(TopMargin, false);
                return new PointF(this.Location.X + marginLeft, this.Location.Y + marginTop);
            }
        }
        /// <summary>
        /// Sheet rectangle in pixels, with each value truncated to int.
        /// </summary>
        [Browsable(false)]
        internal Rectangle PixelBounds
        {
            get
            {
                float w = Converter.ConvertMMToPixels(this.Width, false);
                float h = Converter.ConvertMMToPixels(this.Height, false);
                return new Rectangle((int)Location.X, (int)Location.Y, (int)w, (int)h);
            }
        }
        [DisplayName("Количество страниц")]
        [Category("Данные")]
        [Description("Количество страниц которое будет вставлено в документ, 0 - будут вставляться, пока не разобьются данные")]
        public int Count { get { return count; } set { count = value; } }

        [Browsable(false)]
        public QuadeDor.UI.PageUI PageUI { get { return this.ItemUI as QuadeDor.UI.PageUI; } }

        /// <summary>
        /// Pages other than the parent's first item use the first page's converter, so sibling
        /// pages share one millimetre-to-pixel scale; they fetch it on every call rather than
        /// caching it. This needs a Parent with at least one item. A converter assigned through the
        /// setter is used as is.
        /// </summary>
        [Browsable(false)]
        internal Converter Converter
        {
            get
            {
                if (converter == null)
                {
                    if (Parent.Items[0] as PageItem != this)
                        return (Parent.Items[0] as PageItem).Converter;
                    converter = new Converter();
                }
                return converter;
            }
            set
            {
                converter = value;
            }
        }

    }
}
