using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Forms
{
    /// <summary>
    /// Page size (mm), orientation and margins of a layout page; they are written to the page on OK.
    /// </summary>
    public class PageSetupForm : DialogBase
    {
        private PageItem page;
        private NumericUpDown[] values = new NumericUpDown[6];
        private CheckBox landscape = new CheckBox { Text = "Альбомная" };
        private static readonly string[] captions = { "Ширина", "Высота", "Левое поле", "Верхнее поле", "Правое поле", "Нижнее поле" };

        public PageSetupForm() : base("Параметры страницы", new Size(260, 250))
        {
            for (int i = 0; i < values.Length; i++)
            {
                Body.Controls.Add(new Label { Text = captions[i], Bounds = new Rectangle(8, 10 + i * 26, 120, 20) });
                values[i] = new NumericUpDown { DecimalPlaces = 1, Maximum = 2000, Bounds = new Rectangle(132, 8 + i * 26, 100, 20) };
                Body.Controls.Add(values[i]);
            }
            landscape.Bounds = new Rectangle(8, 8 + 6 * 26, 200, 20);
            Body.Controls.Add(landscape);
        }

        public PageItem Page
        {
            get { return page; }
            set
            {
                page = value;
                float[] v = { value.Size.Width, value.Size.Height, value.LeftMargin, value.TopMargin, value.RightMargin, value.BottomMargin };
                for (int i = 0; i < v.Length; i++) values[i].Value = (decimal)v[i];
                landscape.Checked = value.Landscape;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK || page == null) return;
            page.Size = new SizeF((float)values[0].Value, (float)values[1].Value);
            page.LeftMargin = (float)values[2].Value;
            page.TopMargin = (float)values[3].Value;
            page.RightMargin = (float)values[4].Value;
            page.BottomMargin = (float)values[5].Value;
            page.Landscape = landscape.Checked;
        }
    }
}
