/*
 * Finds the workstation rows (RabMesto) for imported operations and writes the norm row
 * (RabMestoNorma) that ties an operation to its workstation. It also holds several small hooks
 * that decide how links are removed, created or matched during import. FindRabMesto first checks
 * the shared rabMestoDict cache, keyed by both code and name, and then runs database queries that
 * get looser at each step; each step's result is cached there. SetRabMesto fills a workstation row
 * that is still blank, prunes the operation's existing norm links and writes time norms into one
 * chosen or new norm. Both methods do nothing unless CreateTPNotZakaz is set or the parent row has
 * a nonzero ParentObjId.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Proizvodstvo.ObjectTypes;
using Calculation.Interfaces;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        /// <summary>
        /// Search order: cache by code, cache by name, active rows by code, active rows by name,
        /// RabMestoName links by code, then rows by code with no Active filter. Any step that
        /// yields a row stops the search.
        /// </summary>
        Row FindRabMesto(Calculation.Service.DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            if (CreateTPNotZakaz || parentRow.ParentObjId != 0)
            {
                var name = Convert.ToString(obj.GetValue("Name"));
                var code = Convert.ToString(obj.GetValue("Code"));

                // Codes and names share one dictionary, so a code key is tried before a name key
                // for the same object.
                if (rabMestoDict.ContainsKey(code))
                    return rabMestoDict[code] as Row;
                if (rabMestoDict.ContainsKey(name))
                    return rabMestoDict[name] as Row;

                var ll = Query.Create("SELECT * FROM RabMesto WHERE Code = ? AND Active = ?", ObjectType.User, code, true).LoadRows();
                // Ascending Id makes the oldest row the default pick. The two loops below can
                // replace it.
                ll.Sort((x, y) => x.Id.CompareTo(y.Id));
                Row rab_mesto = ll.First as Row;
                foreach (Row row2 in ll)
                {
                    if (row2.FlagExist(ObjectFlags.Wide))
                    {
                        rab_mesto = row2;
                        break;
                    }
                }
                // This loop runs after the Wide loop, so a MainRabMesto row wins over a Wide one.
                // For example, ids 5 (plain), 7 (Wide) and 9 (MainRabMesto) give 9, while 5 and 7
                // alone give 7.
                foreach (Row row2 in ll)
                {
                    if (((dynamic)row2).MainRabMesto)
                    {
                        rab_mesto = row2;
                        break;
                    }
                }
                if (rab_mesto != null)
                {
                    // The found row takes the imported Name, Code and IsStoron and is marked
                    // MainRabMesto, so later lookups prefer it.
                    SetProperty(rab_mesto, "Name", obj.GetValue("Name"), false);
                    SetProperty(rab_mesto, "Code", obj.GetValue("Code"), false);
                    SetProperty(rab_mesto, "IsStoron", obj.GetValue("IsStoron"), false);
                    SetProperty(rab_mesto, "MainRabMesto", true, false);
                    rabMestoDict[code] = rab_mesto;
                }

                if (rab_mesto == null)
                {
                    // Same selection as above, matched by name, and the result is cached under the
                    // name instead of the code.
                    ll = Query.Create("SELECT * FROM RabMesto WHERE Name = ? AND Active = ?", ObjectType.User, name, true).LoadRows();
                    ll.Sort((x, y) => x.Id.CompareTo(y.Id));
                    rab_mesto = ll.First as Row;
                    foreach (Row row2 in ll)
                    {
                        if (row2.FlagExist(ObjectFlags.Wide))
                        {
                            rab_mesto = row2;
                            break;
                        }
                    }
                    foreach (Row row2 in ll)
                    {
                        if (((dynamic)row2).MainRabMesto)
                        {
                            rab_mesto = row2;
                            break;
                        }
                    }
                    if (rab_mesto != null)
                    {
                        SetProperty(rab_mesto, "Name", obj.GetValue("Name"), false);
                        SetProperty(rab_mesto, "Code", obj.GetValue("Code"), false);
                        SetProperty(rab_mesto, "IsStoron", obj.GetValue("IsStoron"), false);
                        SetProperty(rab_mesto, "MainRabMesto", true, false);
                        rabMestoDict[name] = rab_mesto;
                    }
                }

                if (rab_mesto == null)
                {
                    // Each linked RabMesto is loaded by link.RowId and the first one flagged
                    // MainRabMesto is taken. Unlike the earlier steps, its properties are not
                    // overwritten.
                    var q = Query.Create("SELECT * FROM RabMesto.RabMestoName WHERE Code = ?", ObjectType.User, code, true);
                    q.LoadParents = true;
                    q.LoadChilds = true;
                    var l = q.LoadLinks();
                    foreach (Link link in l)
                    {
                        var r = Objects.RabMesto.LoadObject(link.RowId, true) as Row;
                        if (r != null)
                        {
                            if (((dynamic)r).MainRabMesto)
                            {
                                rab_mesto = r;
                                break;
                            }
                        }
                    }
                    if (rab_mesto != null)
                        rabMestoDict[code] = rab_mesto;
                }

                if (rab_mesto == null)
                {
                    // Last resort with no Active filter. A hit is cached and reported as a warning
                    // that an inactive workstation is used, and its properties are left unchanged.
                    ll = Query.Create("SELECT * FROM RabMesto WHERE Code = ?", ObjectType.User, code).LoadRows();
                    ll.Sort((x, y) => x.Id.CompareTo(y.Id));
                    rab_mesto = ll.First as Row;
                    foreach (Row row2 in ll)
                    {
                        if (row2.FlagExist(ObjectFlags.Wide))
                        {
                            rab_mesto = row2;
                            break;
                        }
                    }
                    foreach (Row row2 in ll)
                    {
                        if (((dynamic)row2).MainRabMesto)
                        {
                            rab_mesto = row2;
                            break;
                        }
                    }
                    if (rab_mesto != null)
                    {
                        rabMestoDict[code] = rab_mesto;
                        API.PrintOutput(
                            new ImportEvent(
                                $"Рабочее место '{rab_mesto.ToString()}' не найдено активное, используем неактивное",
                                EventResult.Warning));
                    }
                }

                return rab_mesto;
            }

            return null;
        }

        /// <summary>
        /// Fills a blank workstation row, keeps or creates one norm under the operation row parent,
        /// copies the times into it and links new norms with the Calculate flag.
        /// </summary>
        void SetRabMesto(Row parent, Row row, Calculation.Service.DObject obj)
        {
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return;

            var name = Convert.ToString(obj.GetValue("Name"));
            var code = Convert.ToString(obj.GetValue("Code"));
            // A workstation row is treated as new when neither name nor code is cached, the name
            // is not empty and the row's Code is still empty. It is then filled, saved, reported
            // and opened.
            if (!rabMestoDict.ContainsKey(name) && !rabMestoDict.ContainsKey(code) && name != string.Empty)
            {
                if ((row as Proizvodstvo.ObjectTypes.RabMesto).Code == string.Empty)
                {
                    SetProperty(row, "Name", obj.GetValue("Name"), false);
                    SetProperty(row, "Code", obj.GetValue("Code"), false);
                    SetProperty(row, "IsStoron", obj.GetValue("IsStoron"), false);
                    SetProperty(row, "MainRabMesto", true, false);
                    row.Save();
                    API.PrintOutput(new ImportEvent($"Новое рабочее место '{row.ToString()}'", EventResult.Warning, "", row));
                    API.Open(row);
                }
            }

            var rabmesto_chapter = Part.ActivePart.FindChapter("RabMesto");
            var norma_chapter = Part.ActivePart.FindChapter("RabMestoNorma");

            LinkList links = new LinkList();
            // A parent flagged as deleted contributes no existing norms, so a new norm is created
            // further down.
            if (!parent.FlagExist(ObjectFlagsTemp.Del))
                links = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE Objects.ParentLinkId = ?", ObjectType.User, parent.Id).LoadChildsLinks();

            // l is a separate copy, so the loop below can drop entries from l without changing the
            // list it enumerates.
            LinkList l = new LinkList();
            l.AddRange(links);

            // A parent with ParentObjId 0 is reached only when CreateTPNotZakaz is set. All its
            // norms and their links are deleted, so a fresh norm is created below.
            if (parent.ParentObjId == 0)
            {
                foreach (Link link in links)
                {
                    if (link.ChildRow != null)
                    {
                        link.ChildRow.Delete();
                    }

                    link.Delete();
                }

                l.Clear();
                links = l;
            }
            else
            {
                var rm = parent as Oper;
                // For an operation without ParentOper, the first link with a child row is kept,
                // and so is any link whose child has the RabMesto property flagged Extra. For
                // example, links A, B, C (Extra) and D (no child row) keep A and C.
                if (rm.ParentOper == null)
                {
                    bool remainingRemove = false;
                    foreach (Link link in links)
                    {
                        bool remove = true;

                        if (link.ChildRow != null)
                        {
                            if (!remainingRemove)
                            {
                                remainingRemove = true;
                                remove = false;
                            }
                            
                            if ((link.ChildRow as IElementWithProperties).PropertyFlagExist("RabMesto", PropertyFlags.Extra))
                                remove = false;
                        }

                        if (remove)
                        {
                            if (link.ChildRow != null)
                            {
                                link.ChildRow.Delete();
                            }

                            link.Delete();
                            
                            l.Remove(link);
                        }
                    }

                    links = l;
                }
            }

            var link_row = row;

            var obj_links = links.ToObjectsList();
            ObjectBase rm_norma = null;

            // The norm is chosen in this order: the only remaining one, then one whose
            // DefaultRabMestoCode equals the code, then the one with the lowest ItemIndex. A code
            // match overrides the single-norm choice.
            if (obj_links.Count == 1)
                rm_norma = obj_links.First;

            foreach (Row norma in obj_links)
            {
                if (((dynamic)norma).DefaultRabMestoCode == code)
                {
                    rm_norma = norma;
                    break;
                }
            }

            if (rm_norma == null && obj_links.Count > 0)
            {
                obj_links.Sort("ItemIndex", System.ComponentModel.ListSortDirection.Ascending, false);
                rm_norma = obj_links.First;
            }

            // This is captured before creation, so only a new norm gets a link to the parent
            // below.
            var created = rm_norma == null;

            if (rm_norma == null)
            {
                rm_norma = norma_chapter.CreateObject();
                rm_norma.SetFlag(ObjectFlags.Extra);
            }

            SetProperty(rm_norma, "DefaultRabMestoCode", code, false);

            // TPz, TSht and UseSameGroups each come from obj and fall back to obj.Parent when
            // null. Each time is written to both its actual and its plan field.
            var tpz = obj.GetValue("TPz");
            if (tpz == null)
                tpz = obj.Parent.GetValue("TPz");
            var is_storon = Convert.ToBoolean(obj.Parent.GetValue("IsStoron"));
            if (tpz != null)
            {
                var v = Convert.ToDouble(tpz);
                SetProperty(rm_norma, "TPz", v, false);
                SetProperty(rm_norma, "TPzPlan", v, false);
            }

            var tsht = obj.GetValue("TSht");
            if (tsht == null)
                tsht = obj.Parent.GetValue("TSht");
            if (tsht != null)
            {
                var v = Convert.ToDouble(tsht);
                SetProperty(rm_norma, "TSh", v, false);
                SetProperty(rm_norma, "TShPlan", v, false);
            }

            var use_same_group = obj.GetValue("UseSameGroups");
            if (use_same_group == null)
                use_same_group = obj.Parent.GetValue("UseSameGroups");
            if (use_same_group != null)
            {
                var v = Convert.ToBoolean(use_same_group);
                SetProperty(rm_norma, "UseSameGroups", v, false);
            }

            // The workstation reference is set only when the row has a non-empty Name.
            if (link_row["Name"] != string.Empty)
                SetProperty(rm_norma, "RabMesto", link_row, false);

            rm_norma.ParentObjId = parent.ParentObjId;

            rm_norma.Save();

            if (created)
            {
                // The link is created only after the norm is saved, and only for a newly created
                // norm.
                var link = parent.CreateLink(typeof(Link), rm_norma);
                link.SetFlag(LinkFlags.Calculate);
                link.Save();
            }
        }

        /// <summary>
        /// The order can be updated only when the imported object has children; otherwise an error
        /// is printed and false is returned.
        /// </summary>
        bool CanUpdateZakaz(Row parent, Row row, Calculation.Service.DObject obj)
        {
            bool res = obj.Childs.Count > 0;
            if (!res)
                API.PrintError("Заказ пустой");
            return res;
        }

        /// <summary>
        /// These hooks return false under one specific condition and null in every other case: when
        /// the parent's UpdateIzdelie is true, when the child chapter is RabMestoNorma, or when
        /// NotCheckTP on the nearest parent holding it is true and the chapter is Oper.
        /// </summary>
        bool? RemoveZakazLink1(Link lnk, Calculation.Service.DObject parent, Calculation.Service.DObject child)
        {
            bool update_izd = Convert.ToBoolean(parent.GetValue("UpdateIzdelie"));
            if (update_izd)
                return false;

            return null;
        }

        bool? RemoveOperLink1(Link lnk, Calculation.Service.DObject parent, Calculation.Service.DObject child)
        {
            if (lnk.ChildChapter.Type == "RabMestoNorma")
            {
                return false;
            }

            return null;
        }

        bool? RemoveIzdelieLink1(Link lnk, Calculation.Service.DObject parent, Calculation.Service.DObject child)
        {
            var not_check_tp = parent.FindValueInParents("NotCheckTP");
            if (not_check_tp != null)
            {
                bool not_check = Convert.ToBoolean(not_check_tp.GetValue("NotCheckTP"));
                if (not_check)
                {
                    if (lnk.ChildChapter.Type == "Oper")
                    {
                        return false;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The link whose Id equals EmptyNormaId is never passed to RemoveLink. A null EmptyNormaId
        /// converts to 0.
        /// </summary>
        public bool RemoveOperLink(Calculation.Database.Link lnk, Calculation.Service.DObject obj)
        {
            var empty_norma_id = Convert.ToInt32(obj.GetValue("EmptyNormaId"));
            if (lnk.Id == empty_norma_id)
                return false;
            return RemoveLink(lnk, obj);            
        }

        /// <summary>
        /// Returns true only for a Tool row with no existing Tool link whose child row id equals
        /// the row's ProductId.
        /// </summary>
        public bool CreateOperLink(Row parent, Row row, Calculation.Service.DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Tool")
            {
                return links.FindChapterLinks("Tool").FindByChildRowId(row.ProductId).Count == 0;
            }
            return false;
        }

        /// <summary>
        /// Returns the first Tool link whose child row id matches the row's ObjectId, and null for
        /// any other chapter type.
        /// </summary>
        Link FindOperLink(Row parent, Row row, Calculation.Service.DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Tool")
            {
                return links.FindChapterLinks("Tool").FindByChildRowId(row.ObjectId).First as Link;
            }
            return null;
        }
    }
}
