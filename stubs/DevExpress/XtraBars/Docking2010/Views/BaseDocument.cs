// Stands in for DevExpress.XtraBars.Docking2010.Views.BaseDocument: a control shown as a document of a document manager.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class BaseDocument
    {
        public BaseDocument(DocumentManager manager, Control control)
        {
            Manager = manager;
            Control = control;
        }

        public DocumentManager Manager { get; internal set; }

        public Control Control { get; }

        public string Caption
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }

        public bool IsActive
        {
            get { return Manager != null && Manager.View.ActiveDocument == this; }
        }
    }
}
