/*
 * Wraps one Excel automation instance so that callers get it with alerts turned off and can shut
 * it down through IDisposable. GetNewExcelApplication creates the COM object from a fixed CLSID
 * and stores it in App, and Dispose quits it and clears the reference.
 */
using System;
using ExcelApp = Microsoft.Office.Interop.Excel.Application;

namespace Excel.Plugin
{
    /// <summary>
    /// Обертка для работы с Excel Application
    /// </summary>
    public class ExcelApplication : IDisposable
    {
        private ExcelApp app;
        public ExcelApp App { get => app; set => app = value; }

        public void Dispose()
        {
            CloseExcelApplication(App);
            App = null;
        }

        /// <summary>
        /// Создает новый экземпляр Excel приложения
        /// </summary>
        /// <returns></returns>
        public static ExcelApplication GetNewExcelApplication()
        {
            ExcelApplication result = new ExcelApplication();
            ExcelApp nativeApp 
                = (ExcelApp)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            // Alerts are turned off so that Excel does not stop automated work with confirmation
            // prompts.
            nativeApp.DisplayAlerts = false;
            result.App = nativeApp;

            return result;
        }

        /// <summary>
        /// Закрывает экземпляр Excel приложения
        /// </summary>
        /// <param name="application"></param>
        public void CloseExcelApplication(ExcelApp application)
        {
            application.Quit();
            application.DisplayAlerts = true;
        }
    }
}
