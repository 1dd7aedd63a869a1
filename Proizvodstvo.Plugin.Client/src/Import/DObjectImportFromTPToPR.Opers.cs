/*
 * Matches imported DObjects to existing operation rows and fills in fields on operation rows.
 * FindOper resolves the operation type from the object's Name, then filters the parent row's
 * operation links to that type and picks one by code, number or sibling position. SetOper and
 * SetIzdelieToOper then set the chosen row's fields. FindMaterialGroup finds or creates a material
 * group by code. operTypesDict and materialGroupDict are shared caches, so a type or group that
 * has been found is reused without another query.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Database.Service.Import;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        /// <summary>
        /// Returns null when no OperType has this Name, when the early exit below applies, or when
        /// no candidate operation matches.
        /// </summary>
        Row FindOper(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string descr = Convert.ToString(obj.GetValue("Name"));
            string nomer = Convert.ToString(obj.GetValue("NomerOper"));
            string codeGarvaren = Convert.ToString(obj.GetValue("CodeGARVAREN"));
            string code = Convert.ToString(obj.GetValue("Code"));

            // Set only when NomerOper is empty: it is obj's position among its parent's children
            // that have the same Name. For example, with siblings [A, obj, C] all named alike, it
            // is 1.
            int indexInList = -1;
            if (nomer == null || nomer == string.Empty)
            {
                List<DObject> parentChilds = obj.Parent.Childs.FindAll(x => object.Equals(x.GetValue("Name"), descr));
                indexInList = parentChilds.IndexOf(obj);
            }
            Row operType = null;

            // Only non-null results are cached, so an unknown name is queried again on every call.
            if (operTypesDict.ContainsKey(descr))
                operType = operTypesDict[descr] as Row;
            else
            {
                operType = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Regular, descr).LoadRows().First as Row;
                if (operType != null) operTypesDict[descr] = operType;
            }

            // This check comes after the type lookup, so the cache still fills when the method
            // returns here.
            if (!CreateTPNotZakaz && parentRow.ParentObjId == 0) return null; // Не создавать технологический процесс по множеству заказов

            if (operType != null)
            {
                Row findOper = null;

                ObjectBaseList opers = new ObjectBaseList();
                // If the parent row has the FromLinks flag, opers stays empty and the method
                // returns null.
                if (!parentRow.FlagExist(ObjectFlagsTemp.FromLinks))
                {
                    // Without preloaded links, the current Oper links are loaded from the
                    // database. Otherwise the supplied list is filtered instead. In both cases
                    // only operations whose OperType link equals this type's ObjectId are kept.
                    if (parentLinks == null)
                    {
                        LinkList links = DatabaseHelper.Connector.LoadLinks(parentRow.Id, parentRow.Chapter, new Guid[] { Part.GetChapter("Oper").ProductId }, 0, ObjectType.Regular, Service.IxsafenDateTime.MaxTime);
                        opers = new ObjectBaseList(links.ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                    }
                    else
                    {
                        opers = new ObjectBaseList(parentLinks.FindChapterLinks("Oper").ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                    }
                }

                // Match order is Code, then CodeGARVAREN, then NomerOper, then sibling position; each
                // step runs only when the earlier ones found nothing and its own value is
                // non-empty.
                if (opers.Count > 0)
                {
                    // ищем существующий техпроцесс
                    if (code != null && code != string.Empty)
                    {
                        findOper = opers.Find(x => ((dynamic)x).Code == code) as Row;
                    }
                    if (findOper == null && codeGarvaren != null && codeGarvaren != string.Empty)
                    {
                        findOper = opers.Find(x => ((dynamic)x).CodeGARVAREN == codeGarvaren) as Row;
                    }
                    if (findOper == null && nomer != null && nomer != string.Empty)
                    {
                        findOper = opers.Find(x => ((dynamic)x).NomerOper == nomer) as Row;
                    }
                    if (findOper == null)
                    {
                        // The positional fallback uses the sibling index from above as an index
                        // into the filtered list. With indexInList 1 but only one candidate,
                        // findOper stays null.
                        if (indexInList >= 0 && opers.Count > indexInList)
                        {
                            findOper = (opers[indexInList] as Row);
                        }
                    }
                }
                return findOper;
            }
            else
                return null;
        }
        /// <summary>
        /// The TechProcess is taken from the tag on the DObject's parent and is assigned only when
        /// present. ParentObjId is copied from the parent row, so the operation keeps the same
        /// owner.
        /// </summary>
        void SetOper(Row parent, Row row, DObject obj)
        {
            Row tp = obj.Parent.GetTag("TechProcess") as Row;
            if (tp != null)
            {
                ((dynamic)row).TechProcess = tp;
            }
            SetProperty(row, "CanUse", true, false);
            row.ParentObjId = parent.ParentObjId;
        }
        public void SetOperObject(Row parent, Row row, DObject obj)
        {
        }
        public bool CreateToolLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return true;
        }
        /// <summary>
        /// Links the operation row to its parent row through the Izdelie property.
        /// </summary>
        public void SetIzdelieToOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            SetProperty(row, "Izdelie", parentRow);
        }
        internal Row FindMaterialGroup(DObject obj)
        {
            // An empty or missing MaterialGroupCode returns null before any cache or database
            // lookup.
            string code = Convert.ToString(obj.GetValue("MaterialGroupCode"));
            if (string.IsNullOrEmpty(code))
                return null;
            if (materialGroupDict.ContainsKey(code))
                return materialGroupDict[code] as Row;

            // When no group has this code, a new one is created with Code and Name from the object
            // and saved immediately, so later calls find it in the cache.
            Row dep = Query.Create("SELECT * FROM MaterialGroup WHERE Code = ?", ObjectType.Regular, code).LoadRows().First as Row;
            if (dep == null)
            {
                dep = Part.GetChapter("MaterialGroup").CreateObject() as Row;
                SetProperty(dep, "Code", Convert.ToString(obj.GetValue("MaterialGroupCode")));
                SetProperty(dep, "Name", Convert.ToString(obj.GetValue("MaterialGroupName")));
                dep.Save();
            }
            if (dep != null)
                materialGroupDict[code] = dep;
            return dep;
        }

        /// <summary>
        /// Performs the same cached lookup as the start of FindOper and shares operTypesDict with
        /// it, so a type found by either method is reused by both.
        /// </summary>
        Row FindOperType(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string descr = Convert.ToString(obj.GetValue("Name"));

            if (operTypesDict.ContainsKey(descr))
                return operTypesDict[descr] as Row;
            else
            {
                Row operType = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Regular, descr).LoadRows().First as Row;
                if (operType != null) operTypesDict[descr] = operType;
                return operType;
            }
        }

    }
}
