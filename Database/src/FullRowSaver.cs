/*
 * Saves an object together with everything reachable from it: link-typed properties marked
 * AutoSave, child rows, pending changed objects, links with their child rows, and deleted objects.
 * SaveAll saves the top object and then hands it to SaveObject, which walks the row's nested
 * objects. SaveOnlyObject saves one object and recurses back into SaveObject, and SaveLink covers
 * a link's child row and link properties. The saved dictionary stops the walk from visiting a row
 * twice, so cycles end. Every object checked out along the way goes into check, and SaveAll checks
 * them in once the whole walk has returned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using Calculation.Service;

namespace Calculation.Database
{
    public class FullRowSaver
    {
        /// <summary>
        /// Objects whose Save(false) returned true during the run, in the order they were saved.
        /// </summary>
        public DBObjectList changedObjs = new DBObjectList();
        /// <summary>
        /// Objects checked out during the run; SaveAll calls CheckIn(true) on each entry. The same
        /// object can be added more than once, and the list is never cleared here, so entries from
        /// an earlier SaveAll on this instance are checked in again.
        /// </summary>
        public DBObjectList check = new DBObjectList();

        /// <summary>
        /// Rows already visited by SaveObject, keyed by ObjectId. A row is recorded before its
        /// nested objects are walked, so a row reached again through a child or a link returns at
        /// once. Nothing here clears it, so one instance visits each row at most once across all
        /// its SaveAll calls.
        /// </summary>
        private Dictionary<Guid, Row> saved = new Dictionary<Guid, Row>();
        public FullRowSaver()
        {
        }

        /// <summary>
        /// Saves what hangs off a row, not the row itself, which the caller (SaveAll or
        /// SaveOnlyObject) has already saved. Loading is switched off for the duration and restored
        /// in finally, even when a nested save throws.
        /// </summary>
        private void SaveObject(Row row)
        {            
            // SaveOnlyObject passes objBase as Row, so any object that is not a Row arrives here
            // as null and is skipped.
            if (row == null)
                return;
             
            if (saved.ContainsKey(row.ObjectId))
                return;

            saved.Add(row.ObjectId, row);              
            // Both flags start as true; autoLoad becomes false when AutoLoad was already off, so
            // finally switches it back on only when this method switched it off.
            bool autoLoad = true;
            bool suspendLoad = true;
            try
            {              
                // Loading on the content row is suspended while saving, and its previous value is
                // kept for finally to restore.
                if (row.ContentObjectRow!=null)
                {
                    suspendLoad = row.ContentObjectRow.SuspendLoad;
                    row.ContentObjectRow.SuspendLoad = true;
                }

                if (row.AutoLoad)
                    row.AutoLoad = false;
                else
                    autoLoad = false;

                // A link property with an empty Guid is unset; a set one is saved only when its
                // template is not AutoCalculate, is AutoSave, and its value resolves to a Row.
                Dictionary<string, Guid> linkProps = ((IElementWithProperties)row).GetLinkProperties();
                foreach (KeyValuePair<string, Guid> kvp in linkProps)
                {
                    if (kvp.Value != Guid.Empty)
                    {
                        PropertyTemplate prop = ((IElementWithProperties)row).GetPropertyTemplate(kvp.Key);
                        if (!prop.AutoCalculate)
                        {
                            Row linkRow = ((IElementWithProperties)row).GetFieldValue(kvp.Key) as Row;
                            if (linkRow != null)
                            {
                                if (prop.AutoSave)
                                {
                                    SaveOnlyObject(linkRow);
                                }
                            }
                        }
                    }
                }

                // The row is only checked out and flagged by SetCheckOut here; it is not saved in
                // this method.
                if (row.IsChanged)
                {
                    if (row.CanCheckOut())
                    {
                        row.CheckOut();
                        check.Add(row);
                        row.SetCheckOut();
                    }
                }

                foreach (ObjectBase childRow in row.ChildRows)
                {
                    SaveOnlyObject(childRow);
                }

                // Changed objects are saved and the list is emptied, so the same pending changes
                // are not saved again.
                if (row.ChangedObjects != null)
                {
                    foreach (ObjectBase obj in row.ChangedObjects)
                    {
                        SaveOnlyObject(obj);
                    }

                    row.ChangedObjects.Clear();
                }
                if (row.ChapterElement.Type == "TermoDayPlane")
                {
                                        
                }
                foreach (BaseLink link in row.Links)
                {
                    //Если линк новый или измененный, чекаутим соответсвующую строку, и если он к нашему родительскому объекту подходит(то есть лежит в той же базе) сохраняем линк
                    if (link.IsNew || link.IsChanged)
                    {
                        // A new or changed link is saved only when its owning row is editable;
                        // that row is checked out when possible and always flagged by SetCheckOut
                        // before the link is saved.
                        if (link.Row.CanEdit())
                        {
                            if (link.Row.CanCheckOut())
                            {
                                link.Row.CheckOut();
                                check.Add(link.Row);
                            }

                            link.Row.SetCheckOut();
                            link.Save(false);
                            link.ResetChanged();
                        }
                    }

                    //Сохраняем дочерний объект линка
                    SaveLink(link);
                }

                // Objects flagged Deleted are removed through the row's connector; deleted or not,
                // Rows and links in this list are still walked so their own nested changes are
                // saved.
                foreach (DBObject obj in row.DeletedObjects)
                {
                    if (obj.Deleted)
                    {
                        row.Connector.DeleteObject(obj);
                    }

                    if (obj is Row)
                        SaveOnlyObject(obj as Row);

                    if (obj is BaseLink)
                        SaveLink(obj as BaseLink);
                }
                // Runs only after every deleted object has been handled; an exception above leaves
                // the deleted list intact.
                row.ClearDeleted();
            }
            catch (Exception)
            {
                // Logs the failing row and rethrows. Because SaveObject and SaveOnlyObject call
                // each other and both log, one failure deep in the graph yields a log line for
                // every level it passes through.
                LogManager.Add(string.Format("ERROR SAVEALL row  {0}; {1}; {2}", row.Id, row.Chapter.IChapter.Type, row.Caption), false);
                throw;
            }
            finally
            {
                if (autoLoad)
                    row.AutoLoad = true;
                if (row.ContentObjectRow != null)
                {
                    row.ContentObjectRow.SuspendLoad = suspendLoad;
                }
            }
        }

        /// <summary>
        /// Saves one object unless it is deleted, then walks its nested objects through SaveObject.
        /// A changed, checkable object that is not new is checked out before saving; after a
        /// successful save it is recorded in changedObjs, its changed state is reset, and it is
        /// checked out again when possible.
        /// </summary>
        private void SaveOnlyObject(ObjectBase objBase)
        {
            try
            {
                if (objBase.IsChanged)
                {
                    if (objBase.CanCheckOut())
                    {
                        if (!objBase.IsNew)
                        {
                            objBase.CheckOut();
                            check.Add(objBase);
                        }
                    }
                }

                // Сохраняем объект
                if (!objBase.Deleted)
                {
                    if (objBase.Save(false))
                    {
                        changedObjs.Add(objBase);
                        objBase.ResetChanged();
                        if (objBase.CanCheckOut())
                        {
                            objBase.CheckOut();
                            check.Add(objBase);
                        }
                    }
                }

                // For a non-Row object the cast gives null and SaveObject returns at once; deleted
                // rows are still walked.
                SaveObject(objBase as Row);
            }
            catch (Exception)
            {
                LogManager.Add(string.Format("ERROR SAVEALL SaveOnlyObject {0}; {1}; {2}", objBase.Id, objBase.Chapter.IChapter.Type, objBase.Caption), true);
                throw;
            }
        }

        /// <summary>
        /// Saves the link's child row and, for a Link rather than any BaseLink, also saves its
        /// AutoSave link-property rows by the same rule SaveObject applies to a row.
        /// </summary>
        private void SaveLink(BaseLink lnk)
        {
            if (lnk.ChildRow != null)
            {
                // Сохраняем дочерний объект, если он изменен
                SaveOnlyObject(lnk.ChildRow);
            }
            Link link = lnk as Link;

            if (link != null)
            {
                //Проверка связанного объекта по нестандартному свойству                    
                Dictionary<string, Guid> linkProps = ((IElementWithProperties)link).GetLinkProperties();
                foreach (KeyValuePair<string, Guid> kvp in linkProps)
                {
                    if (kvp.Value != Guid.Empty)
                    {
                        PropertyTemplate prop = link.GetPropertyTemplate(kvp.Key);
                        if (!prop.AutoCalculate)
                        {
                            Row linkRow = ((IElementWithProperties)link).GetFieldValue(kvp.Key) as Row;
                            if (linkRow != null)
                            {
                                if (prop.AutoSave)
                                {
                                    SaveOnlyObject(linkRow);
                                }
                            }
                        }
                    }
                }
            }
        }


        public static bool saveToLog1 = true;
        /// <summary>
        /// Entry point. DB messages are locked for the whole save and always unlocked. Errors
        /// saving the top object itself are logged and, like errors from the nested save,
        /// propagate, and in that case nothing in check gets checked in.
        /// </summary>
        public virtual void SaveAll(ObjectBase obj)
        {
            Calculation.Database.Service.DBMessagesService.Lock(false);
            try
            {               
                ObjectBase row = obj;
                // Only an editable or new object is saved and walked; otherwise nothing is saved,
                // though the check list is still checked in below.
                if (row != null && (row.CanEdit() || row.IsNew))
                {
                    // A Virtual or unchanged object is not saved itself, but its nested objects
                    // are still walked by SaveObject below.
                    if (obj.IsChanged && !obj.FlagExist(ObjectFlags.Virtual))
                    {
                        if (obj.CanCheckOut())
                        {
                            check.Add(obj);
                            row.CheckOut();
                        }
                        try
                        {
                            // Unlike SaveOnlyObject, this does not reset the top object's changed
                            // state after a successful save.
                            if (row.Save(false))
                            {
                                changedObjs.Add(row);
                                if (obj.CanCheckOut())
                                {
                                    check.Add(obj);
                                    row.CheckOut();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogManager.Add(e);
                            throw;
                        }
                    }
                    SaveObject(row as Row);
                }

                // Entries that are not ObjectBase are left as they are.
                foreach (DBObject o in check)
                {
                    ObjectBase o2 = o as ObjectBase;
                    if (o2 != null)
                        o2.CheckIn(true);
                }
            }
            finally
            {
                Calculation.Database.Service.DBMessagesService.Unlock();
            }
        }
    }

}
