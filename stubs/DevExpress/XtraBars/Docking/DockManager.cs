// Stands in for DevExpress.XtraBars.Docking.DockManager: creates dock panels on its form and reports their closing and visibility.
using System.ComponentModel;
using System.Windows.Forms;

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

        public DockPanelCollection Panels { get; } = new DockPanelCollection();

        public DockPanelCollection RootPanels
        {
            get { return Panels; }
        }

        public DockPanel ActivePanel { get; set; }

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
