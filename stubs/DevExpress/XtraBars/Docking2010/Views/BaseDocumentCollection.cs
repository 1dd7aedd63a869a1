// Stands in for DevExpress.XtraBars.Docking2010.Views.BaseDocumentCollection: the documents of a view.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class BaseDocumentCollection : Collection<BaseDocument>
    {
    }
}
