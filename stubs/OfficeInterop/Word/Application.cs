// Stand-in for Microsoft.Office.Interop.Word (Word's COM interop): no Word runs here; the application object keeps the
// state it is given and Quit closes it.
namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel
    {
        wdAlertsNone = 0,
        wdAlertsMessageBox = -2,
        wdAlertsAll = -1
    }

    public enum WdWindowState
    {
        wdWindowStateNormal = 0,
        wdWindowStateMaximize = 1,
        wdWindowStateMinimize = 2
    }

    public interface _Application
    {
        WdAlertLevel DisplayAlerts { get; set; }
        bool Visible { get; set; }
        WdWindowState WindowState { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public WdAlertLevel DisplayAlerts { get; set; } = WdAlertLevel.wdAlertsAll;
        public bool Visible { get; set; }
        public WdWindowState WindowState { get; set; }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Visible = false;
        }
    }
}
