/*
 * Adapts the shared object import manager for the server. It takes its connector from the
 * DataSchema singleton, allows every import, deletes replaced objects through the LocalConnector
 * and rethrows errors instead of swallowing them. Import stores the caller's delegate before it
 * starts Import1, so each Notify raised during the import reaches that delegate. Messages marked
 * for the log arrive with MessageType.None, and other messages carry a type chosen from the
 * result. Progress reports are ignored.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using System.Data.Common;
using Calculation.Service;
using Calculation.Controls;
using CalculationServer.Properties;
using Calculation.Dialogs;
using CalculationServer.Services;
using Service;
using Calculation.Interfaces;
using Calculation.Controls.Service;

namespace CalculationServer.Service
{
    public class ObjectsIEManagerServer : Calculation.Controls.Service.ObjectsIEManager
    {
        public static string Extension = ".brc";
        public delegate void ObjectsIEManagerDelegate(string text, MessageType mType);
        private ObjectsIEManagerDelegate del = null;


        protected override bool CanImport(ObjectBase oldObj)
        {
            return true;
        }

        protected override bool DeleteObject1(ObjectBase oldObj)
        {
            // Casts the connector to LocalConnector, so this works only while DataSchema's
            // connector is a LocalConnector; the three flags are passed to DeleteObject as they
            // stand.
            return (Connector as LocalConnector).DeleteObject((DBObject)oldObj, false, true,true);
        }

        protected override bool NeedDelete(ObjectBase oldObj)
        {
            // Objects whose UserId is 0 are not deleted before the import.
            return ((DBObject)oldObj).UserId != 0;
        }


        protected override bool ThrowException
        {
            get { return true; }
        }

        protected void NotifyError(Exception ex)
        {
            // Passes log=true, so the delegate receives this text with MessageType.None.
            Notify("ОШИБКА " + Environment.NewLine + ExceptionHelper.GetErrorText(ex, true), EventResult.Error, true);
        }
        protected override void Notify(string text, EventResult result, bool log)
        {
            // Without a delegate (Import not called, or called with null) notifications are
            // dropped.
            if (this.del != null)
            {
                MessageType mType = MessageType.None;
                // Only messages not meant for the log get a visible type: Error becomes
                // ErrorMessage, Cancel becomes WarningMessage and any other result becomes
                // StatusMessage1.
                if (!log)
                {
                    if (result == EventResult.Error) mType = MessageType.ErrorMessage;
                    else if (result == EventResult.Cancel) mType = MessageType.WarningMessage;
                    else mType = MessageType.StatusMessage1;
                }
                del(text, mType);
            }
        }


        protected override void ReportProgress(int percent, string text)
        {


        }


        protected override Calculation.Database.IDatabaseConnector Connector
        {
            get { return DataSchema.Instance.Connector; }
        }

        public void Import(string fileName, bool askUpdateMetadata, ObjectsIEManagerDelegate deleg)
        {

            // This must be set before Import1 runs, because Notify reads it during the import; it
            // stays set after the call returns.
            this.del = deleg;
            base.Import1(fileName, askUpdateMetadata);
        }
    }





}
