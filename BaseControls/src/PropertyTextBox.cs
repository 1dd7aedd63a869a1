using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Caption and editor for the property PropName of the object given to SetObject: the
    /// editor shows the property's value, and an edit is written back into the property through
    /// its TypeConverter, then Changed is raised. Properties with standard values (enums and
    /// the like) are picked from a list.
    /// </summary>
    public class PropertyTextBox : XtraUserControl
    {
        public enum LabelPositionEnum
        {
            Left,
            Top,
            Position3,
            ABOVE = Top,
            HorizontalTop = Top
        }

        private readonly IxsafenLabel label = new IxsafenLabel();
        private readonly IxsafenTextBox textBox = new IxsafenTextBox();
        private readonly IxsafenComboBox comboBox = new IxsafenComboBox();
        private LabelPositionEnum labelPosition = LabelPositionEnum.Left;
        private readonly PropertyBinding binding = new PropertyBinding();
        private bool updating;

        public PropertyTextBox()
        {
            label.AutoSizeMode = LabelAutoSizeMode.None;
            label.AutoEllipsis = true;
            comboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            comboBox.Visible = false;
            textBox.EditValueChanged += (s, e) => Commit(textBox.Text);
            comboBox.SelectedIndexChanged += (s, e) => { if (comboBox.SelectedIndex >= 0) Commit(comboBox.SelectedItem); };
            Controls.Add(label);
            Controls.Add(textBox);
            Controls.Add(comboBox);
            Size = new System.Drawing.Size(250, 21);
        }

        public event EventHandler Changed;

        /// <summary>
        /// Name of the edited property.
        /// </summary>
        public string PropName { get; set; }

        public LabelPositionEnum LabelPosition
        {
            get { return labelPosition; }
            set
            {
                labelPosition = value;
                PerformLayout();
            }
        }

        /// <summary>
        /// Binds the control to the object (null unbinds) and shows its property value.
        /// </summary>
        public void SetObject(object obj)
        {
            SetObjects(obj == null ? null : new[] { obj });
        }

        /// <summary>
        /// Binds the control to several objects: it shows the value of the first, an edit is
        /// written into all.
        /// </summary>
        public void SetObjects(IList objects)
        {
            binding.Bind(objects, PropName);
            Refresh();
        }

        /// <summary>
        /// Shows the current value of the property again.
        /// </summary>
        public override void Refresh()
        {
            updating = true;
            try
            {
                PropertyDescriptor descriptor = binding.Descriptor;
                label.Text = descriptor == null ? PropName : descriptor.DisplayName;
                object value = binding.GetValue();
                ICollection standard = StandardValues();
                comboBox.Visible = standard != null;
                textBox.Visible = standard == null;
                if (standard != null)
                {
                    comboBox.Properties.Items.Clear();
                    comboBox.Properties.Items.AddRange(standard);
                    comboBox.EditValue = value;
                    comboBox.Properties.ReadOnly = !binding.CanWrite;
                }
                else
                {
                    textBox.Text = descriptor == null ? string.Empty : descriptor.Converter.ConvertToString(value);
                    textBox.ReadOnly = !binding.CanWrite;
                }
            }
            finally
            {
                updating = false;
            }
            PerformLayout();
            base.Refresh();
        }

        private ICollection StandardValues()
        {
            if (binding.Descriptor == null) return null;
            TypeConverter converter = binding.Descriptor.Converter;
            if (!converter.GetStandardValuesSupported() || !converter.GetStandardValuesExclusive()) return null;
            return converter.GetStandardValues();
        }

        private void Commit(object value)
        {
            if (updating || !binding.CanWrite) return;
            PropertyDescriptor descriptor = binding.Descriptor;
            object converted = value;
            if (value is string && descriptor.PropertyType != typeof(string))
            {
                // Text that does not convert yet (typing in progress) is not written.
                try { converted = descriptor.Converter.ConvertFromString((string)value); }
                catch (Exception) { return; }
            }
            if (Equals(binding.GetValue(), converted)) return;
            binding.SetValue(converted);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            Control editor = comboBox.Visible ? (Control)comboBox : textBox;
            // The designer code gives a Top label the one line height of a Left one: the label stands beside the
            // editor, its text at the top, and the editor keeps the full height.
            int w = ClientSize.Width, h = ClientSize.Height;
            int lw = w * 2 / 5;
            label.Bounds = new System.Drawing.Rectangle(0, 0, lw, h);
            label.TextAlign = labelPosition == LabelPositionEnum.Top ? System.Drawing.ContentAlignment.TopLeft : System.Drawing.ContentAlignment.MiddleLeft;
            editor.Bounds = new System.Drawing.Rectangle(lw, 0, w - lw, h);
        }
    }
}
