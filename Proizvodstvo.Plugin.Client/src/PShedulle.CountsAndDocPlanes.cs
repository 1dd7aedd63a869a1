/*
 * Holds the schedule's per-object lookups (counts, priorities, indices, date limits, batch links)
 * and loads the day-plan documents and rows tied to the schedule row. Load1 collects orders from
 * the child rows, gets schedule data from the scheduler, builds the content object, then loads doc
 * planes, virtual rows, calculated data and operation times in that order. Several getters check a
 * virtual row first and fall back to a dictionary, returning -1, Guid.Empty or a minimum date when
 * nothing matches. ReloadObjects merges day-plan objects reported by a database event, then passes
 * the event on to the content object.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using PartNamespace2;
using Service;
using Controls;
using Calculation;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin.Client.Shedule;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {

        /// <summary>
        /// Overwrites any earlier entry for the same guid; GetCount reads this entry only when no
        /// virtual row supplies a nonnegative Kolvo.
        /// </summary>
        internal void SetCount(Guid guid, PsheduleCountData count)
        {
            countDict[guid] = count;
        }

        public int GetCount(Guid objectId)
        {
            // A virtual row's Kolvo wins over countDict, and a negative Kolvo falls through: Kolvo
            // 5 returns 5, while Kolvo -1 with a stored count of 3 returns 3, and with neither the
            // result is -1.
            var vr = FindVirtualRow(objectId);
            if (vr != null && (double)vr.Kolvo >= 0)
            {
                // The cast to int drops any fractional part of Kolvo.
                return (int)vr.Kolvo;
            }
            PsheduleCountData c = null;
            if (countDict.TryGetValue(objectId, out c))
            {
                return c.Count;
            }


            return -1;
        }

        public Row DummyDocPlane
        {
            get
            {
                // Built on first access and then reused, so every caller shares one placeholder
                // plan.
                if (dummyDocPlane == null)
                {
                    dummyDocPlane = Part.GetChapter("DocDayPlane").CreateObject() as Row;
                    dummyDocPlane.IsNew = false;
                    // The placeholder is marked temporary, not new, with Id 0, and is linked to
                    // this schedule's Row both as Document and as Shedule.
                    dummyDocPlane.SetFlag(ObjectFlags.Temp);
                    dummyDocPlane.Id = 0;
                    dummyDocPlane.Document = Row;
                    ((dynamic)dummyDocPlane).Shedule = Row;
                }
                return dummyDocPlane;
            }
        }

        public ObjectBaseList DocPlaneRows
        {
            get { return docPlaneRows; }
            set { docPlaneRows = value; }
        }
        public ObjectBaseList DocPlanes
        {
            get { return docPlanes; }
            set { docPlanes = value; }
        }

        public bool IsVirtual
        {
            get
            {
                // A schedule with no Podrazd, or whose row belongs to this specific chapter, is
                // virtual, and LoadDocPlanes skips it.
                return Podrazd == null || Row.ChapterId == new Guid("{c6e40587-f6eb-448f-9394-d78d66159e02}");
                
            }
        }

        public void LoadDocPlanes()
        {
            if (IsVirtual)
                return;

            // Both lists are replaced on each call, so calling again drops earlier plans instead
            // of adding duplicates.
            DocPlanes = new ObjectBaseList();
            DocPlaneRows = new ObjectBaseList();
            var l = Query.Create("SELECT * FROM DocDayPlane WHERE Shedule = ?", ObjectType.Normal, Row.ObjectId).LoadRows();


            // The placeholder is added after the queried plans, so the list holds at least one
            // plan even when the query finds none.
            l.Add(DummyDocPlane);

            foreach (Row d in l)
            {
                AddDocPlane(d);

           }

            // Plan rows are selected by DocumentId equal to the schedule row's ObjectId, not by
            // plan Id.
            var l1 = Query.Create("SELECT * FROM DocDayPlane_Row WHERE DocumentId = ?", ObjectType.Normal, Row.ObjectId).LoadRows();
            foreach (Row d in l1)
            {
                AddDocPlaneRow(d, false, false);
            }
        }


        public Dictionary<Guid, Row> ChildRowsDict
        {
            get { return childRowsDict; }
            set { childRowsDict = value; }
        }

        public void Load1(Sheduler s)
        {
            ObjectBaseList zakazs = new ObjectBaseList();

            // Each order is taken once, checked by its link id; a null order is skipped, and an
            // inactive one is kept only when SO.CalcNotActiveZakaz is set.
            foreach (DBObject pu in Row.ChildRows)
            {
                Guid zakazId = (pu as IElementWithProperties).GetLinkValue("Zakaz");
                if (zakazs.FindByObjectId(zakazId) == null)
                {
                    dynamic o = ((dynamic)pu).Zakaz;
                    if (o != null)
                    {
                        if (o.Active || SO.CalcNotActiveZakaz)
                            zakazs.Add(o);
                    }

                }

            }

            // Row.Tag is set before GetZakazs and set again if the content object swaps in a
            // different base row.
            Row.Tag = this;
            SD = s.GetZakazs(true, true, SO.StartDate, IxsafenDateTime.MaxTime, zakazs, Row);
            SD.PSchedule = this;

            // When LoadObject returns a content object built on another base row, that row becomes
            // Element.
            ContentObjectRow = ProizvodstvoHandler.Instance.LoadObject(SD.DBCache.ContentObjectRow, Row, SD.DBCache, IxsafenDateTime.MaxTime, true, false);

            if (ContentObjectRow.BaseRow != Row)
            {
                  Element = ContentObjectRow.BaseRow;
                  Row.Tag = this;
            }
                


            ContentObjectRow.AddAllRows(Row, false, true);

            // Cached child rows are skipped; the schedule row itself was added just above.
            foreach (Row r in Row.ChildRows)
            {
                if (!r.Cached)
                {
                    ContentObjectRow.AddAllRows(r,false, true);
                }
            }



            // CalculateData and LoadOperTimes run only after the doc planes and virtual rows are
            // loaded.
            LoadDocPlanes();

            LoadVirtualRows();

            CalculateData();
            LoadOperTimes();
        }

        public void SetCount1(Guid guid, int count)
        {
            // Overwrites any earlier entry; every GetCount1 overload looks the value up by the
            // object's Row.ObjectId.
            countDict1[guid] = count;
        }

        public int GetCount1(POper oper)
        {
            // A stored -1 and a missing entry give the same result.
            int c = -1;
            if (countDict1.TryGetValue(oper.Row.ObjectId, out c))
                return c;
            return -1;
        }

        public int GetCount1(PIzdPartia partia)
        {
            int c  = -1;
            if(countDict1.TryGetValue(partia.Row.ObjectId, out c))
                return c;
            return -1;
        }
        public int GetCount1(Row row)
        {
            int c = -1;
            if (countDict1.TryGetValue(row.ObjectId, out c))
                return c;
            return -1;
        }


        public Guid GetPartia(Guid izdGuid)
        {
            // Guid.Empty means no batch is recorded for this item.
            if (izdPartiaDict.ContainsKey(izdGuid))
            {
                return izdPartiaDict[izdGuid];
            }
                
            return Guid.Empty;
        }

        public int GetPrioritet(Guid guid)
        {

            var vr = FindVirtualRow(guid);

            // A virtual row with a nonempty Prioretet is converted by GetRealPrioretet; otherwise
            // prioritetDict is used, and -1 means no priority is known.
            if(vr!=null && vr.Prioretet != "")
            {
                return ProizvodstvoHandler.GetRealPrioretet(vr.Prioretet);
            }
            int c = -1;
            if (prioritetDict.TryGetValue(guid, out c))
                return c;
            return -1;
        }


        public int GetIndex(Row row)
        {
            // -1 means the row has no index entry.
            int c = -1;
            if (itemIndexDict.TryGetValue(row.ObjectId, out c))
                return c;
            return -1;
        }


        /// <summary>
        /// A limit applies only when the virtual row marks that property as editable by users;
        /// otherwise IxsafenDateTime.MinValue means no limit.
        /// </summary>
        public DateTime GetEndBefore(Guid guid)
        {

            Row vr = FindVirtualRow(guid);
            if (vr != null && vr.PropertyFlagExist("EndBefore", PropertyFlags.EditForUsers))
            {
                return ((dynamic)vr).EndBefore;
            }

            return IxsafenDateTime.MinValue;
        }

        /// <summary>
        /// Follows the same rule as GetEndBefore: only an EndAfter value editable by users counts
        /// as a limit.
        /// </summary>
        public DateTime GetEndAfter(Guid guid)
        {

            Row vr = FindVirtualRow(guid);
            if (vr != null && vr.PropertyFlagExist("EndAfter", PropertyFlags.EditForUsers))
            {
                return ((dynamic)vr).EndAfter;
            }

            return IxsafenDateTime.MinValue;
        }

        /// <summary>
        /// Follows the same rule as GetEndBefore for the StartBefore property.
        /// </summary>
        public DateTime GetStartBefore(Guid guid)
        {

            Row vr = FindVirtualRow(guid);
            if (vr != null && vr.PropertyFlagExist("StartBefore", PropertyFlags.EditForUsers))
            {
                return ((dynamic)vr).StartBefore;
            }

            return IxsafenDateTime.MinValue;
        }



        /// <summary>
        /// Unlike the other three date getters, this one falls back to startAfterDict when the
        /// virtual row gives no editable value.
        /// </summary>
        public DateTime GetStartAfter(Guid guid)
        {

            Row vr = FindVirtualRow(guid);
            if (vr != null && vr.PropertyFlagExist("StartAfter", PropertyFlags.EditForUsers))
            {
                return ((dynamic)vr).StartAfter;
            }


            DateTime c = IxsafenDateTime.MinValue;
            if (startAfterDict.TryGetValue(guid, out c))
                return c;
            return c;
        }


        /// <summary>
        /// Only updates to DocDayPlane_Row objects and inserts or updates of DocDayPlane objects
        /// are merged, and only items not already held are added, as clones. The return value comes
        /// from ContentObjectRow.ReloadObjects, which receives every event.
        /// </summary>
        public bool ReloadObjects(AfterDBObjectActionEventArgs e)
        {
            foreach (var oa in e.Objects)
            {
                if (oa.Object is Row)
                {
                    var row = oa.Object as Row;
                    if (row is DocDayPlane_Row)
                    {
                        if (oa.Action == DBObjectAction.Update)                        
                        {
                            if (!row.Deleted)
                            {
                                // A plan row belongs to this schedule when its DocumentID equals
                                // the schedule row's ObjectId.
                                if (row.DocumentID == Row.ObjectId)
                                {
                                    var existRow = FindDocDayPlaneRow(row.ObjectId);
                                    if (existRow == null)
                                    AddDocPlaneRow(row.Clone(false, false) as Row, true, true);
                                }
                                var r = FindDocDayPlaneRow(row.ObjectId);
                            }
                        }
                    }
                    if (row is DocDayPlane)
                    {
                        if (oa.Action == DBObjectAction.InsertWithId || oa.Action == DBObjectAction.Update)
                        {
                            // A plan belongs to this schedule when its Shedule link equals this
                            // schedule's Row; existing plans are matched by Id.
                            if (((dynamic)row).Shedule == Row)
                            {
                                var existRow = FindDocDayPlane(row.Id);
                                if (existRow == null)                                
                                    AddDocPlane(row.Clone(false, false) as Row);
                            }
                        }
                    }
                }
            }
            return ContentObjectRow.ReloadObjects(e);
        }



    }
}
