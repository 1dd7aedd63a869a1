/*
 * These members are per-object callbacks for an import of XML data into database rows, built on
 * DObjectImportBase. They decide whether a change is recorded, whether a link is kept or created,
 * and find or create matching operation, operation type and material group rows. The dictionaries
 * operTypesDict and materialGroupDict are shared by FindOper, FindOperType and FindMaterialGroup,
 * so one call's lookup spares later calls the query. Most link callbacks only look at the imported
 * object's values and the link's child chapter.
 */
using System;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Service;
using Calculation.Database.Service;
using Proizvodstvo.ObjectTypes;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Загрузка ТП в формате xml, тэгами в формате тэгов 1С
    /// </summary>
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        /// <summary>
        /// A change goes to the base method only if the row's parent Zakaz, found in zakazs by
        /// ParentObjId, has Created set, or if the row is itself a Created Zakaz. In every other
        /// case the result is false, so changes under orders without Created set are not recorded.
        /// </summary>
        public override bool SetImportChanged(DBObject obj, Link link, string propName = null)
        {
            var row = obj as Calculation.Database.Row;
            // A Link is turned into its Row, so link changes pass the same order check as row
            // changes.
            if (obj is Link)
                row = (obj as Calculation.Database.Link).Row as Calculation.Database.Row;

            // A ParentObjId of zero means there is no parent order, so the zakazs lookup is
            // skipped.
            if (row != null && row.ParentObjId != 0)
            {
                dynamic parentZakaz = zakazs.FindById(row.ParentObjId); //1С
                if (parentZakaz != null && (parentZakaz as Zakaz).Created)
                    return base.SetImportChanged(obj, link, propName);
            }

            // A top-level Zakaz has no parent to look up, so its own Created flag decides.
            if (row is Zakaz) 
                if ((row as Zakaz).Created)
                    return base.SetImportChanged(obj, link, propName);

            return false;
        }

        /// <summary>
        /// Refuses an order whose imported object has no children and prints an error. The parent
        /// and row arguments are not read.
        /// </summary>
        private bool CanUpdateZakaz(Row parent, Row row, DObject obj)
        {
            var res = obj.Childs.Count > 0;
            if (!res)
                API.PrintError("Заказ пустой");
            return res;
        }

        /// <summary>
        /// Returns false when the parent's UpdateIzdelie value converts to true, and null
        /// otherwise. It never returns true.
        /// </summary>
        private bool? RemoveZakazLink1(Link lnk, DObject parent, DObject child)
        {
            // Convert.ToBoolean gives false for a null value, so a missing UpdateIzdelie leads to
            // null.
            var flag = Convert.ToBoolean(parent.GetValue("UpdateIzdelie"));
            if (flag)
                return false;
            return null;
        }

        private bool? RemoveOperLink1(Link lnk, DObject parent, DObject child)
        {
            // Only links whose child chapter is RabMestoNorma get false. Any other chapter gets
            // null.
            if (lnk.ChildChapter.Type == "RabMestoNorma")
                return false;
            return null;
        }
        
        private bool? RemoveIzdelieLink1(Link lnk, DObject parent, DObject child)
        {
            // False comes back only when a NotCheckTP value is found, converts to true, and the
            // link's child chapter is Oper. Every other path returns null.
            var getMode = parent.FindValueInParents("NotCheckTP");
            if (getMode != null)
            {
                var flag = Convert.ToBoolean(getMode.GetValue("NotCheckTP"));
                if (flag)
                {
                    if (lnk.ChildChapter.Type == "Oper")
                        return false;
                }
            }
            return null;
        }

        public bool RemoveOperLink(Link lnk, DObject obj)
        {
            // The link whose Id equals EmptyNormaId is never passed to RemoveLink. For example,
            // with EmptyNormaId 42, link 42 gives false and link 43 goes to RemoveLink. A missing
            // value converts to 0.
            var id = Convert.ToInt32(obj.GetValue("EmptyNormaId"));
            if (lnk.Id == id)
                return false;

            return RemoveLink(lnk, obj);
        }

        public bool CreateOperLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // A new link is asked for only for Tool rows, and only when no Tool link has a child
            // row id equal to row.ProductId. Rows of any other type always get false.
            if (row.ChapterElement.Type == "Tool")
            {
                var resLinks = links.FindChapterLinks("Tool").FindByChildRowId(row.ProductId);
                return resLinks.Count == 0;
            }

            return false;
        }

        private Link FindOperLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Tool")
            {
                // Looks up the Tool link by row.ObjectId, and returns null for rows of other
                // types.
                return links.FindChapterLinks("Tool").FindByChildRowId(row.ObjectId).First as Link;
            }

            return null;
        }

        /// <summary>
        /// Найти операцию изделия по типу операции: по коду, коду ИПС, номеру или по порядку
        /// </summary>
        private Row FindOper(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string descr = Convert.ToString(obj.GetValue("Name")); //1С
            string nomer = Convert.ToString(obj.GetValue("NomerOper")); //База приборов
            string codeGarvaren = Convert.ToString(obj.GetValue("CodeGARVAREN")); //База приборов
            string code = Convert.ToString(obj.GetValue("Code")); //1С

            var index = -1;
            // The position fallback is computed only when NomerOper is empty. It is obj's place
            // among the parent's children with the same Name, so the third child with that name
            // gives index 2.
            if (nomer == null || nomer == string.Empty)
            {
                var siblings = obj.Parent.Childs.FindAll(x => Convert.ToString(x.GetValue("Name")) == descr);
                index = siblings.IndexOf(obj);
            }

            Row operType = null;
            // Only found rows are cached, so a Name with no OperType row is queried again on every
            // call.
            if (operTypesDict.ContainsKey(descr))
                operType = operTypesDict[descr] as Row;
            else 
            {
                operType = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Common, descr).LoadRows().First as Row;

                if (operType != null)
                    operTypesDict[descr] = operType;
            }

            //если заказ, то технологический процесс создавать ненужно
            if (!CreateTPNotZakaz && parentRow.ParentObjId == 0)
                return null;

            if (operType != null)
            {
                Row res = null;


                var lnks1 = new ObjectBaseList();
                // When parentRow has the Link temp flag, lnks1 stays empty and the result is null.
                // Otherwise the candidates are the parent's Oper links whose OperType link equals
                // operType.ObjectId.
                if (!parentRow.FlagExist(ObjectFlagsTemp.Link))
                {
                    if (parentLinks == null)
                    {
                        // With no parentLinks supplied, only the parent's Oper-chapter links are
                        // loaded from the database.
                        var lnks = Calculation.Database.DatabaseHelper.Connector.LoadLinks(parentRow.Id, parentRow.Chapter, new Guid[] { Part.GetChapter("Oper").ProductId },
                            0, ObjectType.Common, IxsafenDateTime.MaxTime);


                        lnks1 = new ObjectBaseList(lnks.ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                    }
                    else 
                    {
                        lnks1 = new ObjectBaseList(parentLinks.FindChapterLinks("Oper").ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                    }
                }
                // Match priority is code, then CodeGARVAREN, then operation number, then position among
                // same-named siblings. Each step runs only if the earlier ones found nothing and
                // its key is not empty.
                if (lnks1.Count > 0)
                {
                    if ((code != null) && (code != string.Empty))
                        res = lnks1.Find(x => ((dynamic)x).Code == code) as Row; //по коду

                    if ((res == null) && (codeGarvaren != null) && (codeGarvaren != string.Empty))
                        res = lnks1.Find(x => ((dynamic)x).CodeGARVAREN == codeGarvaren) as Row; //по коду

                    if ((res == null) && (nomer != null) && (nomer != string.Empty))
                        res = lnks1.Find(x => ((dynamic)x).NomerOper == nomer) as Row; //по номеру

                    if (res == null)
                    {
                        // The position match depends on the candidate order. An index of 2 with
                        // only two candidates finds nothing and leaves res null.
                        if (index >= 0 && lnks1.Count > index)
                        {
                            res = lnks1[index] as Row; //по порядку
                        }
                    }
                }
                
                return res;
            }

            return null;
        }

        /// <summary>
        /// Установить свойства создаваемой в спр. операции
        /// </summary>
        private void SetOper(Row parent, Row row, DObject obj)
        {
            // The TechProcess tag is read from obj's parent and assigned only when it is a Row.
            var tp = obj.Parent.GetTag("TechProcess") as Row;
            if (tp != null)
                ((dynamic)row).TechProcess = tp;

            // The operation also takes its order from the parent row's ParentObjId on the next
            // line.
            SetProperty(row, "CanUse", true, false);
            //заказ
            row.ParentObjId = parent.ParentObjId;
        }

        public void SetOperObject(Row parent, Row row, DObject obj)
        {
        }

        //атрибут должен лежать в процессе
        public bool CreateToolLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // Always returns true, whatever links already exist.
            return true;
        }

        public void SetIzdelieToOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            // Points the operation's Izdelie property at the parent row.
            SetProperty(row, "Izdelie", parentRow, false);
        }

        /// <summary>
        /// Looks up by MaterialGroupCode, first in materialGroupDict and then in the database. If
        /// neither has it, a new MaterialGroup row is created with the code and MaterialGroupName,
        /// saved and cached. An empty code returns null without touching the cache.
        /// </summary>
        internal Row FindMaterialGroup(DObject obj)
        {
            string code = Convert.ToString(obj.GetValue("MaterialGroupCode"));
            if (String.IsNullOrEmpty(code))
                return null;
            if (materialGroupDict.ContainsKey(code))
                return materialGroupDict[code] as Row;

            var res = Query.Create("SELECT * FROM MaterialGroup WHERE Code = ?", ObjectType.Common, code).LoadRows().First as Row;
            if (res == null)
            {
                res = CreateObject(Part.GetChapter("MaterialGroup"));
                SetProperty(res, "Code", Convert.ToString(obj.GetValue("MaterialGroupCode")), false);
                SetProperty(res, "Name", Convert.ToString(obj.GetValue("MaterialGroupName")), false);
                res.Save(false);
            }

            if (res != null)
                materialGroupDict[code] = res;

            return res;
        }

        /// <summary>
        /// Does the same Name lookup as the first part of FindOper, but without the link search.
        /// Because both share operTypesDict, whichever call runs first fills the cache for the
        /// other.
        /// </summary>
        private Row FindOperType(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string descr = Convert.ToString(obj.GetValue("Name"));
            if (operTypesDict.ContainsKey(descr))
                return operTypesDict[descr] as Row;

            var res = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Common, descr).LoadRows().First as Row;
            if (res != null)
                operTypesDict[descr] = res;
            return res;
        }
    }
}
