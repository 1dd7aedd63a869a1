/*
 * Wraps a Word COM application: the static factory starts a new Word instance, turns off alerts,
 * shows it minimized and stores it in a new wrapper. Dispose quits that instance through
 * CloseWordApplication and then clears the reference, so a second Dispose does nothing.
 * Application exposes the instance untyped; App gives the typed reference.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Word.Plugin
{
    public class WordApplication : IDisposable
    {
        private Microsoft.Office.Interop.Word.Application app = null;

        public object Application
        {
            get
            {
                return this.app;
            }
        }

        internal Microsoft.Office.Interop.Word.Application App
        {
            get
            {
                return this.app;
            }

            set
            {
                this.app = value;
            }
        }

        public void Dispose()
        {
            if (this.App == null)
                return;
            CloseWordApplication(this.App);
            this.App = null;
        }

        public static WordApplication GetNewWordApplication()
        {
            WordApplication res = new WordApplication();

            Microsoft.Office.Interop.Word.Application application =
                new Microsoft.Office.Interop.Word.Application();

            // Alerts are suppressed while the instance is automated; CloseWordApplication sets
            // them back to all after quitting.
            application.DisplayAlerts = WdAlertLevel.wdAlertsNone;
            if (!application.Visible)
            {
                // Hack workaround for Word Bug. Hidden instances of Word continue to keep the word process public "alive", 
                // even if the application displays the window later.
                if (application.WindowState != Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMinimize)
                    application.WindowState = WdWindowState.wdWindowStateMinimize;
                // The window is minimized both before and after it is made visible, so the shown
                // instance stays minimized.
                application.Visible = true;
                if (application.WindowState != Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMinimize)
                    application.WindowState = WdWindowState.wdWindowStateMinimize;
            }
            res.App = application;
            return res;
        }

        public void CloseWordApplication(Microsoft.Office.Interop.Word.Application application)
        {
            object saveChanges = Type.Missing;
            object originalFormat = Type.Missing;
            object routeDocument = Type.Missing;
            ((Microsoft.Office.Interop.Word._Application)application).Quit(ref saveChanges, ref originalFormat, ref routeDocument);
            // After Quit the instance may no longer answer, so a COMException from restoring
            // alerts is ignored.
            try
            {
                application.DisplayAlerts = WdAlertLevel.wdAlertsAll;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
        }
    }
}
