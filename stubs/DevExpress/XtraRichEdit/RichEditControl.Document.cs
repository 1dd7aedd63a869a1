// Stands in for the document side of DevExpress.XtraRichEdit.RichEditControl: views, options, positions in document
// units (1/300 inch) and the Document API, all over the WinForms rich text box.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { Simple, Draft, PrintLayout }
    public enum RichEditScrollbarVisibility { Auto, Visible, Hidden }
    public enum RichEditRulerVisibility { Auto, Visible, Hidden }

    public class SimpleView
    {
        private readonly RichEditControl control;

        internal SimpleView(RichEditControl control)
        {
            this.control = control;
        }

        public Padding Padding
        {
            get { return control.Padding; }
            set { control.Padding = value; control.SetInnerMargins(value); }
        }
    }

    public class RichEditViews
    {
        internal RichEditViews(RichEditControl control)
        {
            SimpleView = new SimpleView(control);
        }

        public SimpleView SimpleView { get; private set; }
    }

    public class ScrollbarOptions
    {
        private readonly RichEditControl control;
        private readonly bool vertical;
        private RichEditScrollbarVisibility visibility;

        internal ScrollbarOptions(RichEditControl control, bool vertical)
        {
            this.control = control;
            this.vertical = vertical;
        }

        public RichEditScrollbarVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; control.UpdateScrollBars(); }
        }

        internal bool Shown { get { return visibility != RichEditScrollbarVisibility.Hidden; } }
    }

    public class RulerOptions
    {
        public RichEditRulerVisibility Visibility { get; set; }
    }

    public class RichEditControlOptions
    {
        internal RichEditControlOptions(RichEditControl control)
        {
            VerticalScrollbar = new ScrollbarOptions(control, true);
            HorizontalScrollbar = new ScrollbarOptions(control, false);
        }

        public ScrollbarOptions VerticalScrollbar { get; private set; }
        public ScrollbarOptions HorizontalScrollbar { get; private set; }
        public RulerOptions HorizontalRuler { get; } = new RulerOptions();
        public RulerOptions VerticalRuler { get; } = new RulerOptions();
    }

    public partial class RichEditControl
    {
        private Document document;
        private RichEditViews views;
        private RichEditControlOptions options;

        public event EventHandler ContentChanged;
        public event EventHandler RtfTextChanged;

        public RichEditViewType ActiveViewType { get; set; }

        public new XtraEditors.Controls.BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? XtraEditors.Controls.BorderStyles.NoBorder : XtraEditors.Controls.BorderStyles.Default; }
            set { base.BorderStyle = value == XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
        }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public RichEditViews Views { get { return views ?? (views = new RichEditViews(this)); } }

        public RichEditControlOptions Options { get { return options ?? (options = new RichEditControlOptions(this)); } }

        public Document Document { get { return document ?? (document = new Document(this)); } }

        public float DpiX { get { using (Graphics g = CreateGraphics()) return g.DpiX; } }

        public float DpiY { get { using (Graphics g = CreateGraphics()) return g.DpiY; } }

        internal void UpdateScrollBars()
        {
            bool v = Options.VerticalScrollbar.Shown, h = Options.HorizontalScrollbar.Shown;
            ScrollBars = v && h ? RichTextBoxScrollBars.Both : v ? RichTextBoxScrollBars.Vertical : h ? RichTextBoxScrollBars.Horizontal : RichTextBoxScrollBars.None;
        }

        internal void SetInnerMargins(Padding p)
        {
            SelectionIndent = p.Left;
            SelectionRightIndent = p.Right;
        }

        /// <summary>
        /// Bounds of the character at a position, in document units.
        /// </summary>
        public Rectangle GetBoundsFromPosition(DocumentPosition pos)
        {
            Point p = GetPositionFromCharIndex(Math.Max(0, Math.Min(pos.ToInt(), TextLength)));
            int lineHeight = Font.Height;
            return new Rectangle(Office.Utils.Units.PixelsToDocuments(p, DpiX, DpiY),
                new Size(0, (int)Office.Utils.Units.PixelsToDocumentsF(lineHeight, DpiY)));
        }

        /// <summary>
        /// The position nearest to a point given in document units.
        /// </summary>
        public DocumentPosition GetPositionFromPoint(Point documentPoint)
        {
            Point p = new Point((int)Office.Utils.Units.DocumentsToPixelsF(documentPoint.X, DpiX), (int)Office.Utils.Units.DocumentsToPixelsF(documentPoint.Y, DpiY));
            return new DocumentPosition(GetCharIndexFromPosition(p));
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
        }

        public void ScrollToCaret(float relativeVerticalPosition)
        {
            ScrollToCaret();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            RaiseContentChanged();
            if (RtfTextChanged != null) RtfTextChanged(this, e);
        }

        protected virtual void RaiseContentChanged()
        {
            if (ContentChanged != null) ContentChanged(this, EventArgs.Empty);
        }

        protected override void OnModifiedChanged(EventArgs e)
        {
            OnModifiedChanged(this, e);
        }

        protected virtual void OnModifiedChanged(object sender, EventArgs e)
        {
            base.OnModifiedChanged(e);
        }
    }
}
