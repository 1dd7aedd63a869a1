using System;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Forms
{
    /// <summary>
    /// Edits a fill: the kind is chosen in the list, its colours and style in the property grid.
    /// </summary>
    public class FillEditorForm : DialogBase
    {
        private ComboBox kind = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private PropertyGrid grid = new PropertyGrid { ToolbarVisible = false, HelpVisible = false };
        private FillBase fill = new SolidFill();

        public FillEditorForm() : base("Заливка", new Size(320, 300))
        {
            kind.Items.AddRange(new object[] { "Сплошная", "Штриховка", "Градиент" });
            kind.SetBounds(8, 8, 304, 21);
            grid.SetBounds(8, 36, 304, 222);
            kind.SelectedIndexChanged += delegate
            {
                Type t = new[] { typeof(SolidFill), typeof(HatchFill), typeof(LinearGradientFill) }[kind.SelectedIndex];
                if (fill.GetType() != t) Fill = (FillBase)Activator.CreateInstance(t);
            };
            Body.Controls.AddRange(new Control[] { kind, grid });
        }

        public FillBase Fill
        {
            get { return fill; }
            set
            {
                fill = value;
                grid.SelectedObject = value;
                kind.SelectedIndex = value is HatchFill ? 1 : value is LinearGradientFill ? 2 : 0;
            }
        }
    }
}
