// Stands in for DevExpress.XtraBars.Docking2010.DocumentManager: shows controls (dock panels) as documents of its view inside its form.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace DevExpress.XtraBars.Docking2010
{
    public class DocumentManager : Component, ISupportInitialize
    {
        private static readonly List<DocumentManager> managers = new List<DocumentManager>();
        private BaseView view;

        public DocumentManager()
        {
            View = new TabbedView();
            managers.Add(this);
        }

        public DocumentManager(IContainer container)
            : this()
        {
            if (container != null) container.Add(this);
        }

        public event DocumentEventHandler DocumentActivate;

        public BaseView View
        {
            get { return view; }
            set
            {
                view = value;
                if (view != null) view.Manager = this;
            }
        }

        public Form MdiParent { get; set; }

        public Control ContainerControl { get; set; }

        public object MenuManager { get; set; }

        // The control the documents are shown in.
        internal Control Container
        {
            get { return ContainerControl ?? MdiParent; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public BaseDocument GetDocument(Control control)
        {
            foreach (BaseDocument d in view.Documents)
                if (d.Control == control) return d;
            return null;
        }

        // The manager whose container is on the given form.
        internal static DocumentManager FindFor(Control form)
        {
            if (form == null) return null;
            foreach (DocumentManager m in managers)
            {
                Control c = m.Container;
                if (c != null && (c == form || c.FindForm() == form)) return m;
            }
            return null;
        }

        internal BaseDocument AddDocument(Control control)
        {
            return GetDocument(control) ?? view.AddDocument(control);
        }

        internal void RemoveDocument(Control control)
        {
            BaseDocument d = GetDocument(control);
            if (d != null) view.RemoveDocument(d);
        }

        internal void RaiseDocumentActivate(BaseDocument document)
        {
            DocumentActivate?.Invoke(this, new DocumentEventArgs(document));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) managers.Remove(this);
            base.Dispose(disposing);
        }
    }
}
