using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Step-by-step wizard: shows one step of WizardSteps at a time above a row of buttons. Next
    /// raises NextButtonClick (which may cancel) and then moves on; on the last step it closes the
    /// form. Back goes to the previous step, Cancel closes the form.
    /// </summary>
    public class WizardControl : UserControl
    {
        private readonly Button back = new Button();
        private readonly Button next = new Button();
        private readonly Button cancel = new Button();
        private readonly Button help = new Button();
        private readonly Button eula = new Button();
        private readonly Panel stepHost = new Panel { Dock = DockStyle.Fill };
        private int currentStepIndex = -1;

        public event CancelEventHandler NextButtonClick;
        public event EventHandler CurrentStepIndexChanged;

        public WizardControl()
        {
            WizardSteps = new StepCollection(this);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, next, back, help, eula });
            Controls.Add(stepHost);
            Controls.Add(buttons);
            next.Click += (s, e) => OnNext();
            back.Click += (s, e) => { if (CurrentStepIndex > 0) CurrentStepIndex--; };
            cancel.Click += (s, e) => FindForm()?.Close();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public StepCollection WizardSteps { get; private set; }

        public string FinishButtonText { get; set; }

        [Browsable(false)]
        public int CurrentStepIndex
        {
            get { return currentStepIndex; }
            set
            {
                currentStepIndex = value;
                for (int i = 0; i < WizardSteps.Count; i++)
                    WizardSteps[i].Visible = i == value;
                back.Enabled = BackButtonEnabled && value > 0;
                CurrentStepIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnNext()
        {
            CancelEventArgs e = new CancelEventArgs();
            NextButtonClick?.Invoke(this, e);
            if (e.Cancel)
                return;
            if (CurrentStepIndex >= WizardSteps.Count - 1)
                FindForm()?.Close();
            else
                CurrentStepIndex++;
        }

        private bool backButtonEnabled = true;
        public bool BackButtonEnabled { get { return backButtonEnabled; } set { backButtonEnabled = value; back.Enabled = value; } }
        public string BackButtonText { get { return back.Text; } set { back.Text = value; } }
        public bool BackButtonVisible { get { return back.Visible; } set { back.Visible = value; } }
        public bool NextButtonEnabled { get { return next.Enabled; } set { next.Enabled = value; } }
        public string NextButtonText { get { return next.Text; } set { next.Text = value; } }
        public bool NextButtonVisible { get { return next.Visible; } set { next.Visible = value; } }
        public bool CancelButtonEnabled { get { return cancel.Enabled; } set { cancel.Enabled = value; } }
        public string CancelButtonText { get { return cancel.Text; } set { cancel.Text = value; } }
        public bool CancelButtonVisible { get { return cancel.Visible; } set { cancel.Visible = value; } }
        public bool HelpButtonEnabled { get { return help.Enabled; } set { help.Enabled = value; } }
        public string HelpButtonText { get { return help.Text; } set { help.Text = value; } }
        public bool HelpButtonVisible { get { return help.Visible; } set { help.Visible = value; } }
        public bool EulaButtonEnabled { get { return eula.Enabled; } set { eula.Enabled = value; } }
        public string EulaButtonText { get { return eula.Text; } set { eula.Text = value; } }
        public bool EulaButtonVisible { get { return eula.Visible; } set { eula.Visible = value; } }

        /// <summary>
        /// Keeps the step controls in the wizard in step with the list; the first step added is shown.
        /// </summary>
        public class StepCollection : Collection<WizardStep>
        {
            private readonly WizardControl owner;

            public StepCollection(WizardControl owner)
            {
                this.owner = owner;
            }

            public void AddRange(WizardStep[] steps)
            {
                foreach (WizardStep step in steps)
                    Add(step);
            }

            protected override void InsertItem(int index, WizardStep item)
            {
                base.InsertItem(index, item);
                owner.stepHost.Controls.Add(item);
                if (owner.currentStepIndex < 0)
                    owner.CurrentStepIndex = 0;
                else
                    item.Visible = owner.currentStepIndex == index;
            }

            protected override void RemoveItem(int index)
            {
                owner.stepHost.Controls.Remove(this[index]);
                base.RemoveItem(index);
            }
        }
    }
}
