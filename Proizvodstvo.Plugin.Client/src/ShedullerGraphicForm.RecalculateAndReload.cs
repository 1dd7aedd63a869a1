/*
 * Brings the scheduler form up to date with database changes made since the previous refresh and
 * then reruns the scheduling. ReloadData gathers edited work-time links, the rows they point to,
 * the horizontal planner's day-plan rows and removed work-time rows into one change list. It
 * passes that list to UpdateStructure and moves lastUpdateTime forward. Recalculate runs
 * ReloadData first, so scheduling works on the refreshed data. GetAllOperTimes reads the form's
 * cache, and OpenEditor docks an editor bound to this form.
 */
using Calculation;
using Calculation.Controls;
using Calculation.Service;
using Calculation.Controls.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using Alneza;
using Proizvodstvo.Plugin.Client.Shedule;
using Proizvodstvo.Plugin.Editor;
using Proizvodstvo.Plugin.Server;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Control = System.Windows.Forms.Control;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow,  ICustomCreateReports, ICustomCreateDocuments
    {
        /// <summary>
        /// Reloads first, then builds a Sheduler over sd and so and schedules this form.
        /// </summary>
        public void Recalculate()
        {
            ReloadData();
            LockUpdateStructure();

            try
            {
                
            }
            finally
            {
                UnLockUpdateStructure(false);
            }
            try
            {                
                Sheduler p = new Sheduler(this.sd, this.so);
                p.Shedule(this,false);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Only changes newer than lastUpdateTime are queried, so each call handles just the delta
        /// since the previous refresh.
        /// </summary>
        public void ReloadData()
        {
            var refreshStartTime = DateTime.Now;
            var operTimes = Query.CreateNormal("SELECT * FROM Oper.OperTime WHERE Objects.ChangedTime > ?", lastUpdateTime).LoadLinks();
        
            // Starts empty, so when the deleted-rows connection is absent or its query fails, no
            // Remove actions are produced.
            ObjectBaseList removedOperTimes = new ObjectBaseList();

            try
            {
                // Загружаем удаленные записи
                if (DatabaseHelper.Connector.ConnectedDeleted)
                    removedOperTimes = Query.Create("SELECT * FROM OperTime WHERE ChangedTime > ?", ObjectType.BaseRow, lastUpdateTime).LoadRows();
            }
            catch (Exception ex)
            {
                // The failure is only logged; the refresh still applies the edits it found.
                LogManager.Add(ex);
            }

            var changedObjects = new DBObjectActionObjectList();

            // Each changed work time adds two Edit actions: one for the link itself and one for
            // its child row.
            foreach (DBObject ot in operTimes)
            {
                changedObjects.Add(new DBObjectActionObject(ot, DBObjectAction.Edit));
                changedObjects.Add(new DBObjectActionObject(((BaseLink)(ot as Link)).ChildRow, DBObjectAction.Edit)); // Всегда обновляем документ, работа которого изменилась
            }

            // Если есть горизонтальный планировщик, то обновляем его ручные периоды работ
            if (sd.PSchedule != null)
            {
                // Only rows of the planner's own document are taken.
                var flowPlanesRows = Query.Create("SELECT * FROM DocDayPlane_Row WHERE ChangedTime > ? AND DocumentID = ?", ObjectType.Row, lastUpdateTime, sd.PSchedule.Row.ObjectId).LoadRows();

                foreach (DBObject ot in flowPlanesRows)
                {
                    changedObjects.Add(new DBObjectActionObject(ot, DBObjectAction.Edit));
                }
            }

            foreach (DBObject ot in removedOperTimes)
            {
                changedObjects.Add(new DBObjectActionObject(ot, DBObjectAction.Remove));
            }

            // The timestamp is taken before the queries, so rows changed while they ran are
            // picked up by the next refresh.
            lastUpdateTime = refreshStartTime;

            // With nothing changed, UpdateStructure is skipped entirely.
            if (changedObjects.Count > 0)
                UpdateStructure(changedObjects, true, true);
        }

        private Dictionary<Guid, DBObject> GetAllOperTimes()
        {
            // Keeps cached rows of chapter type "OperTime" that are not flagged removed and have a
            // non-null Oper. ToDictionary throws if two of them share an ObjectId.
            return sd.DBCache.Objects.Values.Where(x => x is Row && (x as Row).ChapterElement.Type == "OperTime" && !(x as Row).FlagExist(ObjectFlags.Removed) && ((dynamic)x).Oper != null).ToDictionary(x => x.ObjectId);
        }

        void OpenEditor(ContentObjectRow row,Row r)
        {
            // The editor cannot save and runs in cached mode; the row is selected only after
            // docking.
            PEditorForm fr = new PEditorForm(ServiceManager.Instance.MainForm, row, row.CreationTime, true, false);
            fr.ShedullerGraphicForm = this;
            fr.DisableSave = true;
            fr.CachedMode = true;
            (ServiceManager.Instance.MainForm as MainForm).AddDockControl(fr, DockState.Top);
            fr.SelectedRow = r;
        }
    }
}
