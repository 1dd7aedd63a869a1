// Stands in for DevExpress.XtraBars.Docking.DockManager: creates dock panels on its form and reports their closing and visibility.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;

namespace DevExpress.XtraBars.Docking
{
    public class DockManager : Component, ISupportInitialize
    {
        private ContainerControl form;

        public DockManager()
        {
        }

        public DockManager(ContainerControl form)
        {
            Form = form;
        }

        public DockManager(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public event DockPanelCancelEventHandler ClosingPanel;

        public event DockPanelEventHandler ClosedPanel;

        public event VisibilityChangedEventHandler VisibilityChanged;

        public event DockPanelCancelEventHandler StartDocking;

        public event DockingEventHandler Docking;

        public event EndDockingEventHandler EndDocking;

        public event DockPanelEventHandler ActivePanelChanged;

        public DockPanelCollection Panels { get; } = new DockPanelCollection();

        public DockPanelCollection RootPanels
        {
            get { return Panels; }
        }

        private DocumentManager documentManager;
        private DockPanel activePanel;

        public DockPanel ActivePanel
        {
            get { return activePanel; }
            set
            {
                if (activePanel == value) return;
                activePanel = value;
                value?.RaiseActivate();
                ActivePanelChanged?.Invoke(this, new DockPanelEventArgs(value));
            }
        }

        // The document manager that shows this manager's panels as documents (the one on the same form unless set).
        public DocumentManager DocumentManager
        {
            get { return documentManager ?? DocumentManager.FindFor(form); }
            set { documentManager = value; }
        }

        public ContainerControl Form
        {
            get { return form; }
            set
            {
                form = value;
                foreach (DockPanel p in Panels) Place(p);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public DockPanel AddPanel(DockingStyle dock)
        {
            DockPanel panel = CreateDockPanel(dock, true);
            panel.DockManager = this;
            Panels.Add(panel);
            Place(panel);
            return panel;
        }

        public void RemovePanel(DockPanel panel)
        {
            Panels.Remove(panel);
            panel.Parent?.Controls.Remove(panel);
        }

        protected virtual DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer)
        {
            return new DockPanel(createControlContainer, dock, this);
        }

        internal void Place(DockPanel panel)
        {
            if (Panels.Contains(panel)) panel.PlaceOn(form);
        }

        // Raises StartDocking and Docking before a panel moves to another side; false when a handler cancelled.
        internal bool RaiseStartDocking(DockPanel panel, DockingStyle dock)
        {
            DockPanelCancelEventArgs start = new DockPanelCancelEventArgs(panel);
            StartDocking?.Invoke(this, start);
            if (!start.Cancel)
            {
                DockingEventArgs e = new DockingEventArgs(panel, dock);
                Docking?.Invoke(this, e);
                if (!e.Cancel) return true;
            }
            EndDocking?.Invoke(this, new EndDockingEventArgs(panel, true));
            return false;
        }

        internal void RaiseEndDocking(DockPanel panel)
        {
            EndDocking?.Invoke(this, new EndDockingEventArgs(panel, false));
        }

        internal void RaiseClosingPanel(DockPanelCancelEventArgs e)
        {
            ClosingPanel?.Invoke(this, e);
        }

        internal void RaiseClosedPanel(DockPanelEventArgs e)
        {
            ClosedPanel?.Invoke(this, e);
        }

        internal void RaiseVisibilityChanged(VisibilityChangedEventArgs e)
        {
            VisibilityChanged?.Invoke(this, e);
        }
    }
}
