/*
 * Wraps a rich-text editor to show one report rich-text item with no border, scrollbars or rulers,
 * laid out from that item's settings. The constructor keeps the item, which then supplies padding
 * and minimum height in millimetres, alignment flags, line height, font and colour. UpdateStyle
 * copies alignment, line spacing and font into the document defaults. UpdatePaddings measures the
 * laid-out text, grows the control when the item autosizes, and moves the top padding to align the
 * text vertically. A content change reruns UpdatePaddings only for autosize items.
 */
namespace Reports.Plugin.QuadeDor.Designer.Controls
{
    using DevExpress.Office.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraRichEdit.API.Native;
    using global::QuadeDor.Items;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ReportRichEditControl : DevExpress.XtraRichEdit.RichEditControl
    {
        /// <summary>
        /// Read on every style and padding update and never null-checked, so the constructor needs
        /// a non-null item.
        /// </summary>
        private RichTextItem item;

        public ReportRichEditControl(RichTextItem item)
        {
            this.item = item;
            // The simple view draws continuous text with no page frame, so SimpleView.Padding is
            // the only inset, and UpdatePaddings sets it.
            this.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            this.BorderStyle = BorderStyles.NoBorder;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.Views.SimpleView.Padding = new Padding(0);
            this.Options.VerticalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            this.Options.HorizontalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            this.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
        }

        protected override void OnModifiedChanged(object sender, EventArgs e)
        {
            base.OnModifiedChanged(sender, e);
        }

        /// <summary>
        /// Fixed-size items keep their padding after an edit until UpdatePaddings is called
        /// directly.
        /// </summary>
        protected override void RaiseContentChanged()
        {
            base.RaiseContentChanged();
            if (item.AutoSize)
            {
                UpdatePaddings();
            }
        }


        public void UpdatePaddings()
        {
            Padding p = new Padding();
            // Padding is a value type, so later changes to p do not reach the view until p is
            // assigned again at the end.
            this.Views.SimpleView.Padding = p;


            // Item padding is in millimetres and becomes pixels through document units, using
            // horizontal DPI for left and right and vertical DPI for top and bottom. The cast
            // truncates, so 10 mm at 96 DPI (about 37.8 px) gives 37.
            p.Left = (int)Units.DocumentsToPixelsF(Units.MillimetersToDocumentsF((float)item.Padding.Left), DpiX);
            p.Right = (int)Units.DocumentsToPixelsF(Units.MillimetersToDocumentsF((float)item.Padding.Right), DpiX);
            p.Top = (int)Units.DocumentsToPixelsF(Units.MillimetersToDocumentsF((float)item.Padding.Top), DpiY);
            p.Bottom = (int)Units.DocumentsToPixelsF(Units.MillimetersToDocumentsF((float)item.Padding.Bottom), DpiY);

            Document d = this.Document;
            // The text height is the span from the top of the first position's box to the bottom
            // of the box at the last position.
            Rectangle startBound = this.GetBoundsFromPosition(d.CreatePosition(0));
            Rectangle endBound = this.GetBoundsFromPosition(d.CreatePosition(d.Range.Length - 1));

            int h = (int)Units.DocumentsToPixelsF(endBound.Bottom - startBound.Top, DpiY);
            // advh is the height the control needs: the text plus the top and bottom padding.
            int advh = h + p.Top + p.Bottom;

            if (item.AutoSize)
            {
                // Converting back to millimetres allows a comparison with MinHeight. A shorter
                // result is raised to MinHeight in pixels.
                float mmHight = Units.DocumentsToMillimetersF(Units.PixelsToDocumentsF(advh, DpiY));
                if (mmHight < (item.MinHeight)) advh = (int)Units.DocumentsToPixelsF(Units.MillimetersToDocumentsF(item.MinHeight), DpiY);
                this.Height = advh;
                this.ScrollToCaret(1f);
            }

            // Vertical alignment changes only the top padding, and Top keeps the item's value. For
            // Center with Height 100, Top 5, Bottom 5 and h 40, Top becomes 5 + (100 - 5 - 5 - 40)
            // / 2 = 30, using integer division.
            switch (item.VertAlign)
            {
                case global::QuadeDor.Items.VertAlign.Top:
                    break;
                case global::QuadeDor.Items.VertAlign.Bottom:
                    p.Top = this.Height - p.Bottom - h;
                    break;
                case global::QuadeDor.Items.VertAlign.Center:
                    p.Top = (p.Top + (this.Height - p.Bottom - p.Top - h) / 2);
                    break;
            }
            this.Views.SimpleView.Padding = p;
        }

        public void UpdateSize()
        {
        }

        /// <summary>
        /// A HorzAlign value outside the four cases leaves the current alignment unchanged. A
        /// LineHeigth of 0 keeps the existing line spacing. Any other value sets exact spacing in
        /// millimetres.
        /// </summary>
        public void UpdateStyle()
        {
            Document doc = this.Document;
            switch (item.HorzAlign)
            {
                case global::QuadeDor.Items.HorzAlign.Left:
                    doc.DefaultParagraphProperties.Alignment = ParagraphAlignment.Left;
                    break;
                case global::QuadeDor.Items.HorzAlign.Right:
                    doc.DefaultParagraphProperties.Alignment = ParagraphAlignment.Right;
                    break;
                case global::QuadeDor.Items.HorzAlign.Center:
                    doc.DefaultParagraphProperties.Alignment = ParagraphAlignment.Center;
                    break;
                case global::QuadeDor.Items.HorzAlign.Justify:
                    doc.DefaultParagraphProperties.Alignment = ParagraphAlignment.Justify;
                    break;
            }

            if (item.LineHeigth != 0)
            {
                doc.DefaultParagraphProperties.LineSpacingType = ParagraphLineSpacing.Exactly;
                doc.DefaultParagraphProperties.LineSpacing = Units.MillimetersToDocumentsF(item.LineHeigth);
            }

            CharacterPropertiesBase cp = doc.DefaultCharacterProperties;
            cp.FontName = item.Font.Name;
            cp.FontSize = item.Font.Size;
            cp.Strikeout = item.Font.Strikeout ? StrikeoutType.Single : StrikeoutType.None;
            cp.Bold = item.Font.Bold;
            cp.Italic = item.Font.Italic;
            cp.Underline = item.Font.Underline ? UnderlineType.Single : UnderlineType.None;
            cp.ForeColor = item.ForeColor;
        }
    }
}
