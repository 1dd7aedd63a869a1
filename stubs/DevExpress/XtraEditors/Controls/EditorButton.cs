// Stands in for DevExpress.XtraEditors.Controls.EditorButton: one button shown in a ButtonEdit.
using System.Drawing;
using System;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        private ButtonPredefines kind = ButtonPredefines.Ellipsis;
        private string caption = string.Empty;
        private bool visible = true;
        private bool enabled = true;
        private Image image;

        public EditorButton()
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            this.kind = kind;
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
        {
            this.kind = kind;
            this.caption = caption ?? string.Empty;
            Width = width;
            this.enabled = enabled;
            this.visible = visible;
            IsLeft = isLeft;
            ImageLocation = imageLocation;
            this.image = image;
            Shortcut = shortcut;
            if (appearance != null) Appearance.Assign(appearance);
            ToolTip = string.IsNullOrEmpty(toolTip) && superTip != null ? superTip.ToString() : toolTip;
            Tag = tag;
        }

        internal event EventHandler Changed;

        public ImageLocation ImageLocation { get; set; }

        public KeyShortcut Shortcut { get; set; }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public ButtonPredefines Kind
        {
            get { return kind; }
            set { kind = value; OnChanged(); }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; OnChanged(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public bool IsLeft { get; set; }

        public int Width { get; set; } = -1;

        public string ToolTip { get; set; }

        public object Tag { get; set; }

        public int Index { get; internal set; } = -1;

        // The text a plain button shows for this kind.
        internal string GetDisplayText()
        {
            if (kind == ButtonPredefines.Glyph) return caption;
            switch (kind)
            {
                case ButtonPredefines.Combo:
                case ButtonPredefines.DropDown:
                case ButtonPredefines.Down:
                case ButtonPredefines.PanDown: return "\u25BE";
                case ButtonPredefines.Up: return "\u25B4";
                case ButtonPredefines.Left: return "\u25C2";
                case ButtonPredefines.Right: return "\u25B8";
                case ButtonPredefines.Close:
                case ButtonPredefines.Delete: return "\u00D7";
                case ButtonPredefines.OK: return "OK";
                case ButtonPredefines.Plus: return "+";
                case ButtonPredefines.Minus: return "-";
                default: return "...";
            }
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
