// Stands in for DevExpress.XtraBars.Docking.DockPanel: a captioned panel docked to a side of the manager's form (or floating in a tool window), with a close button.
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Linq;
using DevExpress.XtraBars.Docking2010;

namespace DevExpress.XtraBars.Docking
{
    public class DockPanel : Panel
    {
        private readonly Label header = new Label();
        private readonly Button closeButton = new Button();
        private DockingStyle dock = DockingStyle.Left;
        private DockVisibility visibility = DockVisibility.Visible;
        private Form floatForm;

        public DockPanel()
            : this(true, DockingStyle.Left, null)
        {
        }

        public DockPanel(bool createControlContainer, DockingStyle dock, DockManager dockManager)
        {
            this.dock = dock;
            DockManager = dockManager;
            header.Dock = System.Windows.Forms.DockStyle.Top;
            header.Height = 20;
            header.TextAlign = ContentAlignment.MiddleLeft;
            header.BackColor = SystemColors.ActiveCaption;
            header.ForeColor = SystemColors.ActiveCaptionText;
            closeButton.Text = "\u00D7";
            closeButton.Dock = System.Windows.Forms.DockStyle.Right;
            closeButton.Width = 20;
            closeButton.FlatStyle = FlatStyle.Flat;
            closeButton.TabStop = false;
            closeButton.Click += (s, e) => Close();
            header.Controls.Add(closeButton);
            if (createControlContainer)
            {
                ControlContainer = new ControlContainer { Dock = System.Windows.Forms.DockStyle.Fill };
                Controls.Add(ControlContainer);
            }
            Controls.Add(header);
            Size = new Size(200, 200);
        }

        public event DockPanelCancelEventHandler ClosingPanel;

        public event DockPanelEventHandler ClosedPanel;

        public event VisibilityChangedEventHandler VisibilityChanged;

        public DockManager DockManager { get; internal set; }

        public ControlContainer ControlContainer { get; }

        public DockPanelOptions Options { get; } = new DockPanelOptions();

        public Guid ID { get; set; } = Guid.NewGuid();

        private string tabText;

        public virtual string TabText
        {
            get { return tabText; }
            set { tabText = value; }
        }

        public string Hint { get; set; }

        public Image Image { get; set; }

        public Size FloatSize { get; set; } = new Size(300, 300);

        public Point FloatLocation { get; set; }

        public bool IsMdiDocument { get; private set; }

        public override string Text
        {
            get { return header.Text; }
            set
            {
                header.Text = value;
                if (floatForm != null) floatForm.Text = value;
                OnTextChanged(EventArgs.Empty);
            }
        }

        public new DockingStyle Dock
        {
            get { return dock; }
            set
            {
                if (dock == value) return;
                if (DockManager != null && !DockManager.RaiseStartDocking(this, value)) return;
                DockToCore(new Helpers.BaseLayoutInfo(null), value, -1);
                DockManager?.RaiseEndDocking(this);
            }
        }

        // Turns the panel into a document (a tab) of the dock manager's document manager, or back into a docked panel.
        public void DockAsMdiDocument(bool activate)
        {
            DocumentManager documents = DockManager?.DocumentManager;
            if (documents == null || IsMdiDocument) return;
            if (!DockManager.RaiseStartDocking(this, DockingStyle.Fill)) return;
            if (floatForm != null)
            {
                floatForm.Controls.Remove(this);
                floatForm.Hide();
            }
            IsMdiDocument = true;
            header.Visible = false;
            base.Dock = System.Windows.Forms.DockStyle.Fill;
            documents.AddDocument(this);
            if (activate) documents.View.ActivateDocument(this);
            DockManager.RaiseEndDocking(this);
        }

        protected virtual void DockToCore(Helpers.BaseLayoutInfo info, DockingStyle dock, int index)
        {
            if (IsMdiDocument)
            {
                DockManager?.DocumentManager?.RemoveDocument(this);
                IsMdiDocument = false;
                header.Visible = true;
            }
            this.dock = dock;
            DockManager?.Place(this);
        }

        protected virtual void OnActivate()
        {
        }

        internal void RaiseActivate()
        {
            OnActivate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            closeButton.Visible = Options.ShowCloseButton;
            base.OnLayout(levent);
        }

        // A control put on the panel goes into its client area, below the caption.
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (ControlContainer != null && e.Control != ControlContainer && e.Control != header)
                ControlContainer.Controls.Add(e.Control);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (DockManager != null) DockManager.ActivePanel = this;
        }

        public DockVisibility Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility == value) return;
                DockVisibility old = visibility;
                visibility = value;
                bool shown = value != DockVisibility.Hidden;
                if (floatForm != null) floatForm.Visible = shown;
                else Visible = shown;
                VisibilityChangedEventArgs e = new VisibilityChangedEventArgs(this, old);
                VisibilityChanged?.Invoke(this, e);
                DockManager?.RaiseVisibilityChanged(e);
            }
        }

        public new void Show()
        {
            Visibility = DockVisibility.Visible;
        }

        public virtual void Close()
        {
            DockPanelCancelEventArgs e = new DockPanelCancelEventArgs(this);
            ClosingPanel?.Invoke(this, e);
            DockManager?.RaiseClosingPanel(e);
            if (e.Cancel) return;
            if (IsMdiDocument)
            {
                DockManager?.DocumentManager?.RemoveDocument(this);
                IsMdiDocument = false;
            }
            Visibility = DockVisibility.Hidden;
            // a closed panel is active no more
            if (DockManager != null && DockManager.ActivePanel == this) DockManager.ActivePanel = null;
            ClosedPanel?.Invoke(this, new DockPanelEventArgs(this));
            DockManager?.RaiseClosedPanel(new DockPanelEventArgs(this));
        }

        // Puts the panel on the form's side (or into its own tool window when floating).
        internal void PlaceOn(Control form)
        {
            if (dock == DockingStyle.Float)
            {
                if (floatForm == null)
                {
                    floatForm = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, Text = Text, Size = FloatSize };
                    floatForm.StartPosition = FormStartPosition.Manual;
                    floatForm.Location = FloatLocation;
                    floatForm.FormClosing += (s, e) => { e.Cancel = true; Close(); };
                }
                base.Dock = System.Windows.Forms.DockStyle.Fill;
                floatForm.Controls.Add(this);
                floatForm.Owner = form as Form;
                if (visibility != DockVisibility.Hidden && form != null && form.Visible) floatForm.Show();
                return;
            }
            if (floatForm != null)
            {
                floatForm.Controls.Remove(this);
                floatForm.Hide();
            }
            switch (dock)
            {
                case DockingStyle.Top: base.Dock = System.Windows.Forms.DockStyle.Top; break;
                case DockingStyle.Bottom: base.Dock = System.Windows.Forms.DockStyle.Bottom; break;
                case DockingStyle.Right: base.Dock = System.Windows.Forms.DockStyle.Right; break;
                case DockingStyle.Fill: base.Dock = System.Windows.Forms.DockStyle.Fill; break;
                default: base.Dock = System.Windows.Forms.DockStyle.Left; break;
            }
            if (form != null && Parent != form)
            {
                form.Controls.Add(this);
                // A filled panel shares the documents' area and is shown over it.
                BringToFront();
                if (dock != DockingStyle.Fill)
                {
                    // Docked inside the bars; the form's filled controls (the documents' area) take the room left.
                    foreach (Control c in form.Controls.Cast<Control>().Where(c => c.Dock == System.Windows.Forms.DockStyle.Fill).ToList())
                        c.BringToFront();
                }
            }
        }
    }
}
