// Stands in for DevExpress.XtraEditors.GroupControl: a PanelControl with a caption bar (text, image and header buttons) along its top.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.ButtonsPanelControl;

namespace DevExpress.XtraEditors
{
    public class GroupControl : PanelControl
    {
        private bool showCaption = true;
        private Image captionImage;
        private readonly ToolTip buttonToolTip = new ToolTip();
        private ButtonControl hoverButton;
        private ToolTipController toolTipController;

        public GroupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            CustomHeaderButtons = new ButtonCollection(this);
            UpdatePadding();
        }

        // A push button was pressed.
        public event BaseButtonEventHandler CustomButtonClick;

        // A check button became checked.
        public event BaseButtonEventHandler CustomButtonChecked;

        // A check button became unchecked.
        public event BaseButtonEventHandler CustomButtonUnchecked;

        public ButtonCollection CustomHeaderButtons { get; }

        public GroupElementLocation CustomHeaderButtonsLocation { get; set; }

        // Gives the tool tips of the control; one of its own unless another is set.
        public ToolTipController ToolTipController
        {
            get
            {
                if (toolTipController == null) ToolTipController = new ToolTipController();
                return toolTipController;
            }
            set
            {
                if (toolTipController != null) toolTipController.Detach(this);
                toolTipController = value;
                if (value != null) value.Attach(this);
            }
        }

        public bool ShowCaption
        {
            get { return showCaption; }
            set { showCaption = value; UpdatePadding(); Invalidate(); }
        }

        public Image CaptionImage
        {
            get { return captionImage; }
            set { captionImage = value; UpdatePadding(); Invalidate(); }
        }

        public Padding CaptionImagePadding { get; set; }

        public Locations CaptionLocation { get; set; } = Locations.Top;

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        // The caption bar in client coordinates.
        public Rectangle GetCaptionBounds()
        {
            return showCaption ? new Rectangle(0, 0, ClientSize.Width, CaptionHeight) : Rectangle.Empty;
        }

        // The area of the header buttons in client coordinates.
        public Rectangle GetButtonsBounds()
        {
            Rectangle all = Rectangle.Empty;
            foreach (KeyValuePair<ButtonControl, Rectangle> b in LayoutButtons())
                all = all.IsEmpty ? b.Value : Rectangle.Union(all, b.Value);
            return all;
        }

        private List<KeyValuePair<ButtonControl, Rectangle>> LayoutButtons()
        {
            List<KeyValuePair<ButtonControl, Rectangle>> list = new List<KeyValuePair<ButtonControl, Rectangle>>();
            if (!showCaption || CustomHeaderButtons.Count == 0) return list;
            int h = CaptionHeight - 4;
            List<int> widths = new List<int>();
            int total = 0;
            foreach (ButtonControl b in CustomHeaderButtons)
            {
                int w = 6 + (b.Image != null ? 16 : 0) + (b.UseCaption && !string.IsNullOrEmpty(b.Caption) ? TextRenderer.MeasureText(b.Caption, Font).Width + 2 : 0);
                widths.Add(w);
                total += w + 2;
            }
            int x = CustomHeaderButtonsLocation == GroupElementLocation.AfterText ? TextLeft() + TextRenderer.MeasureText(Text, Appearance.Options.UseFont ? Appearance.Font : Font).Width + 6 : ClientSize.Width - total - 2;
            for (int i = 0; i < CustomHeaderButtons.Count; i++)
            {
                list.Add(new KeyValuePair<ButtonControl, Rectangle>(CustomHeaderButtons[i], new Rectangle(x, 2, widths[i], h)));
                x += widths[i] + 2;
            }
            return list;
        }

        private ButtonControl ButtonAt(Point p)
        {
            foreach (KeyValuePair<ButtonControl, Rectangle> b in LayoutButtons())
                if (b.Value.Contains(p)) return b.Key;
            return null;
        }

        private int TextLeft()
        {
            return 4 + (captionImage != null ? CaptionImagePadding.Left + captionImage.Width + CaptionImagePadding.Right + 4 : 0);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ButtonControl b = ButtonAt(e.Location);
            if (b == null || !b.Enabled || e.Button != MouseButtons.Left) return;
            BaseButtonEventArgs args = new BaseButtonEventArgs(b);
            if (b.Properties.Style == ButtonStyle.CheckButton)
            {
                b.Checked = !b.Checked;
                Invalidate();
                if (b.Checked) CustomButtonChecked?.Invoke(this, args);
                else CustomButtonUnchecked?.Invoke(this, args);
            }
            else CustomButtonClick?.Invoke(this, args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ButtonControl b = ButtonAt(e.Location);
            if (b == hoverButton) return;
            hoverButton = b;
            buttonToolTip.SetToolTip(this, b == null ? null : b.ToolTip);
            Invalidate();
        }

        private int CaptionHeight
        {
            get
            {
                int h = (Appearance.Options.UseFont ? Appearance.Font : Font).Height + 6;
                if (captionImage != null) h = System.Math.Max(h, captionImage.Height + CaptionImagePadding.Vertical + 4);
                return h;
            }
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            UpdatePadding();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showCaption) return;
            Rectangle r = GetCaptionBounds();
            e.Graphics.FillRectangle(SystemBrushes.ControlLight, r);
            if (captionImage != null)
                e.Graphics.DrawImage(captionImage, 4 + CaptionImagePadding.Left, (r.Height - captionImage.Height) / 2);
            int x = TextLeft();
            Font font = Appearance.Options.UseFont ? Appearance.Font : Font;
            TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(x, 0, r.Width - x, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            foreach (KeyValuePair<ButtonControl, Rectangle> b in LayoutButtons())
            {
                Rectangle br = b.Value;
                if (b.Key.Checked || b.Key == hoverButton) e.Graphics.FillRectangle(b.Key.Checked ? SystemBrushes.ControlDark : SystemBrushes.Control, br);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, br.X, br.Y, br.Width - 1, br.Height - 1);
                int bx = br.X + 3;
                if (b.Key.Image != null)
                {
                    if (b.Key.Enabled) e.Graphics.DrawImage(b.Key.Image, new Rectangle(bx, br.Y + (br.Height - 16) / 2, 16, 16));
                    else ControlPaint.DrawImageDisabled(e.Graphics, b.Key.Image, bx, br.Y + (br.Height - 16) / 2, SystemColors.ControlLight);
                    bx += 16;
                }
                if (b.Key.UseCaption && !string.IsNullOrEmpty(b.Key.Caption))
                    TextRenderer.DrawText(e.Graphics, b.Key.Caption, Font, new Rectangle(bx, br.Y, br.Right - bx, br.Height), b.Key.Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter);
            }
        }

        // The appearance's font is the caption's: the controls in the group keep their own font.
        protected override void ApplyAppearance()
        {
            if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            UpdatePadding();
        }

        private void UpdatePadding()
        {
            Padding = new Padding(Padding.Left, showCaption ? CaptionHeight : 0, Padding.Right, Padding.Bottom);
        }
    }
}
