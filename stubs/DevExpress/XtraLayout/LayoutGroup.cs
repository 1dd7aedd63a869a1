// Stands in for DevExpress.XtraLayout.LayoutGroup: a layout item that holds other items, drawn with a caption border when shown.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public class LayoutGroup : BaseLayoutItem
    {
        private readonly GroupBox frame = new GroupBox { BackColor = Color.Transparent };
        private bool groupBordersVisible = true;
        internal LayoutControl owner;

        public LayoutGroup()
        {
            Items = new BaseItemCollection(this);
        }

        public LayoutGroup(LayoutGroup parent)
            : this()
        {
            if (parent != null) parent.Items.Add(this);
        }

        public BaseItemCollection Items { get; }

        public override LayoutControl Owner
        {
            get { return owner ?? Parent?.Owner; }
        }

        public bool GroupBordersVisible
        {
            get { return groupBordersVisible; }
            set { groupBordersVisible = value; OnChanged(); }
        }

        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;

        public AppearanceObject AppearanceGroup { get; } = new AppearanceObject();

        public LayoutGroupTabPageAppearance AppearanceTabPage { get; } = new LayoutGroupTabPageAppearance();

        public LayoutControlItem AddItem(string text, Control control)
        {
            LayoutControlItem item = new LayoutControlItem { Text = text, Control = control };
            Items.Add(item);
            return item;
        }

        internal override void Arrange(LayoutControl control, Point origin, bool visible)
        {
            visible = visible && !IsHidden;
            Point o = new Point(origin.X + Location.X, origin.Y + Location.Y);
            bool bordered = groupBordersVisible && TextVisible;
            if (bordered && visible)
            {
                if (frame.Parent != control) control.Controls.Add(frame);
                frame.Text = Text;
                frame.Bounds = new Rectangle(o, Size);
                frame.Visible = true;
                frame.SendToBack();
            }
            else frame.Visible = false;
            Point inner = bordered ? new Point(o.X + Padding.Left, o.Y + Padding.Top + 14) : o;
            foreach (BaseLayoutItem item in Items) item.Arrange(control, inner, visible);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) frame.Dispose();
            base.Dispose(disposing);
        }
    }
}
