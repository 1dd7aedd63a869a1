// Stands in for DevExpress.XtraBars.Docking2010.Views.BaseView: how a document manager shows its documents.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public abstract class BaseView
    {
        public DocumentManager Manager { get; internal set; }

        public BaseDocumentCollection Documents { get; } = new BaseDocumentCollection();

        public BaseDocument ActiveDocument { get; protected set; }

        public void ActivateDocument(Control control)
        {
            foreach (BaseDocument d in Documents)
                if (d.Control == control) ShowDocument(d);
        }

        internal abstract BaseDocument AddDocument(Control control);

        internal abstract void RemoveDocument(BaseDocument document);

        internal abstract void ShowDocument(BaseDocument document);
    }
}
