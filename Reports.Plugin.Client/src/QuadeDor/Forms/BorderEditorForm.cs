using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Controls;
using QuadeDor.Items;

namespace QuadeDor.Forms
{
    /// <summary>
    /// Edits a border: the sample switches lines on and off; colour, width and style apply to all four lines.
    /// </summary>
    public class BorderEditorForm : DialogBase
    {
        private Border border = new Border();
        private BorderSample sample = new BorderSample();
        private ColorComboBox color = new ColorComboBox();
        private NumericUpDown width = new NumericUpDown { DecimalPlaces = 1, Increment = 0.5m, Maximum = 10 };
        private LineStyleControl style = new LineStyleControl();

        public BorderEditorForm() : base("Граница", new Size(300, 220))
        {
            sample.Location = new Point(8, 8);
            color.SetBounds(140, 8, 150, 21);
            width.SetBounds(140, 36, 60, 20);
            style.Location = new Point(140, 62);
            Body.Controls.AddRange(new Control[] { sample, color, width, style });
        }

        public Border Border
        {
            get
            {
                foreach (BorderLine line in new[] { border.LeftLine, border.TopLine, border.RightLine, border.BottomLine })
                {
                    line.Color = color.Color;
                    line.Width = (float)width.Value;
                    line.Style = style.Style;
                }
                return border;
            }
            set
            {
                border = value;
                sample.Border = value;
                color.Color = value.TopLine.Color;
                width.Value = (decimal)value.TopLine.Width;
                style.Style = value.TopLine.Style;
            }
        }
    }
}
