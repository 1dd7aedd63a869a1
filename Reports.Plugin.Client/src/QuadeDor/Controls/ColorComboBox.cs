using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Controls
{
    /// <summary>
    /// A drop-down list of the known colours, each drawn with a sample.
    /// </summary>
    public class ColorComboBox : ComboBox
    {
        public ColorComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            foreach (KnownColor k in System.Enum.GetValues(typeof(KnownColor)))
            {
                Color c = Color.FromKnownColor(k);
                if (!c.IsSystemColor) Items.Add(c);
            }
        }

        public Color Color
        {
            get { return SelectedItem is Color ? (Color)SelectedItem : Color.Empty; }
            set
            {
                int i = Items.IndexOf(value);
                if (i < 0 && !value.IsEmpty) i = Items.Add(value);
                SelectedIndex = i;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                Color c = (Color)Items[e.Index];
                var r = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 20, e.Bounds.Height - 4);
                using (var b = new SolidBrush(c)) e.Graphics.FillRectangle(b, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
                TextRenderer.DrawText(e.Graphics, c.Name, e.Font, new Point(r.Right + 4, e.Bounds.Y + 1), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
