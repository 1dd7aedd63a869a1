using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Colour editor: shows the colour and its name; the button opens the colour dialog.
    /// </summary>
    public class ColorSelector : ButtonEdit
    {
        public ColorSelector()
        {
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            EditValue = Color.Empty;
        }

        public event EventHandler ColorChanged;

        public Color Color
        {
            get { return (Color)EditValue; }
            set { EditValue = value; }
        }

        protected override object ConvertEditValue(object value)
        {
            return value is Color ? value : Color.Empty;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            ColorChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void UpdateDisplay()
        {
            Color color = Color;
            // a text box takes no transparent back colour: the colour is shown opaque
            MaskBox.BackColor = color.IsEmpty ? SystemColors.Window : Color.FromArgb(255, color);
            MaskBox.ForeColor = color.IsEmpty || color.GetBrightness() > 0.5f ? Color.Black : Color.White;
            MaskBox.Text = color.IsEmpty ? string.Empty : color.Name;
        }

        protected override void OnClickButton(EditorButton button)
        {
            base.OnClickButton(button);
            if (Properties.ReadOnly) return;
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = Color;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) Color = dialog.Color;
            }
        }
    }
}
