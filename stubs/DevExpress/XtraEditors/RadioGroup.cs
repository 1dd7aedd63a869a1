// Stands in for DevExpress.XtraEditors.RadioGroup: one radio button per item of Properties.Items, stacked; the checked item is SelectedIndex and its Value the EditValue.
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class RadioGroup : BaseEdit
    {
        private int selectedIndex = -1;

        public RadioGroup()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public new RepositoryItemRadioGroup Properties
        {
            get { return (RepositoryItemRadioGroup)base.Properties; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value >= 0 && value < Properties.Items.Count ? value : -1;
                EditValue = selectedIndex == -1 ? null : Properties.Items[selectedIndex].Value;
                UpdateDisplay();
            }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemRadioGroup();
        }

        protected override void OnPropertiesChanged()
        {
            Controls.Clear();
            int height = Properties.Items.Count == 0 ? 0 : System.Math.Max(Height / Properties.Items.Count, 18);
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int index = i;
                RadioButton button = new RadioButton();
                button.Text = Properties.Items[i].Description;
                button.SetBounds(4, i * height, System.Math.Max(Width - 8, 20), height);
                button.Click += (s, e) => SelectedIndex = index;
                Controls.Add(button);
            }
            UpdateDisplay();
        }

        protected override void UpdateDisplay()
        {
            for (int i = 0; i < Controls.Count; i++)
                (Controls[i] as RadioButton).Checked = i == selectedIndex;
        }
    }
}
