// Stands in for DevExpress.XtraLayout.LayoutControlItem: a layout item holding one control with a caption label to its left.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class LayoutControlItem : BaseLayoutItem
    {
        private readonly Label caption = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
        private Control control;
        private Size textSize = new Size(50, 13);
        private int textToControlDistance = 5;
        private TextAlignModeItem textAlignMode = TextAlignModeItem.UseParentOptions;

        public LayoutControlItem()
        {
            caption.Click += (s, e) => OnClick(e);
        }

        public LayoutControlItem(LayoutControlGroup parent)
            : this()
        {
            if (parent != null) parent.Items.Add(this);
        }

        public LayoutControlItem(LayoutControl layoutControl, Control control)
            : this()
        {
            Control = control;
            if (layoutControl != null) layoutControl.Root.Items.Add(this);
        }

        public virtual Control Control
        {
            get { return control; }
            set { control = value; OnChanged(); }
        }

        public virtual Size TextSize
        {
            get { return textSize; }
            set { textSize = value; OnChanged(); }
        }

        public virtual int TextToControlDistance
        {
            get { return textToControlDistance; }
            set { textToControlDistance = value; OnChanged(); }
        }

        public virtual TextAlignModeItem TextAlignMode
        {
            get { return textAlignMode; }
            set { textAlignMode = value; OnChanged(); }
        }

        public Size MinSize { get; set; }

        public Size MaxSize { get; set; }

        public SizeConstraintsType SizeConstraintsType { get; set; }

        protected override void UpdateVisibility()
        {
            base.UpdateVisibility();
            Owner?.PerformItemsLayout();
        }

        internal override void Arrange(LayoutControl owner, Point origin, bool visible)
        {
            visible = visible && !IsHidden;
            Rectangle r = new Rectangle(origin.X + Location.X, origin.Y + Location.Y, Size.Width, Size.Height);
            int captionWidth = 0;
            if (TextVisible && visible)
            {
                captionWidth = TextAlignMode == TextAlignModeItem.AutoSize
                    ? TextRenderer.MeasureText(Text, (AppearanceItemCaption.Options.UseFont ? AppearanceItemCaption.Font : owner.Font)).Width : TextSize.Width;
                if (caption.Parent != owner) owner.Controls.Add(caption);
                caption.Text = Text;
                caption.Font = (AppearanceItemCaption.Options.UseFont ? AppearanceItemCaption.Font : owner.Font);
                if (!AppearanceItemCaption.ForeColor.IsEmpty) caption.ForeColor = AppearanceItemCaption.ForeColor;
                caption.Bounds = new Rectangle(r.X + 2, r.Y + 2, captionWidth, r.Height - 4);
                caption.Visible = true;
                captionWidth += TextToControlDistance;
            }
            else caption.Visible = false;
            if (control == null) return;
            if (control.Parent != owner) owner.Controls.Add(control);
            control.Bounds = new Rectangle(r.X + 2 + captionWidth, r.Y + 2, System.Math.Max(0, r.Width - 4 - captionWidth), System.Math.Max(0, r.Height - 4));
            control.Visible = visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) caption.Dispose();
            base.Dispose(disposing);
        }
    }
}
