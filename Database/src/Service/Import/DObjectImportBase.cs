/*
 * Imports hierarchical source objects (DObject trees) into database rows and links. Named
 * GetObjectRule entries decide how each source object is found, created, versioned, filled and
 * linked. Import prepares the tree through a script, copies it, then walks it with the recursive
 * Save, which asks GetObject for the target row, saves children first and reconciles the parent's
 * existing links against them. During a run, state is shared through NewRows, NewLinks,
 * ImportChangedRows, the imported maps and Rows, while SetProperty and the link helpers queue
 * change-log rows that AfterSave persists. Import clears this state at the start and end of each
 * run and collects per-object failures instead of stopping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Service;
using Calculation.Forms;
using Calculation.Service;
using Calculation.Interfaces;

namespace Calculation.Database.Service.Import
{
    /// <summary>
    /// Base importer; CanImport, the BeforeSave hooks, Save, GetChapter, CreateLogRow and
    /// SetImportChanged are virtual, so derived importers can change selection, preprocessing and
    /// change tracking.
    /// </summary>
    public class DObjectImportBase
    {
        /// <summary>
        /// Kinds of change recorded in the import log; the upper-case and Row* names are aliases
        /// that share the values of Changed, Deleted and Added, so comparisons treat each alias and
        /// its base name as equal.
        /// </summary>
        public enum LogRowType
        {            
            Changed,
            Deleted,
            Added,
            CHANGE = Changed,
            DELETE = Deleted,
            CREATE = Added,
            RowDeleted = Deleted,
            RowCreated = Added
        }
        /// <summary>
        /// Shared by every instance; created on first use of Log and never replaced afterwards.
        /// </summary>
        private static Calculation.Service.LogManager log;
        public static Calculation.Service.LogManager Log
        {
            get
            {
                if (log == null)            
                    log = new Calculation.Service.LogManager("DObjectImportBase.log");                
                return log;
            }
        }

        /// <summary>
        /// Cached script; Import and Prepare reset it to null so the next access to Script looks it
        /// up again from ScriptManager.
        /// </summary>
        private global::Interfaces.IScript2 script;
        
        private const string ImportGroup = "Импорт из 1C";        

        /// <summary>
        /// Resolves the script lazily by name and keeps it until the next reset.
        /// </summary>
        private global::Interfaces.IScript2 Script
        {
            get
            {
                if (script == null)
                {
                    script = ScriptManager.Instance.GetScriptByName("DObjectImportBase.Script", true) as global::Interfaces.IScript2;
                }
                return script;
            }
        }
        
        /// <summary>
        /// Rules keyed by RuleName, which GetRule compares against the source object's ObjectType
        /// and then against the types in its chapter ancestry.
        /// </summary>
        private Dictionary<string, GetObjectRule> rules = new Dictionary<string, GetObjectRule>();

        /// <summary>
        /// Writes a diagnostic line only when the application runs in debug mode; dobj must not be
        /// null because its ToString is always part of the line, and obj.Chapter is read whenever
        /// obj is given.
        /// </summary>
        public static void AddToLog(string text, ObjectBase obj, Calculation.Service.DObject dobj)
        {
            if (!global::Service.ApplicationOptions.DebugMode)
                return;
            if (obj == null)            
                Log.AddLine(string.Format("{0}    DObj = {1} ", text, dobj.ToString()));
            else
                Log.AddLine(string.Format("{0}   Id = {1} Caption = {2} Type = {3} ParentObjId = {4} DObj = {5} ", text,obj.Id,obj.Caption,obj.Chapter.Type,obj.ParentObjId,dobj.ToString()));
        }

        /// <summary>
        /// Chooses one of three formats depending on how much of the link is present: both rows,
        /// only the child row, or neither; in every case the link's ParentChapter and ChildChapter
        /// must be non-null.
        /// </summary>
        public static void AddToLog(string text, Link link, Calculation.Service.DObject dobj)
        {
            if (!global::Service.ApplicationOptions.DebugMode)
                return;
            if (link == null)
                Log.AddLine(string.Format("{0}    DObj = {1} ", text,dobj.ToString()));
            else if(link.ChildRow!=null)
            {
                if(link.Row!=null)
                    Log.AddLine(string.Format("{0}   Id = {1} Type = {2}.{3} ParentId = {4} ParentCaption = {5} ParentObjId = {6} ChildId ={7}  ChildCaption = {8} ParentObjId = {9}     DObj = {10} ", text,link.Id, link.ParentChapter.Type, link.ChildChapter.Type, link.Row.Id,link.Row.Caption,link.Row.ParentObjId,link.ChildRow.Id,link.ChildRow.Caption,link.ChildRow.ParentObjId, dobj.ToString()));
                else
                {
                    Log.AddLine(string.Format("{0}   Id = {1} Type = {2}.{3}  ChildId ={4}  ChildCaption = {5} ParentObjId = {6}     DObj = {7} ", text, link.Id, link.ParentChapter.Type, link.ChildChapter.Type,link.ChildRow.Id, link.ChildRow.Caption, link.ChildRow.ParentObjId, dobj.ToString()));
                }
            }
            else
            {
                Log.AddLine(string.Format("{0}   Id = {1} Type = {2}.{3}   DObj = {4} ", text, link.Id, link.ParentChapter.Type, link.ChildChapter.Type, dobj.ToString()));
            }

        }

        /// <summary>
        /// Base answer is always false; derived importers override this to say whether they accept
        /// a given row and source object.
        /// </summary>
        public virtual bool CanImport(Row row, Calculation.Service.DObject obj)
        {            
            return false;
        }

        /// <summary>
        /// A rule whose RuleName is already registered replaces the earlier one instead of
        /// throwing.
        /// </summary>
        public void Add(GetObjectRule rule)
        {
            rules[rule.RuleName] = rule;
        }

        /// <summary>
        /// Finds the rule for a source object: first by exact ObjectType, then by walking up from
        /// that type's chapter through ParentChapter until some chapter type has a rule. For
        /// example, a type without its own rule whose parent chapter type has one gets the parent's
        /// rule. Returns null when ObjectType is null, when no chapter matches it, or when no
        /// ancestor has a rule.
        /// </summary>
        public GetObjectRule GetRule(Calculation.Service.DObject obj)
        {
            // ObjectType is read dynamically, so a DObject lacking that member throws at run time
            // here.
            string objType = ((dynamic)obj).ObjectType;

            if (objType == null)
                return null;

            GetObjectRule rule = null;
            if (rules.ContainsKey(objType))
                rule = rules[objType];
            else
            {
                BaseChapter chapter = Part.ActivePart.FindChapter(objType);
                while(chapter!=null)
                {
                    if (rules.ContainsKey(chapter.Type))
                    {
                        rule = rules[chapter.Type];
                        break;
                    }                    
                    chapter = chapter.ParentChapter;
                }
            }

            return rule;
        }

        /// <summary>
        /// Runs one full import of a source tree. Message handling is locked for the whole run and
        /// unlocked in finally, even when an exception escapes.
        /// </summary>
        public virtual void Import(Calculation.Forms.Task task, Row row, Calculation.Service.DObject obj)
        {
            script = null;

            DBMessagesService.Lock(true);
            try
            {
                // Prepare runs before the copy below, so the defaults it sets (CreationTime,
                // CheckNotAffected) are carried into the copied tree that Save reads.
                Prepare(obj);

                BeforeSave();

                // The per-run caches are emptied so objects from a previous run cannot be matched;
                // Rows is made searchable because Save and GetObject look objects up in it by
                // ObjectId.
                importedLinks.Clear();
                importedRows.Clear();

                importedRows1.Clear();
                importedRows1.Searchable = true;

                NewRows.Clear();
                NewLinks.Clear();
                ImportChangedRows.Clear();

                int count = GetCount(obj);

                int curCount = 0;

                bool plain = Convert.ToBoolean(obj.GetValue("PlainObject"));

                API.ClearOutput();


                // The root is copied with Clone(false) and its direct children with Clone(true);
                // each child copy runs through the BeforeSave script hook before being reattached,
                // so the script edits copies rather than the caller's tree.
                Calculation.Service.DObject obj1 = obj.Clone(false);

                foreach (Calculation.Service.DObject childObj in obj.Childs)
                {
                    Calculation.Service.DObject childObj1 = childObj.Clone(true);
                    BeforeSave(childObj1);
                    obj1.AddChild(childObj1);
                }

                // The progress total is taken from the copied tree, counting every descendant and
                // analog, so it reflects the changes BeforeSave made to the children.
                count = GetCount(obj1);

                foreach (Calculation.Service.DObject childObj in obj1.Childs)
                {
                    // BeforeSave1 may expand one child into several objects to save; the base
                    // version returns the child alone. Each result is saved as a top-level object
                    // with no parent row and no parent links.
                    var objs = BeforeSave1(childObj);

                    foreach (var obj2 in objs)
                    {
                        Save(task, obj2, null, count, ref curCount, plain, null);
                    }
                }

                importedLinks.Clear();
                importedRows.Clear();
                importedRows1.Clear();

                // Change-log rows are saved by AfterSave before ClearAll drops the list.
                AfterSave();
                ClearAll();
                // Failures inside Save are only collected, so the run completes for the other
                // objects and one exception is raised at the end; the finally block then empties
                // Errors, so callers see only this exception.
                if (errors.Count > 0)
                {                   
                    throw new NotifyException("Во время импорта были допущены ошибки, изучите список событий");
                }
            }
            finally
            {
                Errors.Clear();
                DBMessagesService.Unlock();
            }
        }

        /// <summary>
        /// Empties every per-run cache and drops the pending change-log list without saving it, so
        /// it must follow AfterSave whenever the log should be kept.
        /// </summary>
        public void ClearAll()
        {
            importedLinks.Clear();
            importedRows.Clear();
            importedRows1.Clear();
            ImportChangedRows.Clear();
            NewRows.Clear();
            NewLinks.Clear();
            ChangelogObjects = null;
        }
        
        /// <summary>
        /// Messages of exceptions caught in Save during the current run.
        /// </summary>
        private List<string> errors = new List<string>();        

        /// <summary>
        /// Reads FileType from the top of the source tree, so every object in one tree passes the
        /// same file type to the script.
        /// </summary>
        public string GetFileType(Calculation.Service.DObject obj)
        {
            return Convert.ToString(obj.TopParent.GetValue("FileType"));
        }

        public virtual void BeforeSave()
        {
        }

        /// <summary>
        /// Delegates per-object preprocessing to the script's BeforeSave method, passing the file
        /// type first.
        /// </summary>
        public virtual void BeforeSave(Calculation.Service.DObject obj)
        {            
            Script.ExecuteMethod("BeforeSave", GetFileType(obj), obj);
        }

        /// <summary>
        /// Default expansion returns a one-element list holding the given object itself.
        /// </summary>
        public virtual List<Calculation.Service.DObject> BeforeSave1(Calculation.Service.DObject obj)
        {
            List<Calculation.Service.DObject>  objs = new List<Calculation.Service.DObject>();
            objs.Add(obj);

            return objs;
        }
        
        /// <summary>
        /// Hook called by Save after the target row has been saved and checked in; it does nothing
        /// here.
        /// </summary>
        public virtual void AfterSaveObject(Calculation.Service.DObject obj, Row row)
        {
        }

        /// <summary>
        /// Saves every collected change-log row with Save(false), then drops the list so the next
        /// run starts a fresh one.
        /// </summary>
        public virtual void AfterSave()
        {
            if (ChangelogObjects != null)
            {
                foreach (DBObject v in ChangelogObjects)
                {
                    v.Save(false);                
                }
            }
            ChangelogObjects = null;
        }

        /// <summary>
        /// Prepares a source object and, recursively, its children. The script's Prepare method
        /// runs first. CheckNotAffected then defaults to true and is forced to false when Update is
        /// present and false. A missing CreationTime becomes today's date, which Save later reads
        /// with a hard cast.
        /// </summary>
        public virtual void Prepare(Calculation.Service.DObject obj)
        {
            script = null;
            Script.ExecuteMethod("Prepare", GetFileType(obj), obj);

            if (obj.GetValue("CheckNotAffected") == null)
                obj.SetValue("CheckNotAffected", true);

            if (obj.GetValue("Update") != null && !Convert.ToBoolean(obj.GetValue("Update")))
            {
                obj.SetValue("CheckNotAffected", false);
            }

            if (obj.GetValue("CreationTime") == null)
                obj.SetValue("CreationTime", IxsafenDateTime.CurrentTime.Date);

            // Children are iterated over a snapshot because the script may add or remove children
            // while preparing one; a child is recursed into only if it is still attached.
            var childObjs = new List<Calculation.Service.DObject>(obj.Childs);
            foreach (Calculation.Service.DObject childObj in childObjs)
            {
                if (obj.Childs.Contains(childObj))
                    Prepare(childObj);
            }            
        }

        /// <summary>
        /// Saves one source object and, recursively, its children, returning the resulting row or
        /// null. The source's CreationTime must be a DateTime. It resolves the rule and target
        /// through GetObject and drops existing links the rule rejects. It then saves each child,
        /// creates or updates the link to it, and handles links no child touched. An exception is
        /// reported and added to errors, and whatever object was obtained is still returned.
        /// </summary>
        public virtual ObjectBase Save(Calculation.Forms.Task task,
                            Calculation.Service.DObject c1Obj, ObjectBase parentObject,
                            int maxCount, ref int curCount,
                            bool plain,LinkList parentLinks)
        {

            if (task != null && task.Cancel)
                return null;

            bool updateKolvo = c1Obj.HasValue("UpdateKolvo");
            bool notCheckLinks = c1Obj.HasValue("NotCheckLinks");
            ObjectBase obj = null;
            GetObjectRule rule = GetRule(c1Obj);
            if (rule == null)
                return null;
            try
            {
                bool needCheckIn = false;
                DateTime date = (DateTime)c1Obj.GetValue("CreationTime");
                obj = GetObject(rule, parentObject, c1Obj, out needCheckIn, c1Obj.Childs != null && c1Obj.Childs.Count>0,plain, parentLinks);                
                
                // Link reconciliation and the final save happen only for a modifiable, non-plain
                // target; plain imports rely on GetObject having written the properties.
                if (obj != null && obj.CanModify() && !plain)
                {
                    // If Rows already holds a different instance with the same ObjectId, the link
                    // work is skipped for this instance, so links are reconciled once per object.
                    ObjectBase obj1 = Rows.FindByObjectId(obj.ObjectId) as ObjectBase;

                    if (obj1 == null || obj == obj1)
                    {
                        // The condition is false only when the rule does not check links, the
                        // source has no children, and NotCheckLinks is set.
                        if (rule.CheckLinks || c1Obj.Childs.Count > 0 || !notCheckLinks)
                        {

                            // A new row has no stored links yet, so only existing rows load their
                            // current links from the database.
                            LinkList existLinks = new LinkList();
                            if(!obj.FlagExist(ObjectFlagsTemp.IsNew))
                                existLinks = DatabaseHelper.Connector.LoadLinks(obj.Id, Guid.Empty, obj.Chapter, DataTypes.GetTypeId(typeof(Link)), ObjectType.Normal, IxsafenDateTime.MaxTime);                            
                            existLinks.Parent = obj;

                            // When the rule forbids updating, no existing link is removed and
                            // children are still saved, but no links are created, updated or
                            // marked for them.
                            bool canUpdate = rule.CanUpdate(parentObject as Row, obj as Row, c1Obj);
                            if (!canUpdate)
                            {
                                API.PrintOutput(new ImportEvent(string.Format("Объект '{0}' помечен как необновляемый", obj.Caption), EventResult.Warning, "Импорт: Не обновлять", obj));
                            }

                            LinkList constLinks = new LinkList();
                            if (canUpdate)
                            {
                                // Each existing link is either deleted at once when RemoveLink
                                // returns true or kept in constLinks; in UpdateKolvo mode
                                // RemoveLink is never asked, so all links are kept.
                                foreach (Link lnk in existLinks)
                                {
                                    bool exists = false;
                                    if (rule.RemoveLink != null && !updateKolvo)
                                        exists = rule.RemoveLink(lnk, c1Obj);

                                    if (exists)
                                    {
                                        AddToLog("RemoveLink", lnk, c1Obj);
                                        DeleteLink(obj as Row, lnk);                                        
                                    }
                                    else
                                        constLinks.Add(lnk);
                                }
                            }

                            // Starts as every kept link; entries are removed as children match
                            // them, and whatever remains afterwards is treated as no longer
                            // present in the source.
                            LinkList notAffectedLinks = new LinkList();
                            notAffectedLinks.AddRange(constLinks);
                            (obj as Row).OwnSubstitutes.Clear();
                            // A child is saved before its link so the link can point at the saved
                            // row; constLinks is passed down so the child's FindObject can search
                            // among the parent's links.
                            for(int i=0;i<c1Obj.Childs.Count;i++)
                            {
                                var childObj = c1Obj.Childs[i];
                                ObjectBase child = Save(task, childObj, obj, maxCount, ref curCount, plain, constLinks);
                                if (child != null && canUpdate)
                                {
                                    // In UpdateKolvo mode only children whose chapter type is
                                    // Izdelie take part in link processing.
                                    if (updateKolvo && child.Chapter.IChapter.Type!= "Izdelie")
                                        continue;
                                    // The list is walked backwards because links may be removed
                                    // from it during the loop. RemoveLink1 returning null means no
                                    // opinion; false keeps the link but counts it as touched; true
                                    // also deletes it.
                                    if (!updateKolvo)
                                    for (int j = constLinks.Count - 1; j >= 0; j--)
                                    {
                                        Link lnk = constLinks[j] as Link;

                                        if (rule.RemoveLink1 != null)
                                        {
                                            bool? exists = rule.RemoveLink1(lnk, c1Obj, childObj);
                                            if (exists != null)
                                            {
                                                if(notAffectedLinks.Contains(lnk))
                                                    notAffectedLinks.Remove(lnk);

                                                if (exists == true)
                                                {                                                    
                                                    DeleteLink(obj as Row, lnk);
                                                    AddToLog("RemoveLink1", lnk, c1Obj);
                                                    constLinks.Remove(lnk);
                                                }
                                            }
                                        }
                                    }

                                    // CreateLink decides whether a new link is needed. When it
                                    // returns true in UpdateKolvo mode nothing is created; when it
                                    // returns false, FindLink may locate an existing link to
                                    // update instead.
                                    if (rule.CreateLink != null && rule.CreateLink(obj as Row, child as Row, childObj, constLinks))
                                    {
                                        if (!updateKolvo)
                                        {
                                            GetObjectRule childRule = GetRule(childObj);
                                            // The link takes its properties from the child's rule
                                            // and its date from the parent source's CreationTime;
                                            // GetLink returns null when the rule redirects to no
                                            // parent or the chapters cannot be linked.
                                            Link lnk = GetLink(childRule, childObj, obj, child, date);
                                            if (lnk != null)
                                            {
                                                // The new link is recorded for GetImportedLink and
                                                // added to constLinks so later siblings' rules see
                                                // it; Imported is set and MarkDeleted cleared before
                                                // saving.
                                                importedLinks[childObj] = lnk;

                                                lnk.SetFlag(LinkFlags.Imported);
                                                lnk.SetFlag(LinkFlagsTemp.ImportedTemp);
                                                lnk.ResetFlag(LinkFlags.MarkDeleted);
                                                lnk.Save(true);

                                                AddToLog("SaveLink", lnk, c1Obj);

                                                BaseLink lnk1 = notAffectedLinks.FindByObjectId(lnk.ObjectId);
                                                if (lnk1 != null)
                                                {
                                                    notAffectedLinks.Remove(lnk1);
                                                }
                                                lnk1 = constLinks.FindByObjectId(lnk.ObjectId);
                                                if (lnk1 == null)
                                                {
                                                    constLinks.Add(lnk);
                                                }

                                            }
                                        }
                                    }
                                    else
                                    {                                        
                                        GetObjectRule childRule = GetRule(childObj);
                                        if (rule.FindLink != null)
                                        {
                                            // An existing link found here has its link properties
                                            // rewritten by SetLink and is flagged and saved the
                                            // same way as a new link.
                                            BaseLink lnk = rule.FindLink(obj as Row, child as Row, childObj, constLinks);
                                            if (lnk != null)
                                            {
                                                notAffectedLinks.Remove(lnk);

                                                SetLink(lnk as Link, childObj, childRule, obj, child);

                                                importedLinks[childObj] = lnk as Link;

                                                lnk.SetFlag(LinkFlags.Imported);
                                                lnk.SetFlag(LinkFlagsTemp.ImportedTemp);
                                                lnk.ResetFlag(LinkFlags.MarkDeleted);
                                                lnk.Save(true);

                                                AddToLog("SaveLink1", lnk as Link, c1Obj);
                                            }
                                        }
                                    }
                                }
                            }
                            // Untouched links are examined only for updatable objects outside
                            // UpdateKolvo mode, and only when CheckNotAffected (defaulted to true
                            // by Prepare) is not false.
                            if(canUpdate && !updateKolvo)
                            {                                
                                bool checkAffected = true;
                                if(c1Obj.GetValue("CheckNotAffected")!=null)
                                {
                                    checkAffected = Convert.ToBoolean(c1Obj.GetValue("CheckNotAffected"));
                                }
                                if (checkAffected)
                                {
                                    foreach (Link lnk in notAffectedLinks)
                                    {
                                        // With no RemoveNotAffectedLink delegate, nothing happens
                                        // to an untouched link. The delegate's true deletes it and
                                        // false keeps it. A null answer marks an imported, not yet
                                        // marked link for deletion, saves it and prints a warning
                                        // instead of deleting it.
                                        if (rule.RemoveNotAffectedLink != null)
                                        {
                                            bool? exists = rule.RemoveNotAffectedLink(lnk, c1Obj);
                                            if (exists != null)
                                            {
                                                if (exists == true)
                                                {
                                                    DeleteLink(obj as Row, lnk);
                                                    AddToLog("RemoveLink2", lnk, c1Obj);
                                                }
                                            }
                                            else
                                            {
                                                if (lnk.FlagExist(LinkFlags.Imported) && !lnk.FlagExist(LinkFlags.MarkDeleted))
                                                {
                                                    MarkDeleteLink(lnk.Row as Row, lnk);

                                                    API.PrintOutput(new ImportEvent(string.Format("Объект '{0}' в составе '{1}' помечен как отсутствующий в 1С", lnk.ChildRow.Caption,obj.Caption), EventResult.Warning, "Импорт: Пометить на удаление", obj));
                                                    lnk.Save(true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The object is saved after its links and checked in if GetObject left it
                    // checked out; it is then handed to AfterSaveObject.
                    obj.Save(false);
                    if (needCheckIn)
                        obj = DatabaseHelper.Connector.CheckIn(obj, true);
                    AfterSaveObject(c1Obj, obj as Row);
                    if (rule.ShowImportedMessage)
                    {
                        API.PrintOutput(new ImportEvent(string.Format("{0} импортирован успешно", c1Obj.ToString()), EventResult.Normal, "", obj));                       
                        SystemEvent.CreateEvent(obj as Row, string.Format("{0} импортирован успешно", c1Obj.ToString()), SystemEventResult.Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised after cancellation are neither reported nor counted, so a
                // cancelled run does not fail because of them.
                if (task == null || !task.Cancel)
                {
                    API.PrintOutput(new ImportEvent(string.Format("{0} - {1}", c1Obj.ToString(), ex.GetException().Message), EventResult.Error));
                    API.PrintOutput(ex,"");
                    API.PrintOutput(c1Obj.ToString());
                    errors.Add(ex.Message);
                }
                
            }
            if (task != null)
            {
                curCount++;
                // Percent of processed source objects, for example 3 of 12 gives 25; Save(DObject)
                // passes no task, so its zero maximum is never used here.
                int percent = (int)(((float)curCount / (float)maxCount) * 100);
                task.ReportProgress(percent, "");
            }
            return obj;
        }       

        /// <summary>
        /// Finds or creates the target row for a source object and, when the rule allows, fills it,
        /// creates a dated version or clone, and checks it out. needCheckIn tells the caller the
        /// returned row is left checked out. It returns null for NotExport sources and for
        /// UpdateKolvo sources outside the Izdelie, Product or Zakaz chapters. It also returns null
        /// when NeedGetObject refuses, or when nothing is found and nothing may be created.
        /// </summary>
        private ObjectBase GetObject(GetObjectRule rule, ObjectBase parentObject, Calculation.Service.DObject c1obj,out bool needCheckIn, bool createObject,bool plain,LinkList parentLinks)
        {
            bool updateKolvo = c1obj.HasValue("UpdateKolvo");           

            needCheckIn = false;

            object notExportValue = c1obj.GetValue("NotExport");
            if (notExportValue != null && Convert.ToBoolean(notExportValue))
            {
                return null;
            }

            DateTime newDate = IxsafenDateTime.MinValue;
           

            BaseChapter chapter = GetChapter(rule, c1obj);

            if(updateKolvo && (chapter == null || (!chapter.IsSubchapterOf("Izdelie") && !chapter.IsSubchapterOf("Product") && !chapter.IsSubchapterOf("Zakaz"))))
            {
                return null;
            }

            ObjectBase obj = null;

            needCheckIn = false;

            if (chapter != null)
            {
                if (rule.NeedGetObject != null)
                {
                    if (!rule.NeedGetObject(c1obj, parentObject))
                    {
                        return null;
                    }
                }

                if(rule.FindObject!=null)
                {
                    obj = rule.FindObject(c1obj, parentObject, parentLinks);
                }
                else
                {
                    // Without FindObject, the first key whose source value is non-empty and whose
                    // database property exists decides the search: the last row with that value at
                    // the source's CreationTime. Later keys are not tried even if that search
                    // finds nothing.
                    if (rule.PropFindKeys != null)
                    {
                        foreach (PropertyRule pRule in rule.PropFindKeys)
                        {
                            object dVal = c1obj.GetValue(pRule.DField);
                            if (dVal != null && dVal.ToString() != string.Empty && (chapter as Chapter).ChapterElement.Properties[pRule.DBField] != null)
                            {
                                obj = (chapter as Chapter).GetLastRow(pRule.DBField, dVal, (DateTime)c1obj.GetValue("CreationTime"));
                                break;
                            }
                        }
                    }
                }
                
                // Creation requires a miss, no UpdateKolvo mode and CreateIfNotFound, together
                // with either no FindObject or CreateIgnoreFind, and CanCreate must not refuse.
                if (obj == null && !updateKolvo && (rule.FindObject == null || rule.CreateIgnoreFind) && rule.CreateIfNotFound)
                {
                    if(rule.CanCreate == null || rule.CanCreate(parentObject as Row, obj as Row, c1obj))
                    {
                        // CreateVersion1, when present, overrides the CreateVersion flag.
                        bool createVersion = false;
                        if (rule.CreateVersion1 != null)
                            createVersion = rule.CreateVersion1(parentObject as Row, obj as Row, c1obj);
                        else
                            createVersion = rule.CreateVersion;

                        // The new row gets the source date only when versions are not created and
                        // SetObjectTime is set; otherwise it keeps IxsafenDateTime.MinValue.
                        if (!createVersion && rule.SetObjectTime)
                        {
                            newDate = (DateTime)c1obj.GetValue("CreationTime");
                        }

                        obj = CreateObject(chapter);
                        obj.SetFlag(ObjectFlags.Imported);
                        obj.CreationTime = newDate;

                        // When UpdateExisted is set, the update step below writes the properties
                        // for the new row as well, so they are not written twice.
                        if (!rule.UpdateExisted)
                            SetObject(rule, parentObject, obj, c1obj, plain);

                        obj = DatabaseHelper.Connector.CreateRow(obj, true);
                        AddToLog("CreateRow", obj, c1obj);
                        // A row created in CheckOut edit mode must be checked in later by the
                        // caller.
                        needCheckIn = obj.EditMode == EditMode.CheckOut;
                    }
                }
                // Rows that were found and rows just created both pass through this update step.
                if (obj != null && !updateKolvo)
                {
                    bool canUpdate = rule.CanUpdate(parentObject as Row, obj as Row, c1obj);
                    if (rule.UpdateExisted && canUpdate)
                    {
                        if (obj != null)
                        {
                            // Registered for GetImportedObject and in Rows, so Save and later
                            // lookups by ObjectId find it.
                            importedRows[c1obj] = obj as Row;

                            if(Rows.FindByObjectId(obj.ObjectId)==null)
                                Rows.Add(obj);
                        }
                        if (obj != null && !plain)
                        {

                            SetObject(rule, parentObject, obj, c1obj, plain);
                            obj.SetFlag(ObjectFlags.Imported);
                            obj.Save(false);
                            AddToLog("SaveRow", obj, c1obj);
                        }

                        bool createVersion = false;
                        if(rule.CreateVersion1!=null)
                            createVersion = rule.CreateVersion1(parentObject as Row, obj as Row, c1obj);
                        else
                            createVersion = rule.CreateVersion;

                        // A new version is considered only for versionable, non-plain rows whose
                        // calendar day differs from the source's CreationTime.
                        if ((obj != null && !plain) && createVersion && obj.Versionable)
                        {
                            newDate = (DateTime)c1obj.GetValue("CreationTime");

                            ObjectBase lastRow = null;
                            
                            if (newDate.Date != obj.CreationTime.Date)
                            {
                                // If the last version at the source date is from an earlier day, a
                                // new version dated at the source date is created, filled,
                                // registered and saved. The original row is checked in if it was
                                // checked out, and the version is returned instead. Otherwise the
                                // existing version at that date is returned unchanged.
                                lastRow = QueryCommands.GetLastRow(obj.ProductId, obj.Chapter, newDate);
                                if (lastRow.CreationTime.Date < newDate.Date)
                                {
                                    if (newDate < lastRow.CreationTime)
                                    {
                                        newDate = lastRow.CreationTime;
                                    }

                                    bool setObj = true;
                                    if (rule.NeedSetObject != null)
                                        setObj = rule.NeedSetObject(parentObject, obj, c1obj);

                                    ObjectCreateOptions ops = new ObjectCreateOptions(true, false, !setObj);
                                    ops.Time = newDate;
                                    ops.Edit = true;
                                    lastRow = DatabaseHelper.Connector.CreateVersion(lastRow, ops);
                                    lastRow.Chapter = chapter;
                                    AddToLog("CreateVersion", lastRow, c1obj);


                                    SetObject(rule, parentObject, lastRow, c1obj, plain);
                                    importedRows[c1obj] = lastRow as Row;                                    
                                    if (Rows.FindByObjectId(obj.ObjectId) == null)
                                        Rows.Add(lastRow);
                                    DatabaseHelper.Connector.SaveRow(lastRow);

                                    AddToLog("SaveRowCreateVersion", lastRow, c1obj);
                                    
                                    if (needCheckIn)
                                        DatabaseHelper.Connector.CheckIn(obj, false);
                                    // needCheckIn is recomputed from the original row's edit mode
                                    // after it was checked in.
                                    needCheckIn = obj.EditMode == EditMode.CheckOut;
                                    obj = lastRow;

                                }
                                else
                                {
                                    obj = lastRow;
                                }
                            }


                        }
                        // CreateClone replaces the target with a clone that the rule fills and
                        // that is created in the database; the original is checked in first if it
                        // was checked out.
                        if (obj != null && rule.CreateClone)
                        {
                            if (needCheckIn)
                                DatabaseHelper.Connector.CheckIn(obj, false);
                            ObjectBase clone = obj.Clone(true, false) as ObjectBase;
                            rule.SetCloneObject(parentObject as Row, obj as Row, clone as Row, c1obj);                            
                            clone.Create(false);
                            obj = clone;
                        }
                        if (obj != null)
                        {
                            // A non-editable row is reported as an error event but still returned;
                            // it is checked out only when CanCheckOut allows, which also sets
                            // needCheckIn.
                            if (!obj.CanEdit())
                            {
                                API.PrintOutput(new ImportEvent(string.Format("{0}, нельзя редактировать объект, версия от {1}",obj.Caption,obj.CreationTime.ToShortDateString()), EventResult.Error, ImportGroup));
                            }
                              


                            if (obj.CanCheckOut())
                            {
                                obj = DatabaseHelper.Connector.CheckOut(obj);
                                needCheckIn = true;
                            }
                        }
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Picks the chapter to import into: normally the rule's chapter, but the source type's own
        /// chapter when that is a subchapter of the rule's, so a more specific type keeps its
        /// chapter. Without a rule, the source type's chapter is used, which may be null.
        /// </summary>
        public virtual BaseChapter GetChapter(GetObjectRule rule, Calculation.Service.DObject obj)
        {
            if (rule != null)
            {
                BaseChapter chapter = Part.ActivePart.FindChapter(rule.Chapter);
                BaseChapter ch = Part.ActivePart.FindChapter(((dynamic)obj).ObjectType);

                if (ch != null && ch.IsSubchapterOf(chapter))
                    return ch;
                return chapter;
            }
            else
            {
                return Part.ActivePart.FindChapter(((dynamic)obj).ObjectType);
            }

        }

        /// <summary>
        /// Imports a single source object without a task, progress or the Import bookkeeping. There
        /// is no Prepare, cache clearing or AfterSave, so the source must already carry a DateTime
        /// CreationTime, and change-log rows stay pending in ChangelogObjects.
        /// </summary>
        public ObjectBase Save(Calculation.Service.DObject c1Obj)
        {
            int curCount = 0;

            BeforeSave();
            BeforeSave(c1Obj);

            bool plain = Convert.ToBoolean(c1Obj.GetValue("PlainObject"));
            return Save(null, c1Obj, null, 0, ref curCount, plain, null);
        }

        /// <summary>
        /// True when the link's child chapter lies under AllPocup or Izdelie.
        /// </summary>
        public static bool IsConstructor(Link lnk)
        {
            if (lnk.ChildChapter.IsSubchapterOf("AllPocup") || lnk.ChildChapter.IsSubchapterOf("Izdelie"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts every descendant reached through Childs and AnalogsList, excluding the object
        /// itself. For a root with two children, one of which has one child and one analog, the
        /// count is 2 + 1 + 1 = 4.
        /// </summary>
        private int GetCount(Calculation.Service.DObject obj)
        {
            int count = 0;
            foreach (Calculation.Service.DObject childObj in obj.Childs)
            {
                count++;
                count += GetCount(childObj);
            }
            foreach (Calculation.Service.DObject childObj in obj.AnalogsList)
            {
                count++;
                count += GetCount(childObj);
            }
            return count;
        }

        /// <summary>
        /// The setter replaces the list that Save appends to.
        /// </summary>
        public List<string> Errors { get => errors; set => errors = value; }

        /// <summary>
        /// Creates a Link from parent to child and registers it in NewLinks, so SetProperty does
        /// not log its property values one by one; its addition is then logged. NewLinks.Add throws
        /// if a link with the same ObjectId is already registered.
        /// </summary>
        public Link CreateLink(ObjectBase parent, ObjectBase child)
        {
            Link lnk = parent.CreateLink(typeof(Link), child) as Link;
            lnk.SetFlag(LinkFlags.Imported);

            NewLinks.Add(lnk.ObjectId, lnk);

            SetImportChanged(parent, lnk);


            if (SetImportChanged(lnk, null))
                CreateLogRow(lnk, "", "", "", string.Format("Добавлен объект '{0}': {1}", child.Chapter.Caption, child.ToString()), LogRowType.Added);

            return lnk;
        }

        /// <summary>
        /// Creates a row in the given chapter and registers it in NewRows, so its property changes
        /// are not logged one by one and SetImportChanged flags it as ImportNew; its creation is
        /// then logged.
        /// </summary>
        public Row CreateObject(BaseChapter ce)
        {
            Row obj = ce.CreateObject() as Row;
            NewRows.Add(obj.ObjectId, obj);
            obj.SetFlag(ObjectFlags.Imported);
            if(SetImportChanged(obj, null))
                CreateLogRow(obj, "", "", "", string.Format("Создан объект {0}: {1}", obj.Chapter.Caption, obj.ToString()), LogRowType.Added);
            return obj;
        }

        /// <summary>
        /// Adds a link through the parent's AddLink and logs the addition against the link; unlike
        /// CreateLink it does not register the link in NewLinks.
        /// </summary>
        public Link AddLink(Row parent, Row child)
        {
            Link lnk = parent.AddLink(child);
            lnk.SetFlag(LinkFlags.Imported);
            if (SetImportChanged(parent, lnk))
                CreateLogRow(lnk, "", "", "", string.Format("Добавлен объект '{0}': {1}", child.Chapter.Caption, child.ToString()), LogRowType.Added);
            return lnk;
        }

        /// <summary>
        /// Removes the link from the parent row and logs it against the parent; link.ChildRow must
        /// be non-null for the message.
        /// </summary>
        public bool RemoveLink(Row parent, Link link)
        {
            bool res =  parent.RemoveLink(link);
            if (SetImportChanged(parent, link))
                CreateLogRow(parent, "", "", "", string.Format("Исключен объект '{0}': {1}", link.ChildRow.Chapter.Caption, link.ChildRow.ToString()), LogRowType.Deleted);
            return res;
        }

        /// <summary>
        /// Only sets the MarkDeleted flag; the caller must save the link, as Save does after
        /// calling this.
        /// </summary>
        public bool MarkDeleteLink(Row parent, Link link)
        {            
            link.SetFlag(LinkFlags.MarkDeleted);
            if (SetImportChanged(parent, link))
                CreateLogRow(parent, "", "", "",string.Format("Будет удален объект '{0}': {1}", link.ChildRow.Chapter.Caption, link.ChildRow.ToString()), LogRowType.Deleted);
            return true;
        }

        /// <summary>
        /// Deletes the link in the database immediately through the connector and logs the deletion
        /// against the parent.
        /// </summary>
        public bool DeleteLink(Row parent, Link link)
        {
            bool res = DatabaseHelper.Connector.DeleteObject(link);
            if (SetImportChanged(parent, link))
                CreateLogRow(parent, "", "", "",string.Format("Удален объект '{0}': {1}", link.ChildRow.Chapter.Caption, link.ChildRow.ToString()), LogRowType.Deleted);
            return res;
        }

        /// <summary>
        /// Builds a new link for a saved child. The rule may substitute another parent or veto the
        /// link by returning null. The link is also refused when the parent's chapter element does
        /// not list the child's chapter among its ConsistedChapters. Otherwise it gets the given
        /// date and its link properties from SetLink.
        /// </summary>
        private Link GetLink(GetObjectRule rule, Calculation.Service.DObject currentC1Obj, ObjectBase parent, ObjectBase child, DateTime date)
        {
            if (rule.GetParentForLink != null)
            {
                parent = rule.GetParentForLink(currentC1Obj, parent, child);
                if (parent == null)
                {
                    return null;
                }
            }

            ChapterElement ce1 = (parent.Chapter as Chapter).ChapterElement;
            ChapterElement ce2 = (child.Chapter as Chapter).ChapterElement;

            if ((ce1.ConsistedChapters.FindByChildChapterId(ce2.ProductId, true) == null))
                return null;

            Link lnk = CreateLink(parent, child);
            lnk.CreationTime = date;

            SetLink(lnk, currentC1Obj, rule, parent, child);

            return lnk;
        }

        /// <summary>
        /// Writes only the rule's link properties: a custom SetProperty delegate wins; otherwise a
        /// value present in the source is copied into an existing property template. Link-typed
        /// properties receive an object resolved with the property's own ObjectRule against the
        /// same source object, with no parent.
        /// </summary>
        private void SetLink(Link lnk, Calculation.Service.DObject currentC1Obj, GetObjectRule rule, ObjectBase parent, ObjectBase child)
        {
            foreach (PropertyRule r in rule.PropRules)
            {
                if (r.LinkProp)
                {                    
                    if (r.SetProperty != null)
                    {
                        r.SetProperty(parent as Row, child as Row, lnk, currentC1Obj);
                    }
                    else
                    {
                        PropertyTemplate propTempl = lnk.PropertiesTemplates[r.DBField];
                        if (currentC1Obj.HasValue(r.DField))
                        {
                            object val = currentC1Obj.GetValue(r.DField);
                            if (propTempl != null)
                            {
                                if (propTempl.Type == PropertyType.Link || propTempl.Type == PropertyType.ProductLink)
                                {
                                    bool needCheckIn1 = false;
                                    val = GetObject(r.ObjectRule, null, currentC1Obj, out needCheckIn1, false,false,null);
                                }
                                SetProperty(lnk, r.DBField, val);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Objects touched by the current run, searched by ObjectId; Import makes it searchable and
        /// clears it.
        /// </summary>
        public ObjectBaseList Rows { get => importedRows1; set => importedRows1 = value; }

        /// <summary>
        /// Fills a target row from a source object. BeforeSetObject always runs, even when the
        /// source sets NeedUpdate to false, which stops everything after it. UpdateChapter in the
        /// source overrides the rule's flag and may move the row to the chapter GetChapter picks.
        /// </summary>
        private void SetObject(GetObjectRule rule, ObjectBase parentObject, ObjectBase obj, Calculation.Service.DObject c1obj, bool plain)
        {
            if (rule.BeforeSetObject != null)
                rule.BeforeSetObject(parentObject as Row, obj as Row, c1obj);

            bool needUpdate = true;
            if (c1obj.HasValue("NeedUpdate"))
                needUpdate = Convert.ToBoolean(c1obj.GetValue("NeedUpdate"));
            if (!needUpdate)
                return;

            bool? updateChapter = null;
            if (c1obj.HasValue("UpdateChapter"))
                updateChapter = Convert.ToBoolean(c1obj.GetValue("UpdateChapter"));
            if (updateChapter == null)
                updateChapter = rule.UpdateChapter;
            if (updateChapter.Value)
            {
                BaseChapter chapter = GetChapter(rule, c1obj);
                if (chapter != null)
                {
                    obj.Chapter = chapter;
                }
            }

            // A plain source copies every property by name, and SetProperty ignores names without
            // a template on the row. Otherwise SetObject runs first, then the non-link property
            // rules if NeedSetObject allows, then SetObject1.
            if (plain)
            {
                foreach (var prop in c1obj.Properties)
                {
                    SetProperty(obj, prop.Key, prop.Value);
                }
            }
            else
            {
                if (rule.SetObject != null)
                    rule.SetObject(parentObject as Row, obj as Row, c1obj);

                if (rule.NeedSetObject == null || rule.NeedSetObject(parentObject, obj, c1obj))
                {
                    foreach (PropertyRule r in rule.PropRules)
                    {
                        if (!r.LinkProp)
                        {
                            if (r.SetProperty != null)
                            {
                                r.SetProperty(parentObject as Row, obj as Row, null, c1obj);
                            }
                            else
                            {
                                bool canSet = true;

                                if (r.CanSetProperty != null)
                                {
                                    canSet = r.CanSetProperty(parentObject as Row, obj as Row, null, c1obj);
                                }
                                // A rule's value is written only when the row has a template for
                                // its DBField and the source contains DField; link-typed values
                                // are first resolved to an object through the rule's ObjectRule.
                                if (canSet)
                                {
                                    PropertyTemplate propTempl = (obj as Row).PropertiesTemplates[r.DBField];
                                    if (propTempl != null)
                                    {
                                        if (c1obj.Properties.ContainsKey(r.DField))
                                        {

                                            object val = c1obj.GetValue(r.DField);
                                            if (propTempl.Type == PropertyType.Link || propTempl.Type == PropertyType.ProductLink)
                                            {
                                                bool needCheckIn1 = false;
                                                val = GetObject(r.ObjectRule, null, c1obj, out needCheckIn1, false,false,null);
                                            }
                                            SetProperty(obj, r.DBField, val);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                if (rule.SetObject1 != null)
                    rule.SetObject1(parentObject as Row, obj as Row, c1obj);
            }
        }

        /// <summary>
        /// Writes one property value and tracks it as an import change. Nothing happens when the
        /// object has no properties or no template for the name. A property flagged ManualChanged
        /// on an existing object is left alone unless ignoreChanged is true, so manual edits
        /// survive re-imports.
        /// </summary>
        public void SetProperty(DBObject obj, string name, object value, bool ignoreChanged = false)
        {
            IElementWithProperties elm = obj as IElementWithProperties;
            if (elm == null)
                return;

            PropertyTemplate propTempl = elm.PropertiesTemplates[name];

            if (propTempl == null)
                return;

            if ((obj.IsNew || !elm.PropertyFlagExist(name, PropertyFlags.ManualChanged)) || ignoreChanged)
            {
                object oldValue = elm[name];
                elm[name] = value;

                // A log row is written only for a real change on an object this run did not
                // create. New rows and links are flagged but their values are not logged
                // individually, since their creation is already logged.
                if (obj.IsNew || !object.Equals(elm[name], oldValue))
                {
                    if (SetImportChanged(obj, null, name))
                    {
                        if (!NewLinks.ContainsKey(obj.ObjectId) && !NewRows.ContainsKey(obj.ObjectId))
                        {
                            DBObject obj1 = obj;
                            // For a link, the message names the child row rather than the link.
                            if (obj is Link)
                            {
                                obj1 = (obj as Link).ChildRow;
                            }
                            string comment = string.Format("{0}. Изменено значение свойства {1}. Старое значение {2}. Новое значение {3}", obj1.ToString(), propTempl.Caption, Convert.ToString(oldValue), Convert.ToString(value));
                            CreateLogRow(obj, Convert.ToString(oldValue), Convert.ToString(value), name,comment, LogRowType.Changed);
                        }
                    }
                }
                // The Imported flag is set whenever the write was allowed, even if the value did
                // not change.
                elm.SetPropertyFlag(name, PropertyFlags.Imported);
            }            
        }

        /// <summary>
        /// Change-log rows waiting for AfterSave; null means no list has been started in this run.
        /// </summary>
        private ObjectBaseList changelogObjects = null;

        public ObjectBaseList ChangelogObjects { get => changelogObjects; set => changelogObjects = value; }

        /// <summary>
        /// Creates a change-log row in Reg_ImportPropertiesChanges and sets its Zakaz to the owning
        /// object. For a link, ChangedObject is the child row for virtual links and the link itself
        /// otherwise; Zakaz is the link's row when that row's type is Zakaz, else that row's
        /// parent. For a row, Zakaz is its parent object.
        /// </summary>
        public virtual void CreateLogRow(DBObject obj, string oldValue, string newValue, string propName, string comment, LogRowType logRowType)
        {
            dynamic logObj = Part.ActivePart.FindChapter("Reg_ImportPropertiesChanges").CreateObject();
            if(obj is Link)
            {
                if ((obj as Link).FlagExist(LinkFlags.Virtual))
                {
                    (logObj as IElementWithProperties).SetLinkValue("ChangedObject", (obj as Link).ChildRow.ObjectId);
                }
                else {
                    (logObj as IElementWithProperties).SetLinkValue("ChangedObject", (obj as Link).ObjectId);
                }

                if ((obj as Link).Row != null)
                {
                    Row row = (obj as Link).Row as Row;
                    if (row.ChapterElement.Type == "Zakaz")
                    {
                        logObj.Zakaz = row;
                    }
                    else
                        logObj.Zakaz = row.ParentObject;
                }
            }
            if (obj is Row)
            {
                logObj.Zakaz = (obj as Row).ParentObject;
                (logObj as IElementWithProperties).SetLinkValue("ChangedObject", (obj as Row).ObjectId);
            }

            logObj.OldValue = oldValue;
            logObj.NewValue = newValue;
            logObj.PropName = propName;
            logObj.Text = comment;

            // The first log row of a run that has a Zakaz deletes the stored log rows of that
            // Zakaz and starts the list; before that happens, rows without a Zakaz are created but
            // not kept.
            if (ChangelogObjects == null && logObj.Zakaz != null)
            {
                ObjectBaseList list = Query.CreateNormal("SELECT * FROM Reg_ImportPropertiesChanges WHERE Zakaz = ?", logObj.Zakaz).LoadRows();
                foreach (DBObject obj1 in list)
                {
                    obj1.Delete();
                }
                ChangelogObjects = new ObjectBaseList();
            }
            if (ChangelogObjects != null)
            {
                ChangelogObjects.Add(logObj);                
            }
        }                        

        public Dictionary<Guid, BaseLink> NewLinks { get => newLinks; set => newLinks = value; }
        public Dictionary<Guid, ObjectBase> NewRows { get => newRows; set => newRows = value; }
        public Dictionary<Guid, ObjectBase> ImportChangedRows { get => importChangedRows; set => importChangedRows = value; }

        private Dictionary<Guid, BaseLink> newLinks = new Dictionary<Guid, BaseLink>();
        private Dictionary<Guid, ObjectBase> newRows = new Dictionary<Guid, ObjectBase>();
        private Dictionary<Guid, ObjectBase> importChangedRows = new Dictionary<Guid, ObjectBase>();

        /// <summary>
        /// Marks an object as changed by the import: the named property gets ImportChanged, a link
        /// gets the ImportChanged flag, and a row is registered in ImportChangedRows. A row that is
        /// new or created in this run is flagged ImportNew instead of ImportChanged, and an
        /// existing row already flagged ImportNew keeps that flag. This base version always returns
        /// true, so its callers always log.
        /// </summary>
        public virtual bool SetImportChanged(DBObject obj, Link link, string propName = null)
        {
            if(propName!=null)
                (obj as IElementWithProperties).SetPropertyFlag(propName, PropertyFlags.ImportChanged);

            if (obj is Link)
            {
                (obj as Link).SetFlag(LinkFlags.ImportChanged);
            }
            if (obj is Row)
            {
                ImportChangedRows[obj.ObjectId] = obj as Row;

                if (obj.IsNew || NewRows.ContainsKey(obj.ObjectId))
                {
                    (obj as Row).SetFlag(ObjectFlags.ImportNew);
                    (obj as Row).ResetFlag(ObjectFlags.ImportChanged);
                }
                else
                {
                    if (!(obj as Row).FlagExist(ObjectFlags.ImportNew))
                        (obj as Row).SetFlag(ObjectFlags.ImportChanged);
                }                
            }            
            return true;
        }

        /// <summary>
        /// Targets keyed by the source object they came from; Import fills them with the copied
        /// source objects and empties them before returning.
        /// </summary>
        protected Dictionary<Calculation.Service.DObject, Row> importedRows = new Dictionary<DObject, Row>();
        protected Dictionary<Calculation.Service.DObject, Link> importedLinks = new Dictionary<DObject, Link>();

        private ObjectBaseList importedRows1 =new ObjectBaseList();

        /// <summary>
        /// Returns the row imported for a source object, or null if there is none.
        /// </summary>
        public Row GetImportedObject(Calculation.Service.DObject obj)
        {
            if (importedRows.ContainsKey(obj))
                return importedRows[obj];
            return null;
        }
        /// <summary>
        /// Returns the link created or updated for a source object during Save, or null if there is
        /// none.
        /// </summary>
        public Link GetImportedLink(Calculation.Service.DObject obj)
        {
            if (importedLinks.ContainsKey(obj))
                return importedLinks[obj];
            return null;
        }
    }
}
