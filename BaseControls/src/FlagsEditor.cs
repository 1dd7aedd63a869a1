using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Editor of a flags enum: a check box for each single-bit member. In a property grid it
    /// drops down under the value; EditValue&lt;T&gt; shows it as a dialog.
    /// </summary>
    public class FlagsEditor : UITypeEditor
    {
        /// <summary>
        /// Whether every bit of flag is set in value.
        /// </summary>
        public static bool FlagExist(Enum value, Enum flag)
        {
            long f = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & f) == f;
        }

        /// <summary>
        /// Lets the user tick the flags in a dialog; returns the new value, or the given one if
        /// the dialog is cancelled.
        /// </summary>
        public T EditValue<T>(T value)
        {
            IxsafenCheckedListbox list = CreateList(typeof(T), value);
            using (OKCancelDialog dialog = new OKCancelDialog())
            {
                dialog.Text = typeof(T).Name;
                dialog.ClientSize = new System.Drawing.Size(300, 360);
                list.Dock = DockStyle.Fill;
                dialog.Controls.Add(list);
                list.BringToFront();
                if (dialog.ShowDialog() != DialogResult.OK) return value;
            }
            return (T)Collect(typeof(T), list);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            Type type = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.PropertyType : value == null ? null : value.GetType();
            if (type != null) type = Nullable.GetUnderlyingType(type) ?? type;
            if (service == null || type == null || !type.IsEnum) return value;
            IxsafenCheckedListbox list = CreateList(type, value);
            list.Height = Math.Min(list.Items.Count, 15) * list.ItemHeight + 4;
            service.DropDownControl(list);
            return Collect(type, list);
        }

        private static IxsafenCheckedListbox CreateList(Type type, object value)
        {
            long current = value == null ? 0 : Convert.ToInt64(value);
            IxsafenCheckedListbox list = new IxsafenCheckedListbox();
            list.CheckOnClick = true;
            list.BorderStyle = BorderStyle.None;
            foreach (object member in Enum.GetValues(type))
            {
                long bit = Convert.ToInt64(member);
                if (bit == 0 || (bit & (bit - 1)) != 0) continue;
                list.Items.Add(member, (current & bit) == bit);
            }
            return list;
        }

        private static object Collect(Type type, IxsafenCheckedListbox list)
        {
            long result = 0;
            foreach (object member in list.CheckedItems)
                result |= Convert.ToInt64(member);
            return Enum.ToObject(type, result);
        }
    }
}
