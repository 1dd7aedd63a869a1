using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Controls
{
    /// <summary>
    /// A tool strip list of the installed font families.
    /// </summary>
    public class ToolStripFontComboBox : ToolStripComboBox
    {
        public ToolStripFontComboBox()
        {
            foreach (FontFamily f in FontFamily.Families) Items.Add(f.Name);
        }

        public string FontName
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>
    /// A tool strip list of the usual font sizes; any number may be typed.
    /// </summary>
    public class ToolStripFontSizeComboBox : ToolStripComboBox
    {
        public ToolStripFontSizeComboBox()
        {
            foreach (int s in new[] { 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 }) Items.Add(s.ToString());
        }

        public float FontSize
        {
            get
            {
                float size;
                return float.TryParse(Text, out size) && size > 0 ? size : 8f;
            }
            set { Text = value.ToString(); }
        }
    }
}
