using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Calculation.BaseControls;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Asks for a date, today by default.
    /// </summary>
    public class SelectDateDialog : OKCancelDialog
    {
        private DateEdit dateEdit;
        private LabelControl label;

        public SelectDateDialog()
        {
            label = new LabelControl();
            label.Text = "Дата:";
            label.Location = new System.Drawing.Point(12, 15);
            dateEdit = new DateEdit();
            dateEdit.Location = new System.Drawing.Point(60, 12);
            dateEdit.Size = new System.Drawing.Size(150, 20);
            dateEdit.DateTime = global::Service.IxsafenDateTime.CurrentTime.Date;
            panel1.Controls.Add(dateEdit);
            panel1.Controls.Add(label);
            ClientSize = new System.Drawing.Size(240, 90);
            Text = "Выбор даты";
        }

        public DateTime Date
        {
            get { return dateEdit.DateTime; }
            set { dateEdit.DateTime = value; }
        }
    }
}
