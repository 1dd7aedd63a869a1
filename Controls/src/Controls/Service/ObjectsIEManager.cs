/*
 * Exports a list of database objects into one serialized IEObject file, together with their
 * dependent rows, properties and links, and imports such a file back into the current database.
 * Import runs on a background Task with DB messages locked; task_DoWork stores the task in task1
 * and calls Import1. Import1 saves objects in repeated passes, so a child listed before its parent
 * gets another chance, then saves links and properties against the ids recorded in oldNewId, then
 * checks in the objects queued in objsToCheckIn. ImportObject merges settings from the existing
 * database object into the incoming one, writes it, and records the mapping from file id to saved
 * id. Virtual members let subclasses replace the connector, the ownership check, deletion,
 * notification, progress and error rethrowing.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Service;
using System.ComponentModel;
using Calculation.Forms;
using Calculation.Service;
using Calculation.Interfaces;
using Service;

namespace Calculation.Controls.Service
{
    public class ObjectsIEManager
    {
        /// <summary>
        /// Task running the current import. It is set in task_DoWork and read by ReportProgress and
        /// by the cancellation checks in Import1, which test it for null before reading Cancel.
        /// </summary>
        Task task1 = null;

        /// <summary>
        /// Builds one IEObject from the given objects and saves it. set replaces the default
        /// ImportSettings only when non-null. Each object is added as is. For an ObjectBase that
        /// belongs to a chapter and is not itself a chapter, its child rows and custom rows are
        /// added along with their links. Every ObjectBase also contributes its properties, unless
        /// it is a Coefficient, and its own links.
        /// </summary>
        public void Export(string fileName, DBObjectList objects, ImportSettings set = null)
        {
            IEObject obj = new IEObject();
            if (set != null) obj.ImportSettings = set;

            foreach (DBObject item in objects)
            {
                obj.Objects.Add(item);
                var baseItem = item as ObjectBase;
                if (baseItem != null)
                {
                    if (baseItem.Chapter != null)
                    {
                        if (!(baseItem is BaseChapter))
                        {
                            ObjectBaseList objs = new ObjectBaseList();
                            if (baseItem is Row)
                            {
                                // A DataCollectorRow is already in Objects at this point, but
                                // continue skips everything below, so none of its rows, properties
                                // or links are exported.
                                if (baseItem is DataCollectorRow) continue;
                                ObjectBaseList childRows = (baseItem as Row).ChildRows;
                                foreach (DBObject item1 in childRows)
                                {
                                    // Deduplication by ObjectId happens only within this item's
                                    // objs list, so a row reached as both a child row and a custom
                                    // row is added once for this item.
                                    if (objs.FindByObjectId(item1.ObjectId) == null)
                                    {
                                        objs.Add(item1);
                                    }
                                }
                            }
                            // Custom rows are loaded unless the chapter is an ICustomTableChapter
                            // whose IsCustom is true.
                            if (!(baseItem.Chapter.IChapter is ICustomTableChapter) || !(baseItem.Chapter.IChapter as ICustomTableChapter).IsCustom)
                            {
                                ObjectBaseList objs1 = DatabaseHelper.Connector.LoadRows(item.Id, 0, ObjectType.Custom, baseItem.Chapter);
                                foreach (DBObject item1 in objs1)
                                {
                                    if (objs.FindByObjectId(item1.ObjectId) == null)
                                    {
                                        objs.Add(item1);
                                    }
                                }
                            }
                            obj.Objects.AddRange(objs);

                            // Links are collected for each gathered row except DataCollectorRow
                            // ones, so the import can re-create the rows' connections.
                            foreach (ObjectBase item1 in objs)
                            {
                                if (item1 is DataCollectorRow) continue;
                                LinkList liks1 = DatabaseHelper.Connector.LoadLinks(item1.Id, Guid.Empty, item1.Chapter, 0, ObjectType.Custom);
                                obj.Links.AddRange(liks1);
                            }
                        }
                    }
                    // Coefficients skip property loading; their Value travels with the object
                    // itself and is handled in ImportObject.
                    if (!(baseItem is Coefficient))
                    {
                        BasePropertyList props = DatabaseHelper.Connector.LoadProperties(item, 0, ObjectType.Custom);
                        foreach (BaseProperty item1 in props)
                        {
                            obj.Properties.Add(item1);
                        }
                    }
                    // Links of the item itself are loaded for every ObjectBase, chapters included,
                    // using whatever Chapter it has.
                    LinkList links = DatabaseHelper.Connector.LoadLinks(item.Id, Guid.Empty, baseItem.Chapter, 0, ObjectType.Custom);

                    foreach (BaseLink item1 in links)
                    {
                        if (item1 is Link)
                        {
                            Link link = item1 as Link;

                            // For a Self link, the child row is added as an object so it is
                            // recreated with its own row; Import1 later skips saving links of this
                            // template type.
                            if (link.LinkTemplate.LinkTemplateType == LinkTemplateType.Self)
                            {

                                obj.Objects.Add(link.ChildRow);
                            }
                        }
                        obj.Links.Add(item1);
                    }
                }
            }

           
            // The runtime type of obj is passed, so the file is written and later read as
            // IEObject, which Import1 loads with typeof(IEObject).
            global::Service.SerializeHelper.Save(fileName, obj.GetType(), obj);
        }

        /// <summary>
        /// When a subclass returns true, Import1 rethrows each per-item error instead of reporting
        /// it and moving on.
        /// </summary>
        protected virtual bool ThrowException
        {
            get { return false; }
        }

        /// <summary>
        /// Returns as soon as the task starts. DB messages stay locked until task_TaskCompleted
        /// unlocks them, and the file name is passed inside an object array that task_DoWork
        /// unpacks.
        /// </summary>
        public void Import(string fileName)
        {
            DBMessagesService.Lock(true);
            Task task = Task.AddTask("Импорт данных", false);
            task.DoWork += new DoWorkEventHandler(task_DoWork);
            task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
            task.StartTask(new object[] { fileName });

        }

        /// <summary>
        /// Runs on the task's worker. It remembers the task for progress and cancellation, then
        /// imports with askUpdateMetadata true, so the user is asked before metadata is reloaded.
        /// </summary>
        void task_DoWork(object sender, DoWorkEventArgs e)
        {
            Task task = Task.GetTask(sender);
            string fileName = (string)(e.Argument as Array).GetValue(0);
            task1 = task;
            Import1(fileName, true);
        }
        /// <summary>
        /// Detaching with new delegate instances works because delegates with the same target and
        /// method compare equal. This stops a reused Task from calling these handlers again, and
        /// then undoes the Lock from Import.
        /// </summary>
        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= new DoWorkEventHandler(task_DoWork);
            task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
            DBMessagesService.Unlock();
        }

        /// <summary>
        /// Writes text and the exception to LogManager when ex is non-null, and always posts an
        /// Error event to EventsForm, whatever the value of log.
        /// </summary>
        protected virtual void Notify(string text, Exception ex, bool log)
        {
            if (ex != null)
            {
                LogManager.Add(text, false);
                LogManager.Add(ex);
            }
            EventsForm.CreateLogItem(new ImportEvent(text, EventResult.Error), true);
        }
        /// <summary>
        /// With log true, the text goes only to LogManager; otherwise it goes only to EventsForm as
        /// an event with the given result. Import1 uses true for per-link and per-property success
        /// lines and false for messages the user should see.
        /// </summary>
        protected virtual void Notify(string text, EventResult result, bool log)
        {
            if (log)
            {
                LogManager.Add(text, false);
            }
            else
                EventsForm.CreateLogItem(new ImportEvent(text, result), true);
        }

        /// <summary>
        /// Forwards to the running task; progress values come from Import1's weighted counter.
        /// </summary>
        protected virtual void ReportProgress(int percent, string text)
        {
            task1.ReportProgress(percent, text);
        }

        /// <summary>
        /// Every save, load and delete in the import goes through this property, so a subclass can
        /// direct the import at another connector.
        /// </summary>
        protected virtual IDatabaseConnector Connector
        {
            get
            {
                return DatabaseHelper.Connector;
            }
        }

        /// <summary>
        /// An existing object may be overwritten only when it has no owner (UserId 0) or belongs to
        /// the current user. For example, UserId 5 with current user 7 gives false, and Import1
        /// then leaves the object unimported.
        /// </summary>
        protected virtual bool CanImport(ObjectBase oldObj)
        {
            bool result = true;

            //Определяем возможность загрузки объекта

            if (oldObj.UserId == 0 || oldObj.UserId == User.CurrentUser.Id)
                return result;
            if (!(oldObj.UserId == User.CurrentUser.Id))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Performs the actual removal; DeleteObject calls it only when NeedDelete agrees.
        /// </summary>
        protected virtual bool DeleteObject1(ObjectBase oldObj)
        {
            return Connector.DeleteObject(oldObj);
        }

        /// <summary>
        /// With this base answer, DeleteObject returns false for every existing object, so
        /// ImportObject saves over the existing row instead of deleting it and creating a new one.
        /// </summary>
        protected virtual bool NeedDelete(ObjectBase oldObj)
        {
            return false;
        }

        /// <summary>
        /// Returns true for a null object and false when NeedDelete declines. Otherwise it returns
        /// the connector's answer. An exception is reported and also gives false, which makes
        /// ImportObject take the save-over-existing path.
        /// </summary>
        protected bool DeleteObject(ObjectBase oldObj)
        {
            bool result = true;

            if (oldObj != null)
            {
                try
                {
                    if (NeedDelete(oldObj))
                        result = DeleteObject1(oldObj);
                    else
                        result = false;
                }
                catch (Exception ex)
                {
                    Notify("Ошибка удаления " + ex.Message, ex, false);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Used on the partial, non-ImportAll path of ImportObject. There the first template comes
        /// from the database chapter and the second from the file, so permissions and descriptions
        /// flow from the file into the database copy when the settings ask for them.
        /// </summary>
        protected virtual void ImportPropertyTemplate1(IEObject obj, PropertyTemplate newProp, PropertyTemplate oldProp)
        {
            if (newProp == null)
                return;
            if (obj.ImportSettings.ImportPermissions)
            {
                newProp.Permissions = oldProp.Permissions;
                newProp.Permissions.Parent = newProp;
            }
            if (obj.ImportSettings.ImportComment)
            {
                newProp.Description = oldProp.Description;
            }
        }

        /// <summary>
        /// Used on the ImportAll path, where newProp comes from the file and oldProp from the
        /// database. The database template's Overrides flags choose which fields keep their local
        /// values over the file's. Nothing is merged in a system database.
        /// </summary>
        protected virtual void ImportPropertyTemplate(PropertyTemplate newProp, PropertyTemplate oldProp)
        {
            if (newProp == null)
                return;
            if (!ApplicationOptions.IsSystemDatabase)
            {
                newProp.Overrides = oldProp.Overrides;
                // Local permissions replace the file's only when there is at least one, so an
                // empty local set leaves the file's permissions in place.
                if (newProp != null && oldProp.Permissions.Count > 0)
                {
                    newProp.Permissions = oldProp.Permissions;
                    newProp.Permissions.Parent = newProp;
                }
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.Caption)) newProp.Caption = oldProp.Caption;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.Decription)) newProp.Description = oldProp.Description;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.Type)) newProp.Type = oldProp.Type;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.DigitsCount)) newProp.DigitsCount = oldProp.DigitsCount;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.DefaultValue)) newProp.DefaultValue = oldProp.DefaultValue;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.Saveble)) newProp.Saveble = oldProp.Saveble;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.Browsable)) newProp.Browsable = oldProp.Browsable;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.ReadOnly)) newProp.ReadOnly = oldProp.ReadOnly;
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.DefaultValues)) newProp.DefaultValues = oldProp.DefaultValues; // чтобы не перетиралось в догрузе, в SaveRow и при импорте в другую базу
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.ScriptString)) newProp.ScriptString = oldProp.ScriptString;
                // PropertyChapters is cleared before PropChapterGuid is set, so the template does
                // not keep the chapter list tied to the file's guid.
                if (oldProp.Overrides.HasFlag(PropertyTemplateOverrides.PropChapterGuid))
                {
                    newProp.PropertyChapters = null;
                    newProp.PropChapterGuid = oldProp.PropChapterGuid;
                }
            }
        }

        /// <summary>
        /// objBase is the object read from the file and oldObj is the matching database object, or
        /// null when none exists. The method first carries type-specific data from oldObj into
        /// objBase, then creates a new row or saves over the existing one. Last, it maps objBase's
        /// file id to the saved id so children, links and properties can find it.
        /// </summary>
        protected virtual void ImportObject(IEObject iEObject, ObjectBase objBase, ObjectBase oldObj)
        {
            PermissionsRow perms;

            // For permission rows, a non-empty local permission set replaces the incoming one and
            // is re-parented to the incoming row.
            if (oldObj is PermissionsRow)
            {
                perms = objBase as PermissionsRow;
                if ((oldObj as PermissionsRow).Permissions.Count > 0)
                {
                    (objBase as PermissionsRow).Permissions = (oldObj as PermissionsRow).Permissions;
                    (objBase as PermissionsRow).Permissions.Parent = perms;
                }
            }
            // With ImportAll, the incoming chapter is kept and local customisations are copied
            // onto it. Otherwise the existing chapter is kept and only permissions and comments
            // from the file are merged into it.
            if (oldObj is BaseChapter)
            {
                BaseChapter baseChapter = objBase as BaseChapter;
                // полный импорт
                if (iEObject.ImportSettings.ImportAll)
                {
                    // On a full import, local chapter permissions survive unless the settings ask
                    // to import permissions.
                    if ((oldObj as BaseChapter).Permissions.Count > 0 && !iEObject.ImportSettings.ImportPermissions)
                    {
                        (objBase as BaseChapter).Permissions = (oldObj as BaseChapter).Permissions;
                        (objBase as BaseChapter).Permissions.Parent = baseChapter;
                    }
                    // Outside a system database, the local Overrides are adopted first, and those
                    // flags then decide which local caption and edit mode win. In a system
                    // database, the file's flags are used as they stand.
                    if (!ApplicationOptions.IsSystemDatabase) baseChapter.Overrides = (oldObj as BaseChapter).Overrides;
                    if (baseChapter.Overrides.HasFlag(BaseChapterOverrides.Caption)) baseChapter.Caption = (oldObj as BaseChapter).Caption;
                    if (baseChapter.Overrides.HasFlag(BaseChapterOverrides.ChapterEditMode)) baseChapter.ChapterEditMode = (oldObj as BaseChapter).ChapterEditMode;
                    if (oldObj is ChapterElement)
                    {
                        ChapterElement chap = oldObj as ChapterElement;
                        ChapterElement newChap = objBase as ChapterElement;
                        if (!ApplicationOptions.IsSystemDatabase) newChap.ChapterElementOverrides = chap.ChapterElementOverrides;
                        if (newChap.ChapterElementOverrides.HasFlag(ChapterElementOverrides.StatusSchemaGuid)) newChap.StatusSchemaGuid = chap.StatusSchemaGuid;
                        if (newChap.ChapterElementOverrides.HasFlag(ChapterElementOverrides.HistoryMode)) newChap.Options.HistoryMode = chap.Options.HistoryMode;
                        if (newChap.ChapterElementOverrides.HasFlag(ChapterElementOverrides.UseEditor)) newChap.Options.UseEditor = chap.Options.UseEditor;

                        // Templates are matched by name. Matching ones are merged. A local
                        // template missing from the file is added to the incoming chapter, so
                        // local additions survive a full import.
                        foreach (PropertyTemplate prop in chap.Properties)
                        {
                            PropertyTemplate newProp = (objBase as ChapterElement).Properties[prop.Name];
                            if (newProp != null)
                                ImportPropertyTemplate(newProp, prop);
                            else
                                (objBase as ChapterElement).Properties.Add(prop);
                        }

                        // Link templates are matched by child chapter id, and only matching ones
                        // are merged; local link templates absent from the file are not added.
                        foreach (LinkTemplate prop in chap.ConsistedChapters)
                        {
                            LinkTemplate newProp = (objBase as ChapterElement).ConsistedChapters.FindByChildChapterId(prop.ChildChapterId, false);
                            if (newProp != null)
                            {
                                if (prop.Permissions.Count > 0 && !iEObject.ImportSettings.ImportPermissions)
                                {
                                    newProp.Permissions = prop.Permissions;
                                    newProp.Permissions.Parent = newProp;
                                }

                                foreach (PropertyTemplate prope in prop.Properties)
                                {
                                    PropertyTemplate newProps = newProp.Properties[prope.Name];
                                    if (newProps != null)
                                        ImportPropertyTemplate(newProps, prope);
                                    else
                                        newProp.Properties.Add(prope);
                                }
                            }
                        }
                        // The file's "System" key is written into the local key set before that
                        // set replaces the incoming keys. The chapter thus ends with all local
                        // keys plus the file's System value.
                        if ((objBase as BaseChapter).GetKey("System") != null)
                            (oldObj as BaseChapter).SetKey("System", (objBase as BaseChapter).GetKey("System"));
                        (objBase as BaseChapter).Keys = (oldObj as BaseChapter).Keys;
                        // In a system database, the User key is reset and System is set to
                        // true.ToString(), which is "True".
                        if (ApplicationOptions.IsSystemDatabase)
                        {
                            (objBase as BaseChapter).ResetKey("User");
                            (objBase as BaseChapter).SetKey("System", true.ToString());
                        }
                        // A local Context replaces the incoming one only when it is non-null.
                        if ((oldObj as ChapterElement).Context != null)
                            (objBase as ChapterElement).Context = (oldObj as ChapterElement).Context;
                    }
                    // This runs for any MainConfigChapter on the full path. Local default contexts
                    // are added to, or replace entries in, the incoming list.
                    if (oldObj is MainConfigChapter)
                    {
                        foreach (ChapterContext item in (oldObj as MainConfigChapter).DefaultContexts)
                        {
                            (objBase as MainConfigChapter).DefaultContexts.AddOrReplace(item);
                        }
                    }
                }
                else
                {
                    // From here objBase refers to the database chapter, which is what gets saved
                    // below, while baseChapter still holds the chapter from the file.
                    objBase = oldObj as BaseChapter;
                    if (iEObject.ImportSettings.ImportPermissions)
                    {
                        (objBase as BaseChapter).Permissions = baseChapter.Permissions;
                        (objBase as BaseChapter).Permissions.Parent = objBase as BaseChapter;
                    }
                    if (objBase is ChapterElement)
                    {
                        ChapterElement chap = (ChapterElement)objBase;
                        // Only templates present in both chapters are touched; file-only templates
                        // are not added on this path.
                        foreach (PropertyTemplate prop in (baseChapter as ChapterElement).Properties)
                        {
                            PropertyTemplate newProp = chap.Properties[prop.Name];
                            if (newProp != null)
                                ImportPropertyTemplate1(iEObject, newProp, prop);
                             }
                        foreach (LinkTemplate prop in (baseChapter as ChapterElement).ConsistedChapters)
                        {
                            LinkTemplate newProp = chap.ConsistedChapters.FindByChildChapterId(prop.ChildChapterId, false);
                            if (newProp != null)
                            {
                                if (iEObject.ImportSettings.ImportPermissions)
                                {
                                    newProp.Permissions = prop.Permissions;
                                    newProp.Permissions.Parent = newProp;
                                }

                                foreach (PropertyTemplate prope in prop.Properties)
                                {
                                    PropertyTemplate newProps = newProp.Properties[prope.Name];
                                    if (newProps != null)
                                        ImportPropertyTemplate1(iEObject, newProps, prope);
                                }
                            }
                        }
                    }
                }
            }
            // A task row keeps its local schedule, enable flag and last start and end times, so
            // importing a task definition does not reset when it runs.
            if (oldObj is TaskRow)
            {
                TaskRow task = objBase as TaskRow;
                task.LastStart = (oldObj as TaskRow).LastStart;
                task["Task_Period"] = (oldObj as TaskRow)["Task_Period"];
                task["Task_Time"] = (oldObj as TaskRow)["Task_Time"];
                task["CanUse"] = (oldObj as TaskRow)["CanUse"];
                task["Task_LastEnd"] = (oldObj as TaskRow)["Task_LastEnd"];

            }
            // A coefficient keeps its local Value; LinkValue is copied only when the local one is
            // not Guid.Empty.
            if (oldObj is Coefficient)
            {
                Coefficient coef = objBase as Coefficient;
                if (coef != null)
                {
                    coef.Value = (oldObj as Coefficient).Value;
                    if ((oldObj as Coefficient).LinkValue != Guid.Empty)
                        coef.LinkValue = (oldObj as Coefficient).LinkValue;
                }
            }

            // For an existing object, the saved row takes the database Id. A new object is marked
            // IsNew and gets a negative generated id. swapid keeps the file id for the mapping
            // recorded below.
            int oldId = 0;
            bool needDel = true;
            if (oldObj != null)
            {
                needDel = DeleteObject(oldObj);
                oldId = oldObj.Id;
            }
            else
            {
                objBase.IsNew = true;
                oldId = -objBase.GenerateId();
            }
            int swapid = objBase.Id;
            objBase.Id = oldId;
            ObjectBase result = null;
            // A fresh row is created when there was no database object or the old one was deleted;
            // otherwise the existing object is updated in place.
            if (needDel || oldObj == null)
            {
                result = Connector.CreateRow(objBase, true);
            }
            else
            {
                // The object is checked out when that is possible, before saving it.
                if (oldObj.CanCheckOut())
                {
                    Connector.CheckOut(oldObj);
                }
                // For EditOnly objects, the row is assigned to the current user and Id and
                // ParentObjId are forced negative. Id 42 becomes -42, -42 stays -42, and a
                // ParentObjId of 0 stays 0.
                if (oldObj.EditMode == EditMode.EditOnly)
                {
                    objBase.UserId = Connector.CurrentUser.Id;
                    objBase.Id = -Math.Abs(objBase.Id);
                    objBase.ParentObjId = -Math.Abs(objBase.ParentObjId);
                }
                // For rows, a clone of the database row receives the incoming data fields and is
                // saved instead of the incoming object itself.
                if (oldObj is Row)
                {
                    Row copyTo = oldObj.Clone(false, false) as Row;
                    copyTo.CopyDataFields(objBase);
                    objBase = copyTo;
                }
                Connector.SaveRow(objBase);
                result = objBase;
            }
            // Records file id to saved id under the chapter type. If file row 17 is saved as 305,
            // GetNewId(17, the same chapter type) returns 305 from then on.
            SetNewId(swapid, result.Id, result.Chapter);
            // Top-level EditOnly objects are queued and checked in only after all links and
            // properties are saved.
            if (result.ParentObjId == 0 && result.EditMode == EditMode.EditOnly)
            {
                objsToCheckIn.Add(result);
            }
        }

        /// <summary>
        /// Outer key is the id from the file; inner key is the chapter's IChapter.Type, or ""
        /// without a chapter. Equal file ids from different chapter types therefore map separately.
        /// </summary>
        Dictionary<int, Dictionary<string, int>> oldNewId = new Dictionary<int, Dictionary<string, int>>();

        /// <summary>
        /// Returns 0 when no mapping exists, and callers treat 0 as a parent that has not been
        /// imported. The chapter must resolve to the same type key used when the mapping was set.
        /// </summary>
        int GetNewId(int oldId, BaseChapter chapter)
        {
            int result = 0;
            if (oldNewId.ContainsKey(oldId))
            {
                string typeId = "";
                if (chapter != null)
                    typeId = chapter.IChapter.Type;
                if (oldNewId[oldId].ContainsKey(typeId))
                {
                    result = oldNewId[oldId][typeId];
                }
            }
            return result;
        }

        /// <summary>
        /// A later call for the same id and type overwrites the earlier target.
        /// </summary>
        void SetNewId(int oldId, int newId, BaseChapter chapter)
        {
            if (!oldNewId.ContainsKey(oldId))
            {
                oldNewId[oldId] = new Dictionary<string, int>();
            }
            string typeId = "";
            if (chapter != null)
                typeId = chapter.IChapter.Type;
            oldNewId[oldId][typeId] = newId;
        }

        /// <summary>
        /// Filled by ImportObject and consumed by the check-in loop at the end of Import1.
        /// </summary>
        List<ObjectBase> objsToCheckIn = new List<ObjectBase>();
        public static string Extension = ".brc";

        List<ObjectBase> objsImported = new List<ObjectBase>();

        /// <summary>
        /// Loads the file and saves its objects, then links, then properties, since the latter two
        /// need the id mapping the objects produce. It then checks in queued objects and may reload
        /// metadata. ScriptManager.Lock stays true for all saving and is released in the finally
        /// block, even when an error is rethrown.
        /// </summary>
        protected void Import1(string fileName, bool askUpdateMetadata)
        {
            bool addMetaData = false;
            IEObject obj = global::Service.SerializeHelper.Load(fileName, typeof(IEObject)) as IEObject;
            // Properties weigh 1.4 in the total. 10 objects, 5 links and 10 properties give 10 + 5
            // + 14 = 29; i1 then starts at (int)5.8 = 5, so the first report is 5/29*100, about 17
            // percent.
            double count = (int)(
                obj.Objects.Count +
                obj.Links.Count +
                obj.Properties.Count * 1.4);

            int i1 = (int)(count * 0.2);
            ReportProgress((int)(i1 / count * 100), "");
            int partId = 0;
            // Every imported object and property receives this part id; a Part in the file
            // switches it for the items after it.
            if (Part.ActivePart != null) partId = Part.ActivePart.Id;

            // left is the same list as obj.Objects, so removing imported items also removes them
            // there. FindById below therefore only finds parents still waiting to be imported.
            DBObjectList left = obj.Objects;
            DBObjectList reimported = new ObjectBaseList();
            ScriptManager.Lock = true;
            try
            {
                // Each pass tries every remaining object; successes are removed at the start of
                // the next pass. The loop ends when nothing is left or a pass imports nothing. A
                // child listed before its parent is deferred in pass one and, in pass two, is
                // saved with the mapped parent id.
                while (reimported != null && left.Count > 0)
                {
                    foreach (DBObject obj1 in reimported)
                    {
                        left.Remove(obj1);
                    }
                    reimported.Clear();
                    foreach (DBObject curObj in left)
                    {
                        // Cancelling breaks only the current pass. The following pass then breaks
                        // at once with nothing imported, which ends the loop.
                        if (task1 != null && task1.Cancel)
                        {
                            break;
                        }

                        bool result = true;

                        // Any chapter in the file makes Import1 offer a metadata reload at the
                        // end.
                        if (curObj is BaseChapter)
                        {
                            addMetaData = true;
                        }
                        ObjectBase objectBase = curObj as ObjectBase;
                        try
                        {
                            if (objectBase != null)
                            {
                                objectBase.Connector = this.Connector;
                                if (partId != 0) objectBase.PartId = partId;
                                ObjectBase oldObj = null;
                                // The database match is looked up by ObjectId rather than Id,
                                // either through the connector when there is no chapter or through
                                // the object's chapter.
                                if (objectBase.Chapter == null)
                                    oldObj = Connector.LoadObject(curObj.ObjectId, typeof(ObjectBase), true, ObjectType.Custom, objectBase.Chapter) as ObjectBase;
                                else
                                    oldObj = objectBase.Chapter.LoadObject(curObj.ObjectId, true, ObjectType.Custom) as ObjectBase;
                                if (oldObj != null)
                                {
                                    // An object owned by another user is skipped; it stays in left
                                    // and is reported as not imported.
                                    result = CanImport(oldObj);
                                }
                                if (result)
                                {
                                    if (objectBase.ParentLinkId != 0)
                                    {
                                        Chapter parentChapter = null;
                                        if (objectBase is Row)
                                        {
                                            // For rows, the first parent-link chapter supplies the
                                            // type key for the mapping; other objects look up
                                            // under "".
                                            parentChapter = (objectBase as Row).ChapterElement.ParentLinksChapters.First as Chapter;
                                        }
                                        int newParentId = GetNewId(objectBase.ParentLinkId, parentChapter);
                                        if (newParentId != 0)
                                            objectBase.ParentLinkId = newParentId;
                                        else
                                        {
                                            // A parent still pending in the file defers this
                                            // object to a later pass. A parent not in the file at
                                            // all leaves the original id in place. Chapters are
                                            // never deferred.
                                            if (!(objectBase is BaseChapter) && obj.Objects.FindById(objectBase.ParentLinkId) != null)
                                                result = false;
                                        }
                                    }
                                    if (objectBase.ParentObjId != 0)
                                    {
                                        Chapter parentChapter = null;
                                        if (objectBase is Row)
                                        {
                                            parentChapter = (objectBase as Row).ChapterElement.ParentObjectChapters.First as Chapter;
                                        }
                                        int newParentId = GetNewId(objectBase.ParentObjId, parentChapter);
                                        if (newParentId != 0)
                                            objectBase.ParentObjId = newParentId;
                                        else
                                        {
                                            if (!(objectBase is BaseChapter) && obj.Objects.FindById(objectBase.ParentObjId) != null)
                                                result = false;
                                        }
                                    }
                                    if (result)
                                    {
                                        ImportObject(obj, objectBase, oldObj);
                                    }
                                }
                            }
                            // Parts and users are saved here whatever result says.
                            Part curPart = curObj as Part;
                            if (curPart != null)
                            {
                                partId = curPart.Id;
                                Connector.SavePart(curPart);
                            }
                            User curUser = curObj as User;
                            if (curUser != null)
                            {
                                curUser.Connector = Connector;
                                curUser.Save(false);
                            }

                            if (result)
                            {
                                Notify(string.Format("Объект {0} импортирован", curObj.Caption), EventResult.Success, false);
                                // Only successful objects are marked; failed ones stay in left and
                                // are retried in the next pass.
                                reimported.Add(curObj);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Falls back to ObjectId because reading Caption may itself throw.
                            string cap = curObj.ObjectId.ToString();
                            try
                            {
                                cap = curObj.Caption;
                            }
                            catch
                            {
                            }
                            Notify(string.Format("{0} - {1}", cap, ex.Message), ex, false);
                            if (ThrowException)
                                throw;
                        }

                        i1++;
                        ReportProgress((int)(i1 / count * 100), "");
                    }
                    // A pass with no successes sets reimported to null, which stops the while
                    // loop.
                    if (reimported.Count == 0) reimported = null;
                }

                // Whatever remains in left was never imported and is reported one by one.
                foreach (DBObject obj1 in left)
                {
                    Notify(string.Format("Не удалось импортировать {0}", obj1.Caption), EventResult.Failed, false);
                }

                foreach (BaseLink loadLink in obj.Links)
                {
                    BaseLink curLink = loadLink;
                    if (task1 != null && task1.Cancel)
                    {
                        break;
                    }

                    // Self links are skipped; their child rows were exported and imported as
                    // objects.
                    if (curLink is Link)
                    {
                        if ((curLink as Link).LinkTemplate.LinkTemplateType == LinkTemplateType.Self)
                        {
                            continue;
                        }
                    }
                    try
                    {
                        // An existing link with the same ObjectId is reused: it keeps its database
                        // Id and takes the file's data fields.
                        BaseLink oldLink = Connector.LoadLink(curLink.ObjectId, curLink.GetType(), true, curLink.ParentChapter, curLink.ChildChapter);
                        if (oldLink != null)
                        {
                            curLink.Id = oldLink.Id;
                            oldLink.CopyDataFields(loadLink);
                            curLink = oldLink;
                        }
                        curLink.Connector = Connector;

                        bool save = true;

                        // A link is saved only when its row was imported in this run and that row
                        // can be loaded from the parent chapter. New links get a negative
                        // generated id.
                        int newId = GetNewId(curLink.RowId, curLink.ParentChapter);
                        if (newId != 0)
                        {
                            ObjectBase parentObj = curLink.ParentChapter.LoadObject(newId, true, ObjectType.Custom) as ObjectBase;
                            if(parentObj != null)
                            {
                                curLink.RowId = newId;
                                if (oldLink == null)
                                    curLink.Id = -curLink.GenerateId();
                            }
                            else
                            {
                                save = false;
                            }
                        }
                        else
                        {
                            save = false;
                        }
                        if(save)
                        {
                            Connector.SaveLink(curLink);

                            // Success is written only to the log, while failures are shown as
                            // events.
                            Notify("Связь " + curLink.Id + " " + curLink.GetType() + " импортирована", EventResult.Success, true);
                        }
                        else
                        {
                            Notify(string.Format("Не удалось импортировать связь {0} {1}. Родительский объект не сохранен", curLink.Id, curLink.GetType()), EventResult.Failed, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the assembly locations of the connector interface and of the
                        // connector actually used. Notify then receives a new exception built only
                        // from the message.
                        LogManager.Add("IDatabaseConnector" + typeof(IDatabaseConnector).Assembly.Location, false);
                        LogManager.Add("Connector" + Connector.GetType().Assembly.Location, false);
                        string text1 = ex.Message;
                        Notify(text1, new Exception(text1), false);
                        if (ThrowException)
                            throw;
                    }


                    i1++;
                    ReportProgress((int)(i1 / count * 100), "");
                }


                foreach (BaseProperty curProp in obj.Properties)
                {
                    if (task1 != null && task1.Cancel)
                    {
                        break;
                    }

                    try
                    {
                        bool result = true;
                        if (partId != 0) curProp.PartId = partId;

                        // A property is saved only when its parent object was mapped in this run;
                        // otherwise the throw routes it to the catch, which reports it with its
                        // name.
                        int newId = GetNewId(curProp.ParentId, curProp.Chapter);
                        if (newId != 0)
                        {
                            curProp.ParentId = newId;
                        }
                        else
                        {
                            result = false;
                        }
                        if (result)
                        {
                            Connector.SaveProperty(curProp);
                            Notify("Свойство " + curProp.ParentId + "  " + curProp.Name + " импортировано", EventResult.Success, true);
                        }
                        else
                        {
                            throw new Exception("Родительский объект не сохранен");
                        }
                    }
                    catch (Exception ex)
                    {
                        string text1 = "";
                        try
                        {
                            text1 += curProp.Name;
                        }
                        catch
                        {

                        }

                        Notify(ex.Message + "  " + text1, ex, false);
                        if (ThrowException)
                            throw;
                    }

                    i1++;
                    ReportProgress((int)(i1 / count * 100), "");
                }

                // Check-in runs only after every object, link and property has been written.
                foreach (ObjectBase obj1 in objsToCheckIn)
                {
                    Connector.CheckIn(obj1, false);
                    Notify("Объект " + obj1 + " сдан", EventResult.Success, false);
                }
            }
            finally
            {

                ScriptManager.Lock = false;
            }
            // When chapters were imported, the user is asked first if askUpdateMetadata is set;
            // otherwise the reload happens directly. ReloadConfig(-1) runs only when the connector
            // provides IConfigChanged.
            if (addMetaData)
            {
                bool addMetaData1 = true;
                if (askUpdateMetadata)
                    addMetaData1 = IxsafenMessage.ShowQuestion("Обновить метаданные?") == global::Service.MessageResult.Yes;
                if (addMetaData1)
                {
                    Notify("Обновление структуры БД", EventResult.Success, true);

                    IConfigChanged config = Connector.GetService<IConfigChanged>();
                    if (config != null)
                        config.ReloadConfig(-1);
                    Notify("Обновление структуры БД завершено успешно", EventResult.Success, true);
                }
            }
            // This message is posted whenever the method gets this far, including when some items
            // were reported as failed.
            Notify(string.Format("Импорт {0} завершен успешно", fileName), EventResult.Success, false);
        }
    }
}
