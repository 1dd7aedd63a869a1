/*
 * Fetches product data through the C1 connector, normalizes the returned DObject tree and maps its
 * nodes onto rows, versions and links of the calculation database. GetAll1CObjects and
 * Get1CObjects each run their fetch either in a background task or inline; the DoWork handler
 * stores the tree in Result and e.Result, and the completion path runs Prepare and then opens the
 * import form or, for the composition fetch, imports directly. Prepare fills a default quantity
 * and date and splits names into Description and Name for the whole tree. GetObject, SetObject,
 * GetLink and SetProperty turn one source node into a found or new row and its links, with
 * GetChapter choosing the target chapter from the node's code, type or group. Result holds the
 * last fetched tree, and codes records the code of each row or version that GetObject creates.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Math = System.Math;
using Service;
using Calculation.Service;
using Calculation.Forms;
using Calculation.Forms.Import;
using Calculation;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.ComponentModel;
using System.Xml.Linq;
using Calculation.Interfaces;

namespace C1.Plugin
{
    public class C1ImportHelper
    {
        private Calculation.Service.DObject result;
        /// <summary>
        /// Output channel name for the warning printed when GetObject adds a subchapter.
        /// </summary>
        private const string OutputName = "Импорт из 1С";
        /// <summary>
        /// Event group for the error printed when a found row cannot be edited.
        /// </summary>
        private const string ImportGroup = "Импорт из GARVAREN";

        /// <summary>
        /// The arguments are packed as chapter, subChapter, onlyMeta, and task1_DoWork unpacks them
        /// by position. With inThread, task1_TaskCompleted prepares the tree and shows it after the
        /// task ends. Without it, the same steps run inline, one after another.
        /// </summary>
        public void GetAll1CObjects(string chapter, string subChapter, bool onlyMeta, bool inThread)
        {
            if (inThread)
            {
                Task task1 = TaskForm.AddTask("Обновление данных из справочника", false);
                task1.DoWork += new DoWorkEventHandler(task1_DoWork);
                task1.TaskCompleted += new RunWorkerCompletedEventHandler(task1_TaskCompleted);
                task1.StartTask(new object[] { chapter, subChapter, onlyMeta });
            }
            else
            {
                // Called with a null sender. task1_DoWork reads only e.Argument and writes Result,
                // so the next line can read Result back.
                task1_DoWork(null, new DoWorkEventArgs(new object[] { chapter, subChapter, onlyMeta }));
                Prepare(Result);
                if (OpenForm)
                    DObjectImportForm.Execute(Result, null, true);
            }
        }

        /// <summary>
        /// Unlike task_TaskCompleted, nothing is imported when the form is turned off. The prepared
        /// tree stays only in Result and e.Result.
        /// </summary>
        private void task1_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= new DoWorkEventHandler(task_DoWork);
            task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
            // A failed fetch is neither prepared nor shown.
            if (e.Error != null)
                return;
            Prepare(e.Result as DObject);
            if (OpenForm)
                DObjectImportForm.Execute(e.Result as DObject, null, true);
        }

        /// <summary>
        /// Builds a request object with Chapter, Group and OnlyMeta and sends it as the
        /// "GetChapter" method. The catch rethrows the exception unchanged, so a failure reaches
        /// the caller or the task.
        /// </summary>
        private void task1_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] args = e.Argument as object[];
            try {
                dynamic dObject = new DObject();
                dObject.Chapter = (string)args[0];
                dObject.Group = (string)args[1];
                bool onlyMeta = (bool)args[2];
                // OnlyMeta is sent as an integer flag: 1 for true, 0 for false.
                dObject.OnlyMeta = onlyMeta ? 1 : 0;
                DObject retObject = null;
    
                C1Connector c1Connector = new C1Connector();
                retObject = c1Connector.ExecuteMethod("GetChapter", dObject, true);
                e.Result = retObject;
                Result = retObject;
            } catch(Exception) {
                throw;
            }
        }

        /// <summary>
        /// The packed order is codes, sostav, zakaz, which differs from the parameter order.
        /// task_DoWork reads index 1 as sostav and index 2 as zakaz.
        /// </summary>
        public void Get1CObjects(string [] codes, bool zakaz, bool sostav, bool inThread)
        {
            if (inThread)
            {
                Task task = TaskForm.AddTask("Обновление данных по составу", false);
                task.DoWork += new DoWorkEventHandler(task_DoWork);
                task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                task.StartTask(new object[] { codes, sostav, zakaz });
            }
            else
            {
                task_DoWork(null, new DoWorkEventArgs( new object [] { codes, sostav, zakaz} ));
                // Unlike the threaded path, the inline path only prepares Result. Showing or
                // importing it is left to the caller.
                Prepare(Result);
            }
        }

        /// <summary>
        /// Read from the plugin options on every call, so a changed setting applies at the next
        /// completion.
        /// </summary>
        public bool OpenForm { get { return C1Plugin.Instance.Options.ShowWindow; } }

        /// <summary>
        /// Last tree fetched by either DoWork handler. Each fetch overwrites it, and in the
        /// threaded paths it is written from the task.
        /// </summary>
        public DObject Result { get { return result; } set { result = value; } }

        private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= new DoWorkEventHandler(task_DoWork);
            task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
            // A failed task has no result; its error is shown by the task's runner.
            if (e.Error != null)
                return;
            Prepare(e.Result as DObject);
            if (OpenForm)
                DObjectImportForm.Execute(e.Result as DObject, null, true);
            else
            {
                // With the form turned off, the prepared tree is imported at once by
                // DObjectImportHelper.
                DObjectImportHelper helper = new DObjectImportHelper();
                helper.Import(e.Result as DObject, true, true);
            }
        }

        private bool openForm = false;
        /// <summary>
        /// Keyed by source code. GetObject adds an entry each time it creates a row or a version,
        /// always with ObjectId Guid.Empty, and a repeated code overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, GARVARENData> codes = new Dictionary<string, GARVARENData>();
        private void task_DoWork(object sender, DoWorkEventArgs e)
        {
            object [] args = e.Argument as object[];
            // Disconnect runs in both catch and finally, so on failure it is called twice. Any
            // exception is passed on to the caller.
            C1Server c1Server = C1Plugin.Instance.GetC1Connector();
            string ret = c1Server.Result();
            DObject retObject = null;
            try
            {
                // sostav is sent as 1 or 0; zakaz is passed as a bool.
                retObject = c1Server.GetObjectData((string [])args[0], true, (bool)args[1] ? 1 : 0, (bool)args[2]);
            }
            catch {
                c1Server.Disconnect();
                throw;
            }
            finally
            {
                c1Server.Disconnect();
            }
            e.Result = retObject;
            Result = retObject;
        }

        /// <summary>
        /// Changes the tree in place, parent before children. GetObject later casts CreationTime to
        /// DateTime, and the value filled here meets that need for nodes that arrived without one.
        /// </summary>
        public void Prepare(DObject obj)
        {
            dynamic dObj = obj;
            if (obj.GetValue("Kolvo") == null)
                obj.SetValue("Kolvo", 0);

            if (obj.GetValue("CreationTime") == null)
                obj.SetValue("CreationTime", IxsafenDateTime.CurrentTime.Date);
            // Names are split only when the server sent no Description. When the group code is not
            // ПФ, no split rule runs: Name is only trimmed, Description becomes empty and
            // ObjectType is left as received.
            if (obj.GetValue("Description") == null)
            {
                string name = Convert.ToString(obj.GetValue("Name"));
                string group = Convert.ToString(obj.GetValue("GroupCode"));

                int inddex = name.IndexOf(" СБ ");
                string desc = "";
                string caption = name;
                // ПФ items get an ObjectType here: Sb when the name contains " СБ ", otherwise
                // Det.
                if (group == "ПФ")
                {
                    if (name.StartsWith("Заготовка"))
                    {
                        name = name.Remove(0, "Заготовка".Length);
                    }
                    // After trimming, no space can be first or last. The space rule below relies
                    // on this when it reads the characters on both sides of a space.
                    name = name.Trim();
                    inddex = name.IndexOf(" СБ ");
                    // Example: "АБ.01 СБ Рама" has the marker at index 5, giving Description
                    // "АБ.01" and Name "Рама". The 4 skipped characters are the marker with its
                    // two spaces.
                    if (inddex != -1)
                    {
                        dObj.ObjectType = "Sb";
                        desc = name.Substring(0, inddex);
                        caption = name.Substring(inddex + 4, name.Length - (inddex + 4));
                    }
                    else
                    {
                        dObj.ObjectType = "Det";
                        // The Рукав rule applies only when the name ends with that word. IndexOf
                        // then finds its first occurrence, which may come earlier. For "К12 Рукав"
                        // the index is 4, giving Description "К12" and Name "Рукав", so the word
                        // stays in Name.
                        if (name.EndsWith("Рукав"))
                        {
                            inddex = name.IndexOf("Рукав");
                            if (inddex != -1)
                            {
                                // Takes everything up to the space before "Рукав" as Description.
                                // If the name is exactly "Рукав", Description is empty.
                                desc = name.Substring(0, Math.Max(0, inddex-1));
                                caption = name.Substring(inddex, name.Length - inddex);
                            }
                        }
                        // inddex is still -1 here only when the Рукав rule did not match, because
                        // it keeps the -1 from the " СБ " search.
                        if (inddex == -1)
                        {
                            inddex = name.IndexOf("(Д)");
                            if (inddex != -1 && inddex + 3 < name.Length)
                            {
                                // The "(Д)" marker stays in Description and one further character
                                // is skipped. For "К5(Д) Вал", inddex goes from 2 to 5, giving
                                // Description "К5(Д)" and Name "Вал". If "(Д)" is last in the
                                // name, the name is left whole.
                                inddex += 3;
                                desc = name.Substring(0, inddex);
                                caption = name.Substring(inddex + 1, name.Length - (inddex + 1));
                            }
                        }
                        // Runs only when neither Рукав nor a usable "(Д)" matched. A trailing
                        // "(Д)" leaves inddex non-negative, so this rule is skipped as well.
                        if (inddex == -1)
                        {                            
                            if (inddex == -1) inddex = name.IndexOf(" ");
                            if (inddex != -1)
                            {
                                // When a digit follows the first space, the cut moves to the next
                                // space so the number group stays in Description. For "12 345
                                // Болт" the cut moves from index 2 to 6, giving "12 345" and
                                // "Болт". For "Вал 5" there is no second space, and the name stays
                                // whole.
                                if (Char.IsNumber(name[inddex + 1]))
                                {
                                    inddex = name.IndexOf(" ", inddex + 1);
                                }

                                if (inddex != -1)
                                {
                                    // Cuts when the character before the space is a digit or the
                                    // one after it is not. For "АБ.001 Вал" the space follows the
                                    // digit 1, giving Description "АБ.001" and Name "Вал".
                                    if (Char.IsNumber(name[inddex - 1]) || !Char.IsNumber(name[inddex + 1]))
                                    {
                                        desc = name.Substring(0, inddex);                                        
                                        caption = name.Substring(inddex + 1, name.Length - (inddex + 1));
                                    }
                                }
                            }
                        }
                    }
                }
                // Trimming both parts drops spaces left at the cut point, such as the one after a
                // removed "Заготовка".
                dObj.Name = caption.Trim();
                desc = desc.Trim();
                dObj.Description = desc;
            }

            // A Det with any child already typed Det or Sb becomes Sb. The child types are read
            // before the children are prepared below, so a type that a child's own Prepare would
            // assign is not seen here.
            if (dObj.ObjectType == "Det")
            foreach (dynamic child in obj.Childs)
            {
                if (child.ObjectType == "Det" || child.ObjectType == "Sb")
                    dObj.ObjectType = "Sb";
            }

            // The recursion gives every descendant the same defaults and name split.
            foreach (DObject child in obj.Childs)
            {
                Prepare(child);
            }
        }

        /// <summary>
        /// True when the link's child chapter lies under AllPocup or Izdelie.
        /// CompareConstructorSostav uses the same test inline to pick its links.
        /// </summary>
        public static bool IsConstructor(Link lnk)
        {
            if (lnk.ChildChapter.IsChildOf("AllPocup") || lnk.ChildChapter.IsChildOf("Izdelie"))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns null when the parent's chapter does not list the child's chapter among its
        /// components. Otherwise it creates a link stamped with date, copies quantity and priority,
        /// and copies timings for operation children from the source node. The link is not saved
        /// here.
        /// </summary>
        private Link GetLink(DObject currentC1Obj, ObjectBase parent, ObjectBase child, DateTime date)
        {
            ChapterElement parentElement = (parent.Chapter as Chapter).ChapterElement;
            ChapterElement childElement = (child.Chapter as Chapter).ChapterElement;

            if (parentElement.ConsistedChapters.FindByChildChapterId(childElement.ProductId, true) == null)
                return null;

            BaseLink link = parent.CreateLink(typeof(Link), child);
            Link lnk = link as Link;
            link.CreationTime = date;
            
            // Kolvo is the source quantity times CoefZameni. Kolvo 2 with CoefZameni 1.5 gives 3.
            // With no source Kolvo the result is 0, whatever the coefficient.
            if ((link as Link)[ "Kolvo"] != null)
            {
                double kolvo = 0;
                if (currentC1Obj.GetValue("Kolvo") != null)
                    kolvo = Convert.ToDouble(currentC1Obj.GetValue("Kolvo"));
                if (currentC1Obj.GetValue("CoefZameni") != null)
                    kolvo *= Convert.ToDouble(currentC1Obj.GetValue("CoefZameni"));

                ObjectHelper.SetProperty(link as Link, "Kolvo", kolvo);
            }

            if ((link as Link)[ "C1Prioretet"] != null)
            {
                // Priority starts at 0 and then takes Prioritet as an integer when the source has
                // one.
                ObjectHelper.SetProperty(link as Link, "C1Prioretet", 0);
                object c1p = currentC1Obj.GetValue("Prioritet");
                if (c1p != null)
                {
                    (link as Link)[ "C1Prioretet"] = Convert.ToInt32(c1p);
                }
            }

            // These SetProperty calls change only properties that already hold a value on the
            // link, because SetProperty returns when the current value is null.
            if (child.ChapterId == GuidHelper.Oper)
            {
                object obj = currentC1Obj.GetValue("TPz");
                if (obj != null)
                {
                    double time = Convert.ToDouble(obj);
                    // Times are divided by 60 on the link, so 90 becomes 1.5, and TSht is stored
                    // as TSh. SetObject stores the same fields on the operation row without
                    // dividing.
                    SetProperty(lnk, "TPz", time/60);
                }
                obj = currentC1Obj.GetValue("TSht");
                if (obj != null)
                {
                    double time = Convert.ToDouble(obj);
                    SetProperty(lnk, "TSh", time/60);
                }
                obj = currentC1Obj.GetValue("Razryd");
                if (obj != null)
                {
                    int razryd = Convert.ToInt32(obj);
                    SetProperty(lnk, "Razryd", razryd);
                }
                obj = currentC1Obj.GetValue("NomerOper");
                if (obj != null)
                {
                    string nomerOper = Convert.ToString(obj);
                    SetProperty(lnk, "NomerOper", nomerOper);
                }
            }

            if (child.ChapterId == GuidHelper.Storon)
            {
                object obj = currentC1Obj.GetValue("NomerOper");
                if (obj != null)
                {
                    string nomerOper = Convert.ToString(obj);
                    SetProperty(lnk, "NomerOper", nomerOper);
                }
            }

            return link as Link;
        }

        /// <summary>
        /// With plain, every source property is copied by name through SetProperty, so only
        /// properties the row already holds a value for change. Otherwise fields are mapped one by
        /// one. Work places and operations get extra handling when the active part is
        /// SystemConsts.ProizvodstvoPart.
        /// </summary>
        private void SetObject(ObjectBase parentObject, ObjectBase obj, DObject c1obj, bool plain)
        {
            if (plain)
            {
                foreach (var kv in c1obj.Properties)
                {
                    SetProperty(obj, kv.Key, kv.Value);
                }
            }
            else
            {
                string name = Convert.ToString(c1obj.GetValue("Name"));
                if (obj.ChapterId == GuidHelper.RabMesto && Part.ActivePart.Id == SystemConsts.ProizvodstvoPart)
                {
                    if (name != String.Empty)
                    {
                        // The work place is set on the parent only when fewer than two siblings in
                        // the source tree have ObjectType RabMesto. With no source parent the list
                        // stays empty, so the work place is set. The parent is saved at once.
                        List<DObject> objs = new List<DObject>();
                        if (c1obj.Parent != null)
                        {
                            objs = DObject.FindByValue(c1obj.Parent.Childs, "ObjectType", "RabMesto");
                        }
                        if (objs.Count < 2)
                        {
                            SetProperty(parentObject, "RabMesto", obj);
                            DatabaseHelper.Connector.SaveRow(parentObject);
                        }
                    }
                }

                if ((obj.ChapterId == GuidHelper.Oper || obj.ChapterId == GuidHelper.Storon) && Part.ActivePart.Id == SystemConsts.ProizvodstvoPart)
                {
                    if (name != String.Empty)
                    {
                        // Operation types are matched by Name in the OperType chapter and created
                        // on first use, with StoronOper set for Storon sources. Later operations
                        // with the same name reuse that row.
                        BaseChapter chapter = Part.ActivePart.FindChapter(GuidHelper.OperType);
                        ObjectBase operType = QueryCommands.GetBaseRow("Name", chapter.Type, PropertyType.tpString, name, DataSchema.Instance.ActivePart.Id);
                        if (operType == null)
                        {
                            operType = chapter.CreateObject();
                            (operType as Row)["Name"] = name;
                            string type = Convert.ToString(c1obj.GetValue("ObjectType"));
                            if (type == "Storon")
                                (operType as Row)["StoronOper"] = true;
                            DatabaseHelper.Connector.CreateRow(operType, false);
                        }

                        ObjectHelper.SetProperty(obj as Row, "OperType", operType);
                        if ((obj as Row)["Izdelie"] != null)
                        {
                            ObjectHelper.SetProperty(obj as Row, "Izdelie", parentObject);
                        }
                        // Unlike GetLink, these times are stored as received, without dividing by
                        // 60.
                        object objTPz = c1obj.GetValue("TPz");
                        if (objTPz != null)
                        {
                            double time = Convert.ToDouble(objTPz);
                            SetProperty(obj, "TPz", time);
                        }
                        objTPz = c1obj.GetValue("TSht");
                        if (objTPz != null)
                        {
                            double time = Convert.ToDouble(objTPz);
                            SetProperty(obj, "TSh", time);
                        }
                        objTPz = c1obj.GetValue("Razryd");
                        if (objTPz != null)
                        {
                            int razryd = Convert.ToInt32(objTPz);
                            SetProperty(obj, "Razryd", razryd);
                        }
                        objTPz = c1obj.GetValue("NomerOper");
                        if (objTPz != null)
                        {
                            string nomerOper = Convert.ToString(objTPz);
                            SetProperty(obj, "NomerOper", nomerOper);
                        }
                    }
                }
                string code = Convert.ToString(c1obj.GetValue("Code"));
                if ((obj as Row)["Code"] != null)
                {
                    ObjectHelper.SetProperty(obj as Row, "Code", code);
                }
                
                // When the row has no Description value, the description goes in front of the name
                // instead. "АБ.01" and "Вал" give Name "АБ.01 Вал".
                string desc = Convert.ToString(c1obj.GetValue("Description"));
                if (desc != String.Empty && (obj as Row)["Description"] == null)
                {
                    name = name.Insert(0, desc + " ");
                }

                if ((obj as Row)[ "Name"] != null)
                {
                    ObjectHelper.SetProperty(obj as Row, "Name", name);
                }

                if ((obj as Row)[ "Description"] != null)
                {
                    ObjectHelper.SetProperty(obj as Row, "Description", desc);
                }

                // The unit is taken from the source field EdIzm.
                if ((obj as Row)[ "Ed_Izm"] != null)
                {
                    ObjectHelper.SetProperty(obj as Row, "Ed_Izm", c1obj.GetValue("EdIzm"));
                }
            }
        }

        /// <summary>
        /// Writes only properties that already hold a non-null value. An object without properties,
        /// or a null current value, makes the call do nothing. For link and multi-link properties,
        /// the value is used as a C1Code: the first matching row in the property's chapter becomes
        /// the value, or null when none matches. Every write is flagged Changed.
        /// </summary>
        public void SetProperty(DBObject obj, string name, object value)
        {
            IElementWithProperties prop = obj as IElementWithProperties;
            if (prop == null) return;
            object valueOld = prop[name];
            if (valueOld == null) return;

            PropertyTemplate pt = prop.GetPropertyTemplate(name);
            if (pt.Type == PropertyType.tpLink || pt.Type == PropertyType.tpMultyLinks)
            {
                PropertyCondition [] pcs = new PropertyCondition[] { new PropertyCondition("C1Code", Part.ActivePart.Id, new string[] { pt.PropertyChapter.IChapter.Type }, LogicalOperators.opAnd, RelationalOperators.Equal, pt.Type, Convert.ToString(value))};
                Query query = new Query(null, pcs, null, ObjectType.otActiveVersion);
                query.PartId = pt.PropertyChapter.IChapter.PartId;
                query.ChapterGuid = pt.PropertyChapter.IChapter.ProductId;
                ObjectBaseList list = pt.PropertyChapter.IChapter.LoadRows(query);
                Row link = null;
                if (list.Count > 0)
                {
                    link = list[0] as Row;
                }

                value = link;
                
            }
            prop[name] = value;
            prop.SetPropertyFlag(name, PropertyFlags.Changed);
        }

        /// <summary>
        /// Returns null for an empty name, a true NotExport, a group node or a node with no
        /// chapter. Otherwise it finds or creates the row and returns it. needCheckIn comes from
        /// the edit mode after creation and is set to true after a checkout done here.
        /// </summary>
        private ObjectBase GetObject(ObjectBase parentObject, DObject c1obj, out bool needCheckIn, bool createObject, bool plain)
        {
            string code = Convert.ToString(c1obj.GetValue("Code"));
            string desc = Convert.ToString(c1obj.GetValue("Description"));
            string name = Convert.ToString(c1obj.GetValue("Name"));
            needCheckIn = false;
            if (name == String.Empty)
                return null;

            object notExport = c1obj.GetValue("NotExport");
            if (notExport != null)
            {
                if (Convert.ToBoolean(notExport)) return null;
            }
            DateTime creationTime = IxsafenDateTime.MinValue;
            BaseChapter chapter = GetChapter(c1obj);
            ObjectBase findedObject = null;
            needCheckIn = false;
            // A group node becomes a subchapter of the target chapter, typed by its Code, and is
            // created only when no chapter with that code exists. A warning asks for a
            // configuration reload, and no row is returned.
            if (Convert.ToInt32(c1obj.GetValue("IsGroup")) == 1)
            {
                dynamic dC1obj = c1obj;
                if (chapter != null && Part.ActivePart.FindChapter(dC1obj.Code) == null)
                {
                    BaseChapter ch = chapter.CreateSubChapter();                    
                    ch.Image = chapter.Image;
                    ch.ParentChapter = chapter;
                    ch.Type = dC1obj.Code;
                    ch.Caption = dC1obj.Name;
                    chapter.Chapters.Add(ch);
                    ch.Create(false);
                    API.PrintOutput("Добавлен раздел, необходима перезагрузка конфигурации", EventResult.Warning, OutputName, null);
                }
                return null;
            }
            else
            {
                if (chapter != null)
                {
                    bool search = true;
                    // Operations and Storon rows in the part SystemConsts.ProizvodstvoPart are
                    // never looked up, so each import creates a new row for them.
                    if ((chapter.ProductId == GuidHelper.Oper || chapter.ProductId == GuidHelper.Storon) && Part.ActivePart.Id == SystemConsts.ProizvodstvoPart)
                    {
                        search = false;
                    }
                    if (search)
                    {
                        // Lookup order is Code, then Description, then Name. Only the first key
                        // that is non-empty and whose property exists in the chapter is tried;
                        // there is no fallback when that lookup finds nothing.
                        if (code != String.Empty && (chapter as Chapter).ChapterElement.Properties["Code"] != null)
                            findedObject = QueryCommands.GetBaseRow("Code", (chapter as Chapter).ChapterElement.Type, PropertyType.tpString, code, (chapter as Chapter).Part.Id);
                        else if (desc != String.Empty && (chapter as Chapter).ChapterElement.Properties["Description"] != null)
                            findedObject = QueryCommands.GetBaseRow("Description", (chapter as Chapter).ChapterElement.Type, PropertyType.tpString, desc, (chapter as Chapter).Part.Id);
                        else if (name != String.Empty && (chapter as Chapter).ChapterElement.Properties["Name"] != null)
                            findedObject = QueryCommands.GetBaseRow("Name", (chapter as Chapter).ChapterElement.Type, PropertyType.tpString, name, (chapter as Chapter).Part.Id);
                    }
                    if (findedObject == null)
                    {
                        // A new row gets CreationTime MinValue. An existing row in plain mode is
                        // not updated.
                        findedObject = chapter.CreateObject();
                        findedObject.CreationTime = creationTime;

                        SetObject(parentObject, findedObject, c1obj, plain);
                        findedObject = DatabaseHelper.Connector.CreateRow(findedObject, true);
                        GARVARENData data = new GARVARENData();
                        data.Code = code;
                        data.ObjectId = Guid.Empty;
                        codes[code] = data;
                        needCheckIn = findedObject.EditMode == EditMode.emCheckedIn;
                    }
                    else if (!plain)
                    {                        
                        SetObject(parentObject, findedObject, c1obj, plain);
                    }

                    if (!plain)
                    {
                        // The cast needs a DateTime value, which Prepare supplies when the source
                        // has none.
                        creationTime = (DateTime)c1obj.GetValue("CreationTime");
                        ObjectBase versionFinded = null;

                        // This applies to a node with children in the part
                        // SystemConsts.EkonomistPart whose chapter can have components. The row
                        // returned by GetLastRow for the source date is used. If that row's date
                        // differs from the source date, a new version dated creationTime is
                        // created, filled, saved and returned at once, which skips the edit and
                        // checkout steps below.
                        if (c1obj.Childs.Count > 0 && Part.ActivePart.Id == SystemConsts.EkonomistPart && (findedObject.Chapter as Chapter).ChapterElement.ConsistedChapters.Count > 0)
                        {
                            versionFinded = QueryCommands.GetLastRow(findedObject.ProductId, findedObject.Chapter, creationTime);

                            if (versionFinded.CreationTime.Date != creationTime.Date)
                            {
                                ObjectCreateOptions options = new ObjectCreateOptions(true, false, false);
                                options.Time = creationTime;
                                options.Edit = true;
                                versionFinded = DatabaseHelper.Connector.CreateVersion(versionFinded, options);
                                SetObject(parentObject, versionFinded, c1obj, plain);

                                DatabaseHelper.Connector.SaveRow(versionFinded);
                                // The base row is checked in when it was flagged here, and
                                // needCheckIn is then read again from its edit mode.
                                if (needCheckIn)
                                    DatabaseHelper.Connector.CheckIn(findedObject, false);
                                needCheckIn = findedObject.EditMode == EditMode.emCheckedIn;
                                GARVARENData data = new GARVARENData();
                                data.Code = code;
                                data.ObjectId = Guid.Empty;
                                codes[code] = data;

                                return versionFinded;
                            }
                            findedObject = versionFinded;
                        }

                        if (findedObject != null)
                        {
                            // A row that cannot be edited is reported with its version date but is
                            // still returned. A row that can be checked out is checked out, and
                            // needCheckIn becomes true.
                            if (!findedObject.CanEdit())
                            {
                                API.PrintOutput(new ImportEvent(String.Format("{0}, нельзя редактировать объект, версия от {1}", findedObject.Caption, findedObject.CreationTime.ToShortDateString()), EventResult.Error, ImportGroup));
                            }
                        
                            if (findedObject.CanCheckOut())
                            {
                                findedObject = DatabaseHelper.Connector.CheckOut(findedObject);
                                needCheckIn = true;
                            }
                        }
                    }
                    return findedObject;
                }
                else return null;
            }
        }

        /// <summary>
        /// Code letters take priority over type and group. Among the code tests, the later one
        /// wins: a code containing both ПФ and В maps to Pocup, because the В test runs last.
        /// </summary>
        public static BaseChapter GetChapter(DObject obj)
        {
            string code = Convert.ToString(obj.GetValue("Code"));
            string type = Convert.ToString(obj.GetValue("ObjectType"));
            string desc = (string)obj.GetValue("Description");
            Guid guid = Guid.Empty;
            string group = Convert.ToString(obj.GetValue("GroupCode"));
            if (code != null && code != String.Empty)
            {
                if (code.Contains("ПФ"))
                {
                    if (type != String.Empty)
                    {
                        switch (type)
                        {
                            case "Sb":
                                guid = GuidHelper.Sb;
                                break;
                            case "Det":
                                guid = GuidHelper.Det;
                                break;
                            default: guid = GuidHelper.Det; break;
                        }
                    }
                    else {
                        guid = GuidHelper.Det; 
                    }
                }
                if (code.Contains("Б"))
                    guid = GuidHelper.VspomogMater;
                if (code.Contains("А"))
                    guid = GuidHelper.OsnMater;
                if (code.Contains("В"))
                    guid = GuidHelper.Pocup;
            }

            // When the code gives no chapter, ObjectType decides. Storon maps to the operation
            // chapter when the active part is SystemConsts.ProizvodstvoPart.
            if (guid == Guid.Empty)
            {
                switch (type)
                {
                    case "Oper": guid = GuidHelper.Oper; break;
                    case "Storon":
                        if (Part.ActivePart.Id != SystemConsts.ProizvodstvoPart)
                            guid = GuidHelper.Storon;
                        else
                            guid = GuidHelper.Oper;
                        break;
                    case "Sb": guid = GuidHelper.Sb; break;
                    case "Det": guid = GuidHelper.Det; break;
                    case "Zakaz": guid = GuidHelper.Zakaz; break;
                    case "Mater": guid = GuidHelper.Mater; break;
                    case "Othodi": guid = GuidHelper.Othodi; break;
                    case "RabMesto": guid = GuidHelper.RabMesto; break;
                }
            }
            // Last fallback: the group code names a chapter, and "Материалы" is first tried as
            // AllPocup.
            if (guid == Guid.Empty && group != String.Empty)
            {
                BaseChapter chapter = null;
                if (group == "Материалы")
                {
                    chapter = Part.ActivePart.FindChapter("AllPocup");
                }
                if (chapter == null)
                    chapter = Part.ActivePart.FindChapter(group);
                if (chapter != null)
                    guid = chapter.ProductId;
            }

            // Null when no rule matched, which GetObject treats as nothing to import.
            if (guid != Guid.Empty)
                return DataSchema.Instance.ActivePart.FindChapter(guid);
            else return null;
        }

        /// <summary>
        /// True when both lists hold the same constructor components. Each old link needs a new
        /// link with the same child row and an equal Kolvo, and each new link needs an old one with
        /// the same child row. Only the first match per child row is compared, so differing numbers
        /// of duplicate links go unnoticed.
        /// </summary>
        public static bool CompareConstructorSostav(LinkList oldList, LinkList newList)
        {
            bool result = true;
            LinkList oldLinks = new LinkList();
            foreach (Link link in oldList)
            {
                if (link.ChildChapter.IsChildOf("AllPocup") || link.ChildChapter.IsChildOf("Izdelie"))
                {
                    oldLinks.Add(link);
                }
            }

            LinkList newLinks = new LinkList();
            foreach (Link link in newList)
            {
                if (link.ChildChapter.IsChildOf("AllPocup") || link.ChildChapter.IsChildOf("Izdelie"))
                {
                    newLinks.Add(link);
                }
            }

            foreach (Link oldLink in oldLinks)
            {
                LinkList newSame = newLinks.FindByChildRowId(oldLink.ChildRowId);
                if (newSame.Count == 0)
                {
                    return false;
                }
                Link newLink = newSame[ 0] as Link;
                // object.Equals compares the boxed values, so a quantity of 2 stored as int and
                // 2.0 stored as double count as different.
                if (!Equals(newLink["Kolvo"], oldLink["Kolvo"]))
                    return false;
            }

            foreach (Link newLink in newLinks)
            {
                LinkList oldSame = oldLinks.FindByChildRowId(newLink.ChildRowId);
                if (oldSame.Count == 0)
                {
                    return false;
                }
            }

            return result;
        }
    }
}
