using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Dialog that lets the user pick one part from a list; Execute returns null when the user
    /// cancels.
    /// </summary>
    public class PartSelectorDlg : OKCancelDialog
    {
        private IxsafenListBox listParts;

        public PartSelectorDlg(DBObjectList parts, Part selected)
        {
            InitializeComponent();
            foreach (DBObject part in parts)
                listParts.Items.Add(part);
            if (selected != null)
                listParts.SelectedItem = selected;
        }

        public Part SelectedPart
        {
            get { return listParts.SelectedItem as Part; }
        }

        public static Part Execute(DBObjectList parts, Part selected)
        {
            PartSelectorDlg d = new PartSelectorDlg(parts, selected);
            if (d.ShowDialog() == DialogResult.OK)
                return d.SelectedPart;
            return null;
        }

        private void listParts_DoubleClick(object sender, EventArgs e)
        {
            if (SelectedPart != null)
                DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.listParts = new Calculation.BaseControls.IxsafenListBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.listParts);
            // 
            // listParts
            // 
            this.listParts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listParts.Name = "listParts";
            this.listParts.TabIndex = 0;
            this.listParts.DoubleClick += new System.EventHandler(this.listParts_DoubleClick);
            // 
            // PartSelectorDlg
            // 
            this.ClientSize = new System.Drawing.Size(292, 403);
            this.Name = "PartSelectorDlg";
            this.Text = "Выбор части";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
