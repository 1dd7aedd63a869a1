using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;
using Controls.Filters;

namespace Controls.Dialogs
{
    /// <summary>
    /// Lets the user choose which properties the property grid shows; unchecked properties go to
    /// the filter's invisible fields.
    /// </summary>
    public class SelectColumnDlg : OKCancelDialog
    {
        private CheckedListBox listBox;
        private ColumnFilter filter;

        public SelectColumnDlg(List<PropertyDescriptor> props, ColumnFilter filter)
        {
            this.filter = filter != null ? filter.Clone() : new ColumnFilter();
            listBox = new CheckedListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.CheckOnClick = true;
            listBox.FormattingEnabled = true;
            listBox.Format += (sender, e) => e.Value = (e.ListItem as PropertyDescriptor).DisplayName;
            foreach (PropertyDescriptor prop in props)
                listBox.Items.Add(prop, !this.filter.InVisibleFields.Contains(prop.Name));
            panel1.Controls.Add(listBox);
            ClientSize = new System.Drawing.Size(350, 400);
            Text = "Выбор свойств";
        }

        /// <summary>
        /// The filter as the user left it.
        /// </summary>
        public ColumnFilter Filter
        {
            get
            {
                for (int i = 0; i < listBox.Items.Count; i++)
                {
                    string name = (listBox.Items[i] as PropertyDescriptor).Name;
                    bool visible = listBox.GetItemChecked(i);
                    if (visible) filter.InVisibleFields.Remove(name);
                    else if (!filter.InVisibleFields.Contains(name)) filter.InVisibleFields.Add(name);
                }
                return filter;
            }
        }
    }
}
