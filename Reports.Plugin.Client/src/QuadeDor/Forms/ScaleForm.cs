using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Forms
{
    /// <summary>
    /// Если на выходе (1,1), значит было нажата кнопка "Отмена" или произошла ошибка.
    /// </summary>
    public partial class ScaleForm : BaseDialogForm
    {
        public ScaleForm()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Если на выходе (1,1), значит была нажата кнопка "Отмена" или произошла ошибка.
        /// </summary>
        /// <param name="size">Если сумма цифр =100% можно пренебречь этим параметром.</param>
        /// <param name="procentMode">True-Означает, что мы вводим проценты.</param>
        /// <returns>Если на выходе (1,1), значит было нажата кнопка "Отмена" или произошла ошибка.</returns>
        public static SizeF Execute(SizeF size, bool? procentMode)
        {
            // Seeding ScaleSize before ShowDialog makes the boxes start at the current size, or at 100% in percent mode.
            var form = new ScaleForm {ScaleSize = procentMode == true ? new SizeF(100, 100) : size};
            // запрет редактирования
            if (procentMode.HasValue)
            {
                // A given mode fixes the checkbox. Null lets the user choose.
                form.ProcentMode = procentMode.Value;
                form.cbProcent.Enabled = false;
            }
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (form.ProcentMode)
                {
                    // Percentages become factors, for example 150 and 50 give (1.5, 0.5).
                    var x = form.ScaleSize.Width/100;
                    var y = form.ScaleSize.Height/100;
                    return new SizeF(x, y);
                }
                else
                {
                    // The new size is divided by the old one, so 200x100 entered as 300x50 gives
                    // (1.5, 0.5). Float division never throws: a zero side yields infinity or NaN.
                    var x = form.ScaleSize.Width/size.Width;
                    var y = form.ScaleSize.Height/size.Height;
                    return new SizeF(x, y);
                }
            }
            // (1,1) means no scaling, which is the result on Cancel.
            return new SizeF(1, 1);
        }

        public bool ProcentMode
        {
            get { return cbProcent.Checked; }
            set { cbProcent.Checked = value; }
        }


        public SizeF ScaleSize
        {
            get { return new SizeF(tbX.Value, tbY.Value); }
            set
            {
                tbX.Value = value.Width;
                tbY.Value = value.Height;
            }
        }
    }

    internal class FloatTextBox : Calculation.BaseControls.IxsafenTextBox
    {
        private float value;

        public float Value
        {
            get { return value; }
            set
            {
                // The lock keeps a programmatic set from marking the box as user-changed.
                ChangeLocked = true;
                this.value = value;
                if (float.IsNaN(value))
                    Text = "";
                else Text = Calculation.Database.Service.IxsafenDoubleConverter.ConvertToString(value);
                ChangeLocked = false;
            }
        }

        public bool ValueChanged
        {
            get { return Font.Bold; }
            set { Font = new Font(Font.FontFamily, Font.Size, value ? FontStyle.Bold : FontStyle.Regular); }
        }

        private bool ChangeLocked = false;

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);

            // Empty or unparsable text keeps the last parsed value, so Value can differ from Text.
            float f = float.NaN;
            if (Text != "" && Calculation.Database.Service.IxsafenDoubleConverter.TryParse(Text, out f))
            {
                value = f;
            }
            // A user edit is recorded as a bold font.
            if (!ChangeLocked) ValueChanged = true;
        }
    }
}
