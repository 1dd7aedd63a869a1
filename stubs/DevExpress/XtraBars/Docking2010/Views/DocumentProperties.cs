// Stands in for DevExpress.XtraBars.Docking2010.Views.DocumentProperties: what the user may do with a document.
using DevExpress.Utils;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class DocumentProperties
    {
        public DefaultBoolean AllowPin { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean ShowPinButton { get; set; } = DefaultBoolean.Default;
    }
}
