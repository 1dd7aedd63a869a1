// Stands in for DevExpress.XtraEditors.BarCodeControl: shows its Text as the bar code of its Symbology (drawn by ZXing.Net), optionally with the text below.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraPrinting.BarCode;

namespace DevExpress.XtraEditors
{
    public class BarCodeControl : Control
    {
        private BarCodeGeneratorBase symbology = new QRCodeGenerator();

        public BarCodeControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.White;
        }

        public bool AutoModule { get; set; }

        public bool ShowText { get; set; } = true;

        public double Module { get; set; } = 1;

        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

        public DevExpress.Utils.HorzAlignment HorizontalAlignment { get; set; }

        public DevExpress.Utils.VertAlignment VerticalAlignment { get; set; }

        public BarCodeGeneratorBase Symbology
        {
            get { return symbology; }
            set { symbology = value; Invalidate(); }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        // Draws the control as it shows itself: background, symbol and (when ShowText) the text.
        internal Bitmap Render()
        {
            Bitmap bitmap = new Bitmap(System.Math.Max(1, Width), System.Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(bitmap)) Draw(g);
            return bitmap;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        private void Draw(Graphics g)
        {
            g.Clear(BackColor);
            int textHeight = ShowText ? Font.Height + 2 : 0;
            int h = System.Math.Max(1, Height - textHeight);
            if (symbology != null && !string.IsNullOrEmpty(Text))
            {
                using (Bitmap symbol = symbology.Render(Text, Width, h))
                {
                    // AutoModule stretches the symbol over the control; otherwise it keeps its own size, centred.
                    if (AutoModule) g.DrawImage(symbol, new Rectangle(0, 0, Width, h));
                    else g.DrawImageUnscaled(symbol, (Width - symbol.Width) / 2, (h - symbol.Height) / 2);
                }
            }
            if (ShowText) TextRenderer.DrawText(g, Text, Font, new Rectangle(0, h, Width, textHeight), ForeColor, TextFormatFlags.HorizontalCenter);
        }
    }
}
