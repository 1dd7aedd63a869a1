using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Bar with the OK, Cancel and (optional) Apply buttons of a dialog, right-aligned.
    /// OK and Cancel close a modal dialog with their DialogResult.
    /// </summary>
    public class OKCancelBar : UserControl
    {
        private readonly IxsafenButton ok = new IxsafenButton();
        private readonly IxsafenButton cancel = new IxsafenButton();
        private readonly IxsafenButton apply = new IxsafenButton();
        private bool setDefaultButtons = true;
        private int yPos = -1;

        public OKCancelBar()
        {
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            cancel.Text = "Отмена";
            cancel.DialogResult = DialogResult.Cancel;
            apply.Text = "Применить";
            apply.Visible = false;
            foreach (IxsafenButton b in new[] { ok, cancel, apply })
            {
                b.Size = new Size(75, 23);
                Controls.Add(b);
            }
            Size = new Size(300, 40);
            Dock = DockStyle.Bottom;
        }

        public Button OK
        {
            get { return ok; }
        }

        public Button Cancel
        {
            get { return cancel; }
        }

        public Button Apply
        {
            get { return apply; }
        }

        public bool ShowApply
        {
            get { return apply.Visible; }
            set
            {
                apply.Visible = value;
                PerformLayout();
            }
        }

        public bool ShowCancel
        {
            get { return cancel.Visible; }
            set
            {
                cancel.Visible = value;
                PerformLayout();
            }
        }

        public bool ShowAdd { get; set; }

        /// <summary>
        /// Makes OK the AcceptButton and Cancel the CancelButton of the form the bar is on.
        /// </summary>
        public bool SetDefaultButtons
        {
            get { return setDefaultButtons; }
            set
            {
                setDefaultButtons = value;
                ApplyDefaultButtons();
            }
        }

        /// <summary>
        /// Top of the buttons in the bar; -1 centres them.
        /// </summary>
        public int YPos
        {
            get { return yPos; }
            set
            {
                yPos = value;
                PerformLayout();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            ApplyDefaultButtons();
        }

        // A bar inside a panel reaches its form only once the panel is placed on it.
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ApplyDefaultButtons();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int x = ClientSize.Width - 8;
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control b = Controls[i];
                if (!b.Visible) continue;
                x -= b.Width;
                b.Location = new Point(x, yPos >= 0 ? yPos : (ClientSize.Height - b.Height) / 2);
                x -= 6;
            }
        }

        private void ApplyDefaultButtons()
        {
            Form form = FindForm();
            if (!setDefaultButtons || form == null) return;
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }
}
