using System.ComponentModel;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Text box that suggests and completes the strings of Values while typing.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        private string[] values;

        public AutoCompleteTextBox()
        {
            AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            AutoCompleteSource = AutoCompleteSource.CustomSource;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] Values
        {
            get { return values; }
            set
            {
                values = value;
                AutoCompleteCustomSource.Clear();
                if (value != null) AutoCompleteCustomSource.AddRange(value);
            }
        }
    }
}
