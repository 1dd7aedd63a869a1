// Stands in for DevExpress.XtraWaitForm.WaitForm: a small borderless form that shows a caption and a description while work runs.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : XtraForm
    {
        private readonly ProgressPanel panel = new ProgressPanel { Dock = DockStyle.Fill, Caption = "Please Wait", Description = "Loading ..." };

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(272, 73);
            Controls.Add(panel);
        }

        public virtual void SetCaption(string caption)
        {
            panel.Caption = caption;
        }

        public virtual void SetDescription(string description)
        {
            panel.Description = description;
        }

        public virtual void ProcessCommand(Enum cmd, object arg)
        {
        }
    }
}
