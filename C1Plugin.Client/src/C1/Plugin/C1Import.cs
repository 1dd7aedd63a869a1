/*
 * Keeps one lazily created shared instance that holds Excel interop application and workbook
 * references. DisConnect drops the workbook, quits Excel and forces a collection, and
 * ClearTablesCENA empties the active sheet of the workbook held at that time.
 */
using System;
using System.Data.OleDb;
using Microsoft.Office.Interop.Excel;

namespace C1.Plugin
{
    /// <summary>
    /// Summary description for C1Import.
    /// </summary>
    public class C1Import
    {
        private static C1Import instance;
        private string oldCode;

        public static C1Import Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new C1Import();
                }
                return instance;
            }
        }
        private Application app;
        private Workbook book;

        private OleDbConnection Connection;
        private OleDbConnection ConnectionTemp;

        public bool DisConnect()
        {

            book = null;
            if (app != null)
                app.Quit();

            app = null;
            // Passing true makes the call wait for a garbage collection, so the dropped interop
            // references can be collected.
            GC.GetTotalMemory(true);

            return true;
        }

        /// <summary>
        /// book must be set, so this fails after DisConnect.
        /// </summary>
        public void ClearTablesCENA()
        {
            (book.ActiveSheet as Worksheet).UsedRange.ClearContents();
        }

        private bool lockCena = false;

        private bool wait = false;


    }
}
