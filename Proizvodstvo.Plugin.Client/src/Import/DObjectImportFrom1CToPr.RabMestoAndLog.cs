/*
 * Finds the work-place (RabMesto) rows for imported objects and attaches them, with planned times,
 * to norm rows under an operation. FindRabMesto first checks the rabMestoDict cache, then queries
 * active rows by code, then active rows by name, then the RabMestoName synonym table, and finally
 * inactive rows by code, caching any hit. SetRabMesto fills in a blank work-place row, trims or
 * clears the parent's existing norm children, picks or creates one norm row, copies the times onto
 * it and links it to the parent. CreateLogRow keeps created and deleted link events for "Oper"
 * rows out of the log. Both lookup methods exit early under the same CreateTPNotZakaz and
 * ParentObjId condition.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service.Import;
using ObjectTypes = Proizvodstvo.ObjectTypes;
using System.IO;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        private Row FindRabMesto(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            // When CreateTPNotZakaz is false and the parent row has ParentObjId 0, no work place
            // is resolved and callers get null.
            if (!CreateTPNotZakaz && (parentRow.ParentObjId == 0))
                return null;
            var name = Convert.ToString(obj.GetValue("Name"));
            var code = Convert.ToString(obj.GetValue("Code"));

            // Code and name keys share one dictionary, so the code is tried first and a name is
            // only used when no entry exists under that code.
            if (rabMestoDict.ContainsKey(code))
            {
                return rabMestoDict[code] as Row;
            }
            if (rabMestoDict.ContainsKey(name))
            {
                return rabMestoDict[name] as Row;
            }

            // пробуем найти по коду
            var list = Query.Create("SELECT * FROM RabMesto WHERE Code = ? AND Active = ?", ObjectType.Original, code, true).LoadRows();
            // Sorting by Id makes the lowest Id the default. The System loop can then override it,
            // and the MainRabMesto loop runs last and wins. For example, with Ids 3, 5 (System)
            // and 7 (MainRabMesto), the choice goes 3, then 5, then 7.
            list.Sort((x, y) => x.Id.CompareTo(y.Id));
            Row existingRM = list.First as Row;
            foreach (Row row in list)
            {
                if (row.FlagExist(ObjectFlags.System))
                {
                    existingRM = row;
                    break;
                }
            }
            foreach (Row row in list)
            {
                if ((row as dynamic).MainRabMesto)
                {
                    existingRM = row;
                    break;
                }
            }
            if (existingRM != null)
            {
                // The matched row takes the incoming name, code and IsStoron and is marked
                // MainRabMesto, so later imports of the same code resolve to it.
                SetProperty(existingRM, "Name", obj.GetValue("Name"));
                SetProperty(existingRM, "Code", obj.GetValue("Code"));
                SetProperty(existingRM, "IsStoron", obj.GetValue("IsStoron"));
                SetProperty(existingRM, "MainRabMesto", true);

                // Caching under the code lets the next object with this code skip every query.
                rabMestoDict[code] = existingRM;
            }
            // пробуем найти по имени
            if (existingRM == null)
            {
                list = Query.Create("SELECT * FROM RabMesto WHERE Name = ? AND Active = ?", ObjectType.Original, name, true).LoadRows();
                list.Sort((x, y) => x.Id.CompareTo(y.Id));
                existingRM = list.First as Row;
                foreach (Row row in list)
                {
                    if (row.FlagExist(ObjectFlags.System))
                    {
                        existingRM = row;
                        break;
                    }
                }
                foreach (Row row in list)
                {
                    if ((row as dynamic).MainRabMesto)
                    {
                        existingRM = row;
                        break;
                    }
                }
                if (existingRM != null)
                {
                    SetProperty(existingRM, "Name", obj.GetValue("Name"));
                    SetProperty(existingRM, "Code", obj.GetValue("Code"));
                    SetProperty(existingRM, "IsStoron", obj.GetValue("IsStoron"));
                    SetProperty(existingRM, "MainRabMesto", true);

                    // Rows matched by name are cached under the name, not the code, so a later
                    // lookup with a different code but the same name also hits this entry.
                    rabMestoDict[name] = existingRM;
                }
            }
            // пробуем найти синоним наименования рабочего места
            if (existingRM == null)
            {
                // Each synonym link's RowId is loaded as a RabMesto. Only a loaded row flagged
                // MainRabMesto is accepted, and unlike the earlier steps, its properties are not
                // updated.
                var q = Query.Create("SELECT * FROM RabMesto.RabMestoName WHERE Code = ?", ObjectType.Original, code, true);
                q.LoadParents = true;
                q.LoadChilds = true;
                LinkList links = q.LoadLinks();
                foreach (Link link in links)
                {
                    var rabMesto = Objects.RabMesto.LoadObject(link.RowId, true) as Row;
                    if ((rabMesto != null) && (rabMesto as dynamic).MainRabMesto)
                    {
                        existingRM = rabMesto;
                        break;
                    }
                }
                if (existingRM != null)
                {
                    rabMestoDict[code] = existingRM;
                }
            }
            // пробуем найти без учёта активности
            if (existingRM == null)
            {
                // This last step drops the Active filter but keeps the same Id, System and
                // MainRabMesto priority. The row found is cached and reported as a warning, but
                // its properties are not updated.
                list = Query.Create("SELECT * FROM RabMesto WHERE Code = ?", ObjectType.Original, code).LoadRows();
                list.Sort((x, y) => x.Id.CompareTo(y.Id));
                existingRM = list.First as Row;
                foreach (Row row in list)
                {
                    if (row.FlagExist(ObjectFlags.System))
                    {
                        existingRM = row;
                        break;
                    }
                }
                foreach (Row row in list)
                {
                    if ((row as dynamic).MainRabMesto)
                    {
                        existingRM = row;
                        break;
                    }
                }
                if (existingRM != null)
                {
                    rabMestoDict[code] = existingRM;
                    API.PrintOutput(new Calculation.Interfaces.ImportEvent(string.Format("Рабочее место '{0}' не найдено активное, используем неактивное", existingRM.ToString()), Calculation.Interfaces.EventResult.Warning));
                }
            }

            return existingRM;
        }

        private void SetRabMesto(Row parent, Row row, DObject obj)
        {
            if (!CreateTPNotZakaz && (parent.ParentObjId == 0))
                return;
            var name = Convert.ToString(obj.GetValue("Name"));
            var code = Convert.ToString(obj.GetValue("Code"));

            // The work-place row is filled in only when neither its name nor its code is cached,
            // the name is non-empty, and the row's own Code is still empty.
            if (!rabMestoDict.ContainsKey(name) && !rabMestoDict.ContainsKey(code) && (name != string.Empty))
            {
                if ((row as ObjectTypes.RabMesto).Code == string.Empty)
                {
                    SetProperty(row, "Name", obj.GetValue("Name"));
                    SetProperty(row, "Code", obj.GetValue("Code"));
                    SetProperty(row, "IsStoron", obj.GetValue("IsStoron"));
                    SetProperty(row, "MainRabMesto", true);
                    if (obj.GetValue("Uchastok") != null)
                    {
                        // The section (Uchastok) is looked up by the code the object carries, and
                        // the first row returned is assigned.
                        var uchastok = Query.Create("SELECT * FROM Uchastok WHERE Code = ?", ObjectType.Original, obj.GetValue("Uchastok")).LoadRows().First;
                        SetProperty(row, "Uchastok", uchastok);
                    }

                    // The new row is saved before it is reported and opened, so the warning event
                    // and the opened view refer to a stored row.
                    row.Save(false);
                    API.PrintOutput(new Calculation.Interfaces.ImportEvent(string.Format("Новое рабочее место '{0}'", row.ToString()), Calculation.Interfaces.EventResult.Warning, "", row));
                    API.Open(row);
                }
            }

            var chapRabMesto = Part.ActivePart.FindChapter("RabMesto");
            var ChapRabMestoNorma = Part.ActivePart.FindChapter("RabMestoNorma");
            var rabMestoNormaLinks = new LinkList();
            // When the parent carries the temporary RabMestoNorma flag, existing norm links are
            // not loaded, so a new norm row will be created below.
            if (!parent.FlagExist(ObjectFlagsTemp.RabMestoNorma))
                rabMestoNormaLinks = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE Objects.ParentLinkId = ?", ObjectType.Original, parent.Id).LoadChildsLinks();
            var linksWithEmpty = new LinkList();
            linksWithEmpty.AddRange(rabMestoNormaLinks);
            // For a top-level parent, every existing norm child and its link is deleted and the
            // candidate list is emptied, so a fresh norm row is always created.
            if (parent.ParentObjId == 0)
            {
                foreach (Link link in rabMestoNormaLinks)
                {
                    if (link.ChildRow != null)
                        link.ChildRow.Delete();
                    link.Delete();
                }
                linksWithEmpty.Clear();
                rabMestoNormaLinks = linksWithEmpty;
            }
            else
            {
                // For an operation without ParentOper, the first link with a child row is kept,
                // along with any link whose child has the System flag on its RabMesto property.
                // Links with no child row are always deleted. For example, with links A, B
                // (System), C and D (no child), A and B are kept while C and D are deleted.
                if ((parent as ObjectTypes.Oper).ParentOper == null)
                {
                    bool hasNull = false;
                    foreach (Link link in rabMestoNormaLinks)
                    {
                        bool needToDelete = true;
                        if (link.ChildRow != null)
                        {
                            if (hasNull == false)
                            {
                                hasNull = true;
                                needToDelete = false;
                            }

                            if ((link.ChildRow as IElementWithProperties).PropertyFlagExist("RabMesto", PropertyFlags.System) == true)
                                needToDelete = false;
                        }
                        if (needToDelete)
                        {
                            if (link.ChildRow != null)
                            {
                                link.ChildRow.Delete();
                            }
                            link.Delete();
                            // Removal happens on the copy linksWithEmpty, so the loop over
                            // rabMestoNormaLinks is not disturbed.
                            linksWithEmpty.Remove(link);
                        }
                    }
                    rabMestoNormaLinks = linksWithEmpty;
                }
            }

            var refObj = row;
            // A single candidate is taken by default, but a row whose DefaultRabMestoCode equals
            // the incoming code overrides it. When there are several candidates and none matches,
            // the one with the lowest ItemIndex is used.
            var links = rabMestoNormaLinks.ToObjectsList();
            ObjectBase newRow = null;
            if (links.Count == 1)
                newRow = links.First;

            foreach (Row link in links)
            {
                if ((link as dynamic).DefaultRabMestoCode == code)
                {
                    newRow = link;
                    break;
                }
            }

            if ((newRow == null) && links.Count > 0)
            {
                links.Sort("ItemIndex", System.ComponentModel.ListSortDirection.Ascending, false);
                newRow = links.First;
            }

            // This records whether the norm row is new, because only a new row needs a link to the
            // parent, and that link is made after the row is saved.
            bool wasNotFinded = newRow == null;
            if (newRow == null)
            {
                // A new norm row takes the parent's ParentObjId and the System flag.
                newRow = CreateObject(ChapRabMestoNorma);
                newRow.ParentObjId = parent.ParentObjId;
                newRow.SetFlag(ObjectFlags.System);
            }
            SetProperty(newRow, "DefaultRabMestoCode", code);
            // TPz is read from the object itself and falls back to its parent object; TSht and
            // UseSameGroups below follow the same fallback. A value missing in both places leaves
            // the norm row's property as it was.
            var value = obj.GetValue("TPz");
            if (value == null)
                value = obj.Parent.GetValue("TPz");
            var IsStoron = Convert.ToBoolean(obj.Parent.GetValue("IsStoron"));
            if (value != null)
            {
                var tpz = Convert.ToDouble(value);
                {
                    SetProperty(newRow, "TPzPlan", tpz);
                }
            }
            value = obj.GetValue("TSht");
            if (value == null)
                value = obj.Parent.GetValue("TSht");
            if (value != null)
            {
                var TSht = Convert.ToDouble(value);
                {
                    SetProperty(newRow, "TShPlan", TSht);
                }
            }
            value = obj.GetValue("UseSameGroups");
            if (value == null)
                value = obj.Parent.GetValue("UseSameGroups");
            if (value != null)
            {
                var add = Convert.ToBoolean(value);
                SetProperty(newRow, "UseSameGroups", add);
            }
            var val = false;
            // Only under script code "AD" can val become true, and only when the grandparent
            // object has a ChangeTM value that is true. The value is then passed as the fourth
            // argument when the RabMesto property is set.
            if (global::Service.ApplicationOptions.ScriptCode == "AD")
            {
                dynamic t = obj.Parent.Parent;
                if (t.HasValue("ChangeTM"))
                    if (t.ChangeTM)
                    {
                        val = true;
                    }
            }
            // A work-place row with an empty Name is not assigned, so the norm row keeps whatever
            // RabMesto it already had.
            if ((string)(refObj as Row)["Name"] != string.Empty)
                SetProperty(newRow, "RabMesto", refObj, val);
            newRow.Save(false);
            if (wasNotFinded)
            {
                // The link to the parent is flagged System and saved only after the new norm row
                // itself has been saved.
                BaseLink link = CreateLink(parent, newRow);
                link.SetFlag(LinkFlags.System);
                link.Save(false);
            }
        }

        /// <summary>
        /// Created and deleted events for a link whose Row is in the "Oper" chapter are dropped.
        /// All other events, including property changes on such links, go to the base
        /// implementation.
        /// </summary>
        public override void CreateLogRow(DBObject obj, string oldValue, string newValue, string propName, string comment, LogRowType logRowType)
        {
            if ((logRowType == LogRowType.RowDeleted) || (logRowType == LogRowType.RowCreated))
            {
                if (obj is Link)
                {
                    var link = obj as Link;
                    if (link.Row.Chapter.Type == "Oper")
                        return;
                }
            }

            base.CreateLogRow(obj, oldValue, newValue, propName, comment, logRowType);

        }
    }
}
