/*
 * Renders an item's RTF, or its plain Text when no RTF is stored, by loading it into an off-screen
 * rich edit control and drawing that control's metafile image, with optional ruled horizontal
 * lines. A second control, created on first use and placed on the designer sheet, is used for
 * in-place editing: ActivateEditor shows and fills it, and ApplyChandges copies its text and RTF
 * back. SetupEditor sizes, zooms and fills either control, and the setupEditor counter marks when
 * setup or a refresh is running so that size-change handling does not feed back into itself. With
 * AutoSize on, the item height in millimetres is derived from the control's pixel height.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Service;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QuadeDor.Items
{
    public class RichTextItem : BaseTextItem
    {
        /// <summary>
        /// Off-screen control used by Paint and UpdateLayout for drawing and measuring, created on
        /// first use.
        /// </summary>
        Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl paintControl;
        /// <summary>
        /// In-place editing control created by the Editor getter; its visibility is what
        /// EditorActive reports.
        /// </summary>
        Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl editor;
        /// <summary>
        /// The last rendered image, disposed before each new render.
        /// </summary>
        private Image paintMf = null;
        /// <summary>
        /// Null or empty makes SetupEditor insert the plain Text instead.
        /// </summary>
        private string rtfText = null;
        /// <summary>
        /// editor_SizeChanged does its work only while this is zero.
        /// </summary>
        private int setupEditor = 0;    // Счетчик вложенности вызовов SetupEditor

        public RichTextItem() : base()
        {
            this.Name = "Редактор текста";
            HorzLine.Reset();
            HorzLine.Owner = this;
        }

        internal override Image Image
        {
            get
            {
                
                if (image == null)
                {
                    image =  GetImage(typeof(RichTextItem));
                    if (image == null)
                    {
                        base.Image = ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.text_rich.png");
                        SetImage(typeof(RichTextItem), image);
                    }
                }
                
                return base.Image;
            }
            set { base.Image = value; }
        }

        private RectangleF GetTextBounds(RectangleF bounds)
        {
            return bounds;
        }

        public override void Paint(PaintArgs e)
        {
            base.Paint(e);

            // Drawing happens only in the content layout pass and with non-empty bounds; invisible
            // template-based items, and non-printing items in print mode, are skipped.
            if ((e.LayoutType != LayoutType.Content)) return;
            if (GetBounds() == RectangleF.Empty) return;
            if (Template != null && ((!Visible))) return;

            if (e.PaintMode == PaintMode.Print && (!Print)) return;

            if ((paintControl == null))
                paintControl = new Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl(this);
            // The text is reloaded on every paint, and with no mouse point the caret is left as it
            // is.
            SetupEditor(paintControl, false, true, false, null);

            if (paintMf != null)
                paintMf.Dispose();
            paintMf = DevExpress.XtraReports.Native.XRControlPaint.GetControlImage(paintControl, default(DevExpress.XtraReports.UI.WinControlDrawMethod_Utils),
                DevExpress.XtraReports.UI.WinControlImageType_Utils.Metafile);
            RectangleF textBounds = this.GetTextBounds(this.GetBounds());
            // Bounds are in millimetres and are used as they are when printing; otherwise they are
            // converted to pixels at the page zoom.
            if ((e.PaintMode != PaintMode.Print))
            {
                // Макет в пикселах
                textBounds = Page.Converter.ConvertMMToPixelsF(textBounds);
            }

            if ((paintMf != null))
                e.Graphics.DrawImage(paintMf, textBounds);

            if (LineHeigth != 0)
            {
                // With Top 10, Padding.Top 2, LineHeigth 5, Bottom 40 and Padding.Bottom 2, lines
                // fall at 17, 22, 27, 32 and 37 mm, and the loop stops before 38.
                var v = Top + Padding.Top + LineHeigth;
                
                var x0 = Left;
                var x1 = Right;

                if (e.PaintMode != PaintMode.Print)
                {
                    x0 = Page.Converter.ConvertMMToPixelsF(x0);
                    x1 = Page.Converter.ConvertMMToPixelsF(x1);
                }

                while (v < (Bottom - Padding.Bottom))
                {
                    var v1 = v;
                    if (e.PaintMode != PaintMode.Print)
                        v1 = Page.Converter.ConvertMMToPixelsF(v1);
                    HorzLine.Draw(e, x0, v1, x1, v1, false, false, false, true);
                    v += LineHeigth;
                }
               
            }
        }

        public override void UpdateLayout()
        {
            base.UpdateLayout();

            // Height is only recalculated here through the off-screen control while the editor is
            // hidden; with the editor active, rec is set but no height is computed in this method.
            if (Text != null && AutoSize)
            {
                DevExpress.XtraRichEdit.RichEditControl rec = null;
                if (EditorActive)
                {
                    rec = Editor;
                }
                else
                {
                    if ((paintControl == null))
                        paintControl = new Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl(this);
                    SetupEditor(paintControl, false, true, false, null);
                    rec = paintControl;
                    if (AutoSize)
                    {
                        // Converts pixels to document units and then to millimetres, rounds up and
                        // divides by zoom; 96 px at 96 dpi is 25.4 mm, which rounds to 26, giving
                        // Height 13 at Zoom 2.
                        float h = (float)Math.Ceiling(((decimal)(DevExpress.Office.Utils.Units.DocumentsToMillimetersF(DevExpress.Office.Utils.Units.PixelsToDocumentsF(rec.Height, rec.DpiY)))));
                        Height = h / Page.Converter.Zoom;
                    }
                }
            }
            
            if (EditorActive)
            {
                // The open editor is repositioned only while the document control is refreshing,
                // for example during the refresh that editor_SizeChanged starts.
                if (ItemUI.IDocumentControl.IsRefreshing)
                {
                    Rectangle r =  Page.Converter.ConvertMMToPixels(GetBounds(), false);
                    Editor.Bounds = r;
                    Editor.Location = ItemUI.Sheet.GetSheetPoint(r.Location);
                }
            }
        }

        protected override void CopyParams(BaseItem source)
        {
            base.CopyParams(source);
            RichTextItem o = source as RichTextItem;
            this.RtfText = o.RtfText;
        }

        public override void WriteElements(System.Xml.XmlWriter writer)
        {
            base.WriteElements(writer);
            // RtfText is written when it is non-empty and there is no template, or when it differs
            // from the template's RtfText; equal to the template means it is omitted.
            if ((Template == null && RtfText != null && RtfText != string.Empty) || (Template != null && (Template as RichTextItem).RtfText != RtfText))
                writer.WriteElementString("RtfText", this.RtfText);
        }
        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case ("RtfText"):
                    // ReadElementString returns the element's text content and moves the reader
                    // past its end tag.
                    string v = reader.ReadElementString();
                    RtfText = v;
                    break;

                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
        }

        [DisplayName("Rich Текст"), Category("Текст"), Description("Rich Текст элемента")]
        public string RtfText
        {
            get { return rtfText; }
            set 
            { 
                rtfText = value;
            }
        }
        internal override bool EditorActive
        {
            get
            {
                // Unlike Editor, this check never creates the control.
                return (editor != null) && editor.Visible;
            }
        }
        internal Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl Editor
        {
            get
            {
                // On first access the hidden control is created, its events are hooked and it is
                // added to the sheet, so ItemUI.Sheet must exist by then; the Editor reference
                // inside re-enters this getter and gets the field just set.
                if ((editor == null))
                {
                    editor = new Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl(this);
                    editor.Visible = false;
                    editor.LostFocus += editor_LostFocus;
                    editor.ContentChanged += editor_ContentChanged;
                    editor.RtfTextChanged += editor_RtfTextChanged;
                    editor.TextChanged += editor_TextChanged;
                    editor.ModifiedChanged += editor_ModifiedChanged;
                    editor.SizeChanged += editor_SizeChanged;
                    ItemUI.Sheet.Controls.Add(Editor);
                }
                return editor;
            }
        }



        private void editor_SizeChanged(object sender, EventArgs e)
        {
            // Skipped while SetupEditor or this handler's own refresh is running, so resizes
            // caused by setup or refresh do not recurse.
            if ((AutoSize && setupEditor == 0))
            {
                DevExpress.XtraRichEdit.API.Native.Document doc = Editor.Document;
                float h = (float)Math.Ceiling(((decimal)(DevExpress.Office.Utils.Units.DocumentsToMillimetersF(DevExpress.Office.Utils.Units.PixelsToDocumentsF(Editor.Height, Editor.DpiY)))));

                Height = h / Page.Converter.Zoom;
                try
                {
                    // The counter is raised around Refresh so that size changes raised during it
                    // are ignored, and the finally block lowers it again even if Refresh throws.
                    setupEditor += 1;
                    ItemUI.IDocumentControl.Refresh();
                }
                finally
                {
                    setupEditor -= 1;
                }
            }
        }

        private void editor_ModifiedChanged(object sender, EventArgs e)
        {

        }

        private void editor_TextChanged(object sender, EventArgs e)
        {

        }

        private void editor_RtfTextChanged(object sender, EventArgs e)
        {
        }

        private void editor_ContentChanged(object sender, EventArgs e)
        {
        }

        private void editor_LostFocus(object sender, EventArgs e)
        {
        }

        private void SetupEditor(Reports.Plugin.QuadeDor.Designer.Controls.ReportRichEditControl rec, bool edit, bool refreshText, bool notChangeSelection, Point? mousePos)
        {
            setupEditor += 1;
            try
            {
                rec.BeginUpdate();
                // The caret is saved before the content is replaced so it can be restored when
                // notChangeSelection is true.
                DevExpress.XtraRichEdit.API.Native.DocumentPosition pos = rec.Document.CaretPosition;
                Rectangle rr = Page.Converter.ConvertMMToPixels(GetBounds(), false);
                rec.Bounds = rr;
                // While editing, the control's location is translated to sheet coordinates through
                // GetSheetPoint.
                if (edit)
                    rec.Location = ItemUI.Sheet.GetSheetPoint(rec.Location);
                rec.ActiveView.ZoomFactor = Page.Converter.Zoom;
                rec.UpdateStyle();
                DevExpress.XtraRichEdit.API.Native.Document doc = rec.Document;
                if (refreshText)
                {
                    try
                    {
                        // Clears the whole document and inserts either plain Text or RtfText; any
                        // exception from this is caught and ignored, and setup continues.
                        rec.Document.Delete(doc.Range);
                        DevExpress.XtraRichEdit.API.Native.DocumentRange rtf = null;
                        if ((RtfText == null) || (RtfText == string.Empty))
                        {
                            rtf = rec.Document.InsertText(doc.Range.Start, Text);
                        }

                        else
                            rec.Document.InsertRtfText(doc.Range.Start, RtfText);
                    }
                    catch {
                    }
                }

                rec.UpdatePaddings();
                if (notChangeSelection == false)
                {
                    
                    if (mousePos != null)
                    {
                        // The mouse point is converted to document units, and the caret moves only
                        // if a text position lies under that point.
                        Point pos1 = DevExpress.Office.Utils.Units.PixelsToDocuments(mousePos.Value, rec.DpiX, rec.DpiY);
                        DevExpress.XtraRichEdit.API.Native.DocumentPosition rpos = rec.GetPositionFromPoint(pos1);
                        if ((rpos != null))
                            rec.Document.CaretPosition = rpos;
                    }
                }
                else
                {
                    rec.Document.CaretPosition = pos;
                }
                rec.EndUpdate();
            }
            finally
            {
                // The counter is lowered in finally, so it stays balanced even when setup throws.
                setupEditor -= 1;
            }
        }

        internal override bool ActivateEditor()
        {
            
            // Layout is suspended while the editor is shown and filled, then resumed with a layout
            // pass.
            ItemUI.Sheet.SuspendLayout();
            Editor.Visible = true;
            
            // The screen mouse position is converted to editor client coordinates and passed to
            // SetupEditor to place the caret.
            Point mousePos = Editor.PointToClient(Control.MousePosition);
            SetupEditor(Editor, true, true, false, mousePos);
            Editor.Visible = true;
            Editor.Focus();
            ItemUI.Sheet.ResumeLayout(true);
            return true;
        }

        internal override void CancelChanges()
        {
            // The editor is hidden without copying anything back, so Text and RtfText keep their
            // previous values.
            Editor.Visible = false;
        }

        internal override void ApplyChandges()
        {
            if ((Editor != null))
            {
                if (Editor.Visible)
                {
                    // Both plain text and RTF are read from the full document range; Text gets the
                    // plain version and RtfText the formatted one.
                    string rtf = Editor.Document.GetRtfText(Editor.Document.Range);
                    string txt = Editor.Document.GetText(Editor.Document.Range);
                    Text = txt;
                    RtfText = rtf;
                }
            }
            
            Editor.Visible = false;
            // Processes pending window messages before returning.
            Application.DoEvents();
        }
    }
}
