// Stands in for DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler: the handler of document events.

namespace DevExpress.XtraBars.Docking2010.Views
{
    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);
}
