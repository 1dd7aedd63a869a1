/*
 * Holds the planning state of a schedule: operation rows, virtual rows keyed by Guid, day-plan
 * documents and per-item lookup tables. Save writes these parts in a fixed order and saves the
 * content object row last. FindRow builds an index from operation to schedule row the first time
 * it is called. The FindVirtualRow lookups search one shared dictionary by Guid or ObjectId.
 * CreateVirtualRow builds an unsaved virtual row, and AddVirtualRow hands that row to its Row
 * overload.
 */
using Calculation;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using PartNamespace2;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin.Client.Shedule;
using Service;
using System;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {
        internal ShedulerData SD;
        public ShedulerOptions SO;
        public Dictionary<Guid, POperTime> virtualOperTimes = new Dictionary<Guid, POperTime>();
        private ObjectBaseList operRowsVirtual = new ObjectBaseList();
        private Dictionary<Guid, Row> operRowsVirtualDict = new Dictionary<Guid, Row>();
        /// <summary>
        /// Null means the index is not built yet; FindRow fills it on first use and then reuses it.
        /// </summary>
        Dictionary<Guid, Row> operRows = null;
        Dictionary<int, PZakaz> zakazsDict = new Dictionary<int, PZakaz>();
        Dictionary<Guid, PsheduleCountData> countDict = new Dictionary<Guid, PsheduleCountData>();
        ObjectBaseList docPlaneRows = new ObjectBaseList();
        ObjectBaseList docPlanes = new ObjectBaseList();
        internal Dictionary<Guid, Guid> izdPartiaDict = new Dictionary<Guid, Guid>();
        internal List<PIzdelie> docizdelia = new List<PIzdelie>();
        internal Dictionary<Guid, int> countDict1 = new Dictionary<Guid, int>();
        internal Dictionary<Guid, int> itemIndexDict = new Dictionary<Guid, int>();
        internal Dictionary<Guid, int> prioritetDict = new Dictionary<Guid, int>();
        internal Dictionary<Guid, DateTime> startAfterDict = new Dictionary<Guid, DateTime>();
        Dictionary<Guid, Row> childRowsDict = new Dictionary<Guid, Row>();
        Row dummyDocPlane = null;
        ContentObjectRow contentObjectRow = null;
        public PShedulle ( IElementWithProperties elem ):base(elem )
        {
            
        }

        public void Save()
        {
            SaveOperTimes();
            SaveVirtualRows();
            SaveOptions();
            SaveDocPlanes();
            // The content object row is saved only after the options, virtual rows and day plans.
            SD.DBCache.ContentObjectRow.Save();
        }
        public void SaveDocPlanes()
        {
            var form = FormManager.Instance.GetFormByName("Form.DocDayPlane");
            foreach ( Row row in DocPlanes )
            {
                // Read before Save so the later check reflects whether the row was new before this
                // pass.
                var isNew = row.FlagExist( ObjectFlags.UnSaved );

                var saved = row.Save( );
                foreach ( Row childRow in row.ChildRows )
                {
                    var cSaved = childRow.Save();
                    // OR keeps saved true once any child save succeeds, so one changed child is
                    // enough to trigger the re-save below.
                    saved = saved || cSaved;
                }
                foreach( Row childRow in row.DeletedObjects)
                {
                    // Only entries still marked Deleted are removed; their result also counts
                    // toward saved.
                    if ( childRow.Deleted ) 
                        saved |= childRow.Delete();
                }
                // Clearing the list keeps the next save from deleting the same children again.
                row.ClearDeleted();
                if ( saved)
                {
                    // Only rows that existed before get BeforeSave and a second Save; new rows
                    // keep the result of their first Save.
                    if ( !isNew)
                    {
                        ((dynamic)row).BeforeSave();
                        row.Save();
                    }
                }
                // Reset whether or not anything was saved.
                row.IsChanged = false;
            }
        }
        public Row FindRow ( Row oper )
        {
            if ( operRows == null )
            {
                operRows = new Dictionary<Guid, Row>();
                foreach ( var r in Row.ChildRows )
                {
                    var rr = (IElementWithProperties) r;
                    // Keyed by the Oper link, so if two child rows share an operation, the later
                    // one replaces the earlier.
                    operRows[ rr.GetLinkValue( "Oper" ) ] = rr as Row;
                }
            }
            // A null oper returns null, but the index is still built first.
            if ( oper != null )
            {
                Row result = null;
                if ( operRows.TryGetValue ( oper.ObjectId, out result) )
                    return result;
            }
            return null;
        }
        public ScheduleVirtualRow FindVirtualRow ( Guid guid )
        {
            if ( operRowsVirtualDict != null )
            {
                Row r = null;
                if ( operRowsVirtualDict.TryGetValue( guid, out r ) )
                    return r as ScheduleVirtualRow; 
            }
            return null;
        }
        public ScheduleVirtualRow FindVirtualRowByOper ( Row oper )
        {
            if ( operRowsVirtualDict != null)
            {
                Row r = null;
                // oper must be non-null, because its ObjectId is read without a check.
                if ( operRowsVirtualDict.TryGetValue ( oper.ObjectId, out r ))
                    return r as ScheduleVirtualRow;
            }
            return null;
        }
        public ScheduleVirtualRow FindVirtualRowByPartia ( Row partia )
        {
            if ( operRowsVirtualDict != null )
            {
                Row r = null;
                if ( operRowsVirtualDict.TryGetValue( partia.ObjectId, out r ) )
                    return r as ScheduleVirtualRow;
            }
            return null;
        }
        public ScheduleVirtualRow CreateVirtualRow ( Row partia, Row oper )
        {
            dynamic result = Documents.ScheduleVirtualRow.CreateObject() as Row;
            result.SetFlag(ObjectFlags.UnSaved );
            if ( oper != null)
            {
                result.Oper = oper;
                result.IzdPartia = result.Oper.IzdPartia;
                result.Izdelie = result.IzdPartia.Izdelie;
            }
            else
            {
                result.IzdPartia = partia;
                result.Izdelie = result.IzdPartia.Izdelie;
            }
            // The new row is not yet in operRowsVirtualDict, so the Find methods cannot return it
            // until it is added.
            return result;    
        }
        public ScheduleVirtualRow AddVirtualRow ( Row partia, Row oper)
        {
            Row row = CreateVirtualRow(partia, oper);
            return AddVirtualRow(row);
        }
    }
}
