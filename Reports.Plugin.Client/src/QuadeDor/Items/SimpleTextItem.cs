/*
 * Report text item that draws its text in design, view and print modes with alignment, wrapping,
 * trimming and optional rotation. When LineHeigth is non-zero, the text is split into fixed-height
 * line slots and ruled lines are drawn under each slot with HorzLine. Paint and UpdateLayout split
 * the text with the same MeasureString loop, so the height that layout computes matches what is
 * drawn. In-place editing puts a TextEditor control on the sheet, and the text is committed when
 * that control loses focus or ApplyChandges is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Drawing.Text;
using Reports.Plugin;
using QuadeDor.Items.Converters;
using QuadeDor.Service;
using QuadeDor.UI;
using Service;

namespace QuadeDor.Items
{
	public class SimpleTextItem: BaseTextItem
	{
		/// <summary>
		/// HorzLine is reset and owned by this item; Paint uses it to draw the ruled lines when
		/// LineHeigth is non-zero.
		/// </summary>
		public SimpleTextItem()
		{
			Name = "Текст";
			HorzLine.Reset();
			HorzLine.Owner = this;
		}

		internal override System.Drawing.Image Image
		{
			get
			{
				// The icon is first looked up in a per-type store; only when it is absent is it
				// loaded from the embedded resource and stored, so later instances reuse it.
				if (image == null)
				{
					image = GetImage(typeof(SimpleTextItem));
					if (image == null)
					{
						base.Image = global::Service.ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.Text Box.png");
						SetImage(typeof(SimpleTextItem), image);
					}
				}
				return base.Image;
			}
			set
			{
				base.Image = value;
			}
		}

        #region Вращение текста
        /// <summary>
        /// преобразование координат
        /// </summary>
        public static RectangleF RotateTextBounds(RectangleF globalRec, QuadeDor.Items.Orientation txtAngle, out Matrix vMatrix)
        {
            // Rotated orientations swap width and height so lines are laid out along the box's
            // long side, and the matrix maps that swapped rectangle back onto the original box.
            RectangleF retVal = globalRec;
            vMatrix = new Matrix();

            switch (txtAngle)
            {
                // Example: globalRec (10,20,30,100) gives retVal (10,20,100,30); after the shift
                // to origin, the -90 degree turn and the shift by (10,120), retVal's top-left
                // (10,20) lands at (10,120) and its top-right (110,20) at (10,20), so text runs
                // upward and fills the original 30x100 box.
                case QuadeDor.Items.Orientation.DownTop:
                    retVal = new RectangleF(
                        globalRec.X,
                        globalRec.Y,
                        globalRec.Height,
                        globalRec.Width);
                    vMatrix.Translate(-retVal.X, -retVal.Y, MatrixOrder.Append);
                    vMatrix.Rotate(-90, MatrixOrder.Append);
                    vMatrix.Translate(retVal.X, retVal.Y + retVal.Width, MatrixOrder.Append);
                    break;

                // With the same box, the +90 degree turn and the shift by (40,20) send retVal's
                // top-left to (40,20) and its top-right to (40,120), so text runs downward from
                // the box's top-right corner.
                case QuadeDor.Items.Orientation.TopDown:
                    retVal = new RectangleF(
                        globalRec.X,
                        globalRec.Y,
                        globalRec.Height,
                        globalRec.Width);
                    vMatrix.Translate(-retVal.X, -retVal.Y, MatrixOrder.Append);
                    vMatrix.Rotate(90, MatrixOrder.Append);
                    vMatrix.Translate(retVal.X + retVal.Height, retVal.Y, MatrixOrder.Append);
                    break;

                case QuadeDor.Items.Orientation.Normal:
                    break;
            }

            return retVal;
        }
        #endregion

		public override void Paint(PaintArgs e)
		{
			base.Paint (e);
			// Only the content layout pass draws text; other passes keep just what base.Paint
			// drew.
			if (e.LayoutType != LayoutType.Content) return;
			if (GetBounds() == RectangleF.Empty) return;

            // A template-based item that is not visible draws nothing; in print mode, items with
            // Print off are skipped as well.
            if (this.Template != null && !this.Visible)
            {

            }
            else
            {
                if (e.PaintMode == PaintMode.Print && !this.Print)
                    return;

                if (Text != null)
                {
                    StringFormat sf = new StringFormat();

                    if (this.HorzAlign == QuadeDor.Items.HorzAlign.Center) sf.Alignment = StringAlignment.Center;
                    if (this.HorzAlign == QuadeDor.Items.HorzAlign.Left) sf.Alignment = StringAlignment.Near;
                    if (this.HorzAlign == QuadeDor.Items.HorzAlign.Right) sf.Alignment = StringAlignment.Far;

                    if (this.VertAlign == QuadeDor.Items.VertAlign.Center) sf.LineAlignment = StringAlignment.Center;
                    if (this.VertAlign == QuadeDor.Items.VertAlign.Top) sf.LineAlignment = StringAlignment.Near;
                    if (this.VertAlign == QuadeDor.Items.VertAlign.Bottom) sf.LineAlignment = StringAlignment.Far;

                    // WordWrap trims by word. Without wrap, Trim cuts by character inside the box;
                    // with neither, clipping is turned off, and a fixed line height switches
                    // trimming to word.
                    if (!WordWrap)
                    {
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        if (!Trim)
                        {
                            sf.FormatFlags |= StringFormatFlags.NoClip;

                            sf.Trimming = StringTrimming.None;
                            if (LineHeigth != 0)
                                sf.Trimming = StringTrimming.Word;
                        }
                        else
                            sf.Trimming = StringTrimming.Character;
                    }
                    else
                        sf.Trimming = StringTrimming.Word;

                    Brush brush = e.Cache.GetBrush(ForeColor);

                    // The rotation transform and rendering hint change the shared Graphics, so its
                    // state is saved here and restored after drawing to keep later items
                    // unaffected.
                    System.Drawing.Drawing2D.GraphicsState initialState = e.Graphics.Save();

                    float fontSize = Font.Size;
                    // On screen the font is scaled by the zoom to match the rectangle converted to
                    // pixels below; in print mode both the font and the rectangle stay unscaled.
                    if (e.PaintMode != PaintMode.Print)
                        fontSize = Font.Size * Page.Converter.Zoom;

                    System.Drawing.FontStyle fontStyle = Font.Style;

                    // In view mode, items that have a Reference are drawn underlined.
                    if (e.PaintMode == PaintMode.View && Reference != null)
                    {
                        fontStyle |= System.Drawing.FontStyle.Underline;
                    }

                    Font font = new Font(Font.FontFamily, fontSize, fontStyle, Font.Unit);

                    RectangleF currentTextBounds = GetTextBounds(GetBounds());

                    RectangleF r = currentTextBounds;
                    if (e.PaintMode != PaintMode.Print)
                    {
                        r = Page.Converter.ConvertMMToPixelsF(r);
                    }

                    #region Вращение
                    Matrix vMatrix;
                    r = RotateTextBounds(r, this.Orientation, out vMatrix);

                    // Prepending applies the rotation in item coordinates before any transform the
                    // Graphics already carries.
                    e.Graphics.MultiplyTransform(vMatrix, MatrixOrder.Prepend);
                    #endregion

                    e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                    SizeF size = e.Graphics.MeasureString(Text, font, (int)r.Width, sf);

                    bool resize = e.PaintMode != PaintMode.Print;
                    // Without a line height the whole text is drawn in one call into the rotated
                    // rectangle; otherwise it is broken into lines that each get a slot LineHeigth
                    // tall.
                    if (LineHeigth == 0)
                    {
                        e.Graphics.DrawString(Text, font, brush, r, sf);
                    }
                    else
                    {
                        float fs = font.Size;
                        // The measuring box height is the font size; in print mode it is converted
                        // from points to millimetres, while on screen the zoomed size is used as
                        // is.
                        if (e.PaintMode == PaintMode.Print)
                        {
                            fs = Converter.PointToMm(fs);
                        }

                        StringBuilder lineBuilder = new StringBuilder(Text);
                        List<string> lines = new List<string>();
                        // Each pass measures the remaining text in a box r.Width wide and one font
                        // size tall; c characters fit and are taken as one line. For example, if
                        // only "Hello " fits from "Hello world", the lines become "Hello " then
                        // "world". When nothing fits (l == 0), the rest of the text is dropped.
                        while (lineBuilder.Length > 0)
                        {
                            int c = 0;
                            int l = 0;
                            var res = e.Graphics.MeasureString(lineBuilder.ToString(), font, new SizeF(r.Width, fs), sf, out c, out l);
                            if (l == 0)
                                break;
                            string s = lineBuilder.ToString(0, c);
                            lines.Add(s);
                            lineBuilder.Remove(0, c);
                        }
                        // Slots start at the item's Top in millimetres and step by LineHeigth,
                        // spanning the padded text width; with Top 10 and LineHeigth 5, slots
                        // start at 10, 15 and 20.
                        float y = this.Top;
                        float lastY = 0;
                        float startX = currentTextBounds.Left;
                        float endX = currentTextBounds.Right;
                        float heigh = LineHeigth;
                        foreach (string lineStr in lines)
                        {
                            float curY = y;
                            RectangleF lRect = new RectangleF(startX, curY, endX - startX, heigh);
                            // With Trim, the first slot that would extend below the text bounds
                            // stops drawing, along with all lines after it.
                            if (Trim)
                            {
                                if (lRect.Bottom > currentTextBounds.Bottom)
                                    break;
                            }
                            if (e.PaintMode != PaintMode.Print)
                            {
                                lRect = Page.Converter.ConvertMMToPixelsF(lRect);
                                lastY = lRect.Bottom;
                            }
                            e.Graphics.DrawString(lineStr, font, brush, lRect, sf);
                            y += LineHeigth;
                        }
                        resize = false;
                        // The measured height becomes the total slot height; 3 lines with
                        // LineHeigth 5 give 15.
                        size.Height = y - Top;
                    }

                    e.Graphics.Restore(initialState);
                    font.Dispose();
                    sf.Dispose();
                }
                // Ruled lines run across the full item width under each slot, even when Text is
                // null. With Top 10, Bottom 30 and LineHeigth 5, lines fall at 15, 20 and 25; none
                // is drawn at 30 because the test is strict.
                if (LineHeigth != 0)
                {
                    float y = Top + LineHeigth;
                    float startX = Left;
                    float endX = Right;
                    if (e.PaintMode != PaintMode.Print)
                    {
                        startX = Page.Converter.ConvertMMToPixelsF(startX);
                        endX = Page.Converter.ConvertMMToPixelsF(endX);
                    }
                    while (y < Bottom)
                    {
                        float localY = y;
                        if (e.PaintMode != PaintMode.Print)
                        {
                            localY = Page.Converter.ConvertMMToPixelsF(localY);
                        }
                        HorzLine.Draw(e, startX, localY, endX, localY, false, false, false, true);
                        y += LineHeigth;
                    }
                }
            }
		}
		/// <summary>
		/// Grows the item when AutoSize is on and there is text, measuring in millimetres so the
		/// result can be compared with the item's bounds.
		/// </summary>
		public override void UpdateLayout()
		{
			base.UpdateLayout ();
			if(Text != null)
			if (AutoSize)
			{
					StringFormat sf = new StringFormat();
				if(this.HorzAlign == QuadeDor.Items.HorzAlign.Center) sf.Alignment = StringAlignment.Center;
				if(this.HorzAlign == QuadeDor.Items.HorzAlign.Left) sf.Alignment = StringAlignment.Near;
				if(this.HorzAlign == QuadeDor.Items.HorzAlign.Right) sf.Alignment = StringAlignment.Far;

				if(this.VertAlign == QuadeDor.Items.VertAlign.Center) sf.LineAlignment = StringAlignment.Center;
				if(this.VertAlign == QuadeDor.Items.VertAlign.Top) sf.LineAlignment = StringAlignment.Near;
				if(this.VertAlign == QuadeDor.Items.VertAlign.Bottom) sf.LineAlignment = StringAlignment.Far;

				if (!WordWrap)
				{
					sf.FormatFlags = StringFormatFlags.NoWrap;
					if (!Trim)
					{
						sf.FormatFlags |= StringFormatFlags.NoClip;
						sf.Trimming = StringTrimming.None;
					}
					else
						sf.Trimming = StringTrimming.Character;
				}

                System.Drawing.Font font;
                System.Drawing.FontStyle fontStyle = Font.Style;

                // A screen Graphics obtained without a control serves only for measuring;
                // switching it to millimetres gives sizes in the same units as GetBounds.
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                g.PageUnit = GraphicsUnit.Millimeter;

                float fontSize = Font.Size;

                font = new System.Drawing.Font(Font.FontFamily, fontSize, fontStyle, Font.Unit);
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                RectangleF bounds = GetBounds();
                RectangleF currentTextBounds = GetTextBounds(bounds);

                SizeF size = g.MeasureString(Text, font, (int)currentTextBounds.Width, sf);
                // Repeats Paint's line split with the height always converted to millimetres, so
                // the resulting height equals the number of lines times LineHeigth.
                if (LineHeigth != 0)
                {
                    float fs = font.Size;
                    fs = Converter.PointToMm(fs);

                    StringBuilder lineBuilder = new StringBuilder(Text);
                    List<string> lines = new List<string>();
                    while (lineBuilder.Length > 0)
                    {
                        int c = 0;
                        int l = 0;
                        var res = g.MeasureString(lineBuilder.ToString(), font, new SizeF(currentTextBounds.Width, fs), sf, out c, out l);
                        if (l == 0)
                            break;
                        lines.Add(lineBuilder.ToString(0, c));
                        lineBuilder.Remove(0, c);
                    }
                    float y = bounds.Top;
                    float lastY = 0;
                    float startX = bounds.Left;
                    float endX = bounds.Right;
                    float heigh = LineHeigth;
                    foreach (string lineStr in lines)
                    {
                        float curY = y;
                        RectangleF lRect = new RectangleF(startX, curY, endX - startX, heigh);
                        lRect = GetTextBounds(lRect);

                        y += LineHeigth;
                    }
                    size.Height = y - Top;
                }

                if (AutoSize)
                {
                    size.Height = size.Height + Padding.Top + Padding.Bottom;
                    // Height only grows. For example, with Height 10, MinHeight 8 and a measured
                    // 12 plus padding 1 and 1, both Height and MinHeight become 14; if the text
                    // later measures 5, Height stays 14.
                    if (size.Height > Height && size.Height > MinHeight && Height >= 0)
                    {
                        Height = size.Height;
                        MinHeight = Height;
                    }
                }
                font.Dispose();
                g.Dispose();
			}
		}

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
        }

        #region Editor
        internal override bool EditorActive
        {
            get
            {
                // The editor counts as active only while its control exists and is shown.
                return Editor != null && Editor.Visible;
            }
        }

        TextEditor editor;
        internal TextEditor Editor
        {
            get
            {
                return editor;
            }
            set
            {
                // Before the old editor is removed and disposed, its LostFocus handler is
                // detached, so that removal cannot call ApplyChandges again. Assigning null only
                // tears down the current editor.
                if (editor!=null)
                {
                    editor.LostFocus -= new EventHandler(editor_LostFocus);
                    Editor.Parent.Controls.Remove(Editor);
                    editor.Dispose();
                }
                editor = value;
                if (editor!=null)
                {
                    // Each new editor is hooked to commit on focus loss and is added to the sheet.
                    editor.LostFocus += new EventHandler(editor_LostFocus);
                    ItemUI.Sheet.Controls.Add(Editor);
                }
            }
        }
        /// <summary>
        /// Losing focus commits the typed text instead of discarding it.
        /// </summary>
        void editor_LostFocus(object sender, EventArgs e)
        {
            ApplyChandges();
        }
        internal override bool ActivateEditor()
        {
            // Layout is suspended while the control is sized, so the millimetre bounds are first
            // converted to pixels and then to a sheet location before the control appears.
            ItemUI.Sheet.SuspendLayout();
            Editor = new TextEditor();
            Editor.Bounds = Page.Converter.ConvertMMToPixels(GetBounds(),false);
            Editor.Location = ItemUI.Sheet.GetSheetPoint(Editor.Location);
            Editor.ZoomFactor = Page.Converter.Zoom;
            Editor.Font = Font;
            Editor.Text = Text;
            Editor.Focus();
            ItemUI.Sheet.ResumeLayout(true);
            return true;
        }
        internal override void CancelChanges()
        {
            // Discards the edit by tearing the editor down without copying its text.
            Editor = null;
        }
        internal override void ApplyChandges()
        {
            // The text is copied before teardown, because the setter disposes the control.
            if (Editor != null)
                Text = Editor.Text;
            Editor = null;
        }
        #endregion
	}
}
