// Stands in for DevExpress.XtraEditors.SpinEdit: a number editor kept within Properties.MinValue..MaxValue; its up/down buttons step the value.
using System;
using System.Globalization;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class SpinEdit : ButtonEdit
    {
        public SpinEdit()
        {
            EditValue = 0m;
        }

        public new RepositoryItemSpinEdit Properties
        {
            get { return (RepositoryItemSpinEdit)base.Properties; }
        }

        public decimal Value
        {
            get { return (decimal)EditValue; }
            set { EditValue = value; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemSpinEdit();
        }

        protected override object ConvertEditValue(object value)
        {
            decimal d = value == null || value is DBNull ? 0m : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            if (!Properties.IsFloatValue) d = Math.Round(d);
            if (Properties.MinValue != 0 || Properties.MaxValue != 0)
                d = Math.Min(Math.Max(d, Properties.MinValue), Properties.MaxValue);
            return d;
        }

        protected override bool ParseWhileTyping
        {
            get { return false; }
        }

        protected override bool TryParseText(string text, out object value)
        {
            decimal d;
            bool ok = decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out d);
            value = d;
            return ok;
        }

        protected override void OnClickButton(EditorButton button)
        {
            base.OnClickButton(button);
            if (Properties.ReadOnly) return;
            if (button.Kind == ButtonPredefines.Up) Value += Properties.Increment;
            else if (button.Kind == ButtonPredefines.Down) Value -= Properties.Increment;
        }
    }
}
