// Stands in for DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs: names a document of a document manager.
using System;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document)
        {
            Document = document;
        }

        public BaseDocument Document { get; }
    }
}
