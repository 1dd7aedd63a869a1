/*
 * Imports a GARVAREN file tree into the production part as orders, products, technical processes,
 * operations, operation types, tools and workplaces. The constructor registers one rule per object
 * kind and hooks callbacks that find, fill and link rows. Prepare normalizes the incoming tree
 * before import: it sets types and default values, and it can regroup children. BeforeSave1 fans
 * objects out by order code. FindIzdelie records the orders it resolves in zakazs and zakazsList.
 * SetImportChanged reads that list, and AfterSave hands it to order configuration. BeforeSave and
 * AfterSave both call Reset, which empties every cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Proizvodstvo.ObjectTypes;
using Calculation.Interfaces;
using Calculation.Forms;


namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// The constructor builds the import rules with base.Add, and the base class calls the
    /// delegates assigned there while it walks the imported tree.
    /// </summary>
    class DObjectImportFromGARVARENToPr : DObjectImportBase
    {
        /// <summary>
        /// Order rows resolved by FindIzdelie during one import. SetImportChanged uses them to
        /// decide whether a row belongs to a created order, and AfterSave passes them to
        /// ConfigureZakazs.
        /// </summary>
        private ObjectBaseList zakazsList = new ObjectBaseList();
        /// <summary>
        /// With the initial value false, the Oper and RabMesto callbacks refuse to act for parent
        /// rows whose ParentObjId is 0.
        /// </summary>
        private bool CreateTPNotZakaz = false;
        /// <summary>
        /// Cache from name to OperType row, shared by FindOper and FindOperType. Only names that
        /// were found are stored, so a missing name is queried again each time.
        /// </summary>
        private Dictionary<string, ObjectBase> operTypesDict = new Dictionary<string, ObjectBase>();
        /// <summary>
        /// Cache from name to RabMesto row, filled by FindRabMesto. SetRabMesto checks it to decide
        /// whether a workplace is being seen for the first time.
        /// </summary>
        private Dictionary<string, ObjectBase> rabMestoDict = new Dictionary<string, ObjectBase>();
        /// <summary>
        /// Cache from order code to order id. An id of 0 is stored when no order has the code, so
        /// the chapter is asked only once per code.
        /// </summary>
        private Dictionary<string, int> zakazs = new Dictionary<string, int>();

        public DObjectImportFromGARVARENToPr()
        {

            // Orders are only matched and filled from Code, Name and Description. CreateIfNotFound
            // is false, so no new order row comes from the file.
            GetObjectRule Zakaz = new GetObjectRule("Zakaz");
            Zakaz.PropRules.Add(new PropertyRule("Code", "Code"));
            Zakaz.PropRules.Add(new PropertyRule("Name", "Name"));
            Zakaz.PropRules.Add(new PropertyRule("Description", "Description"));
            Zakaz.CreateVersion = false;
            Zakaz.CreateIfNotFound = false;
            Zakaz.NeedSetObject = NotNeedSetObject;

            base.Add(Zakaz);

            // Products are matched inside their order by FindIzdelie and are never created here.
            // Link handling goes through CreateIzdelieLink, FindIzdelieLink and the shared removal
            // callbacks.
            GetObjectRule Izdelie = new GetObjectRule("Izdelie");
            Izdelie.PropRules.Add(new PropertyRule("Code", "Code"));
            Izdelie.PropRules.Add(new PropertyRule("Name", "Name"));
            Izdelie.PropRules.Add(new PropertyRule("Description", "Description"));
            Izdelie.PropRules.Add(new PropertyRule("Ed_Izm", "Ed_Izm"));
            Izdelie.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            Izdelie.CreateVersion = false;
            Izdelie.CreateLink = CreateIzdelieLink;
            Izdelie.RemoveLink = RemoveLink;
            Izdelie.RemoveNotAffectedLink = RemoveNotAffectedLink;
            Izdelie.FindLink = FindIzdelieLink;
            Izdelie.CreateIfNotFound = false;
            Izdelie.NeedSetObject = NotNeedSetObject;
            Izdelie.FindObject = FindIzdelie;
            Izdelie.SetObject = SetIzdelie;
            Izdelie.UpdateChapter = true;

            base.Add(Izdelie);

            // Tools are matched by FindTool. SetTool fills Name, Code and CodePDM, and
            // CreateToolLink allows every tool link.
            GetObjectRule Tool = new GetObjectRule("Tool");
            Tool.PropRules.Add(new PropertyRule("Name", "Name"));
            Tool.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            Tool.FindObject = FindTool;
            Tool.CreateIgnoreFind = true;
            Tool.CreateVersion = false;
            Tool.CreateLink = CreateToolLink;
            Tool.RemoveLink = RemoveLink;
            Tool.SetObject = SetTool;


            base.Add(Tool);


            // Operations have no property find keys, so matching rests on FindOper.
            GetObjectRule Oper = new GetObjectRule("Oper");
            Oper.PropFindKeys = null;

            // The OperType rule is not added with base.Add. It is attached to the Name-to-OperType
            // property rule of Oper, so an operation's type is resolved as a linked object through
            // FindOperType.
            GetObjectRule OperType = new GetObjectRule("OperType");
            OperType.CreateVersion = false;
            OperType.SetObjectTime = false;
            OperType.FindObject = FindOperType;
            OperType.UpdateExisted = false;
            OperType.CreateIgnoreFind = true;
            PropertyRule OperTypeRule = new PropertyRule("Name", "OperType");
            OperTypeRule.ObjectRule = OperType;
            OperType.PropRules.Add(new PropertyRule("Name", "Name"));

            // SetIzdelieToOper writes the parent product row into the operation's Izdelie
            // property.
            PropertyRule IzdelieRule = new PropertyRule("Izdelie", "Izdelie");
            IzdelieRule.SetProperty = SetIzdelieToOper;

            Oper.SetObject1 = SetOperObject;

            Oper.PropRules.Add(new PropertyRule("IsStoron", "IsStoron") { SetProperty = SetIsStoronOper });
            Oper.PropRules.Add(OperTypeRule);
            Oper.PropRules.Add(new PropertyRule("Razryd", "Razryd"));
            Oper.PropRules.Add(new PropertyRule("NomerOper", "NomerOper"));
            // The file's Id is stored as text in CodeGARVAREN, and FindOper compares against that
            // value on the next import.
            Oper.PropRules.Add(new PropertyRule("Id", "CodeGARVAREN") { SetProperty = SetCodeGARVAREN });
            Oper.PropRules.Add(IzdelieRule);
            Oper.CreateVersion = false;
            Oper.CanCreate = CanCreateOper;
            Oper.SetObjectTime = false;
            Oper.SetObject = SetOper;
            Oper.FindObject = FindOper;
            Oper.CreateIgnoreFind = true;
            Oper.CreateLink = CreateOperLink;
            Oper.RemoveLink = RemoveOperLink;
            Oper.RemoveNotAffectedLink = RemoveNotAffectedLink;

            base.Add(Oper);


            // Workplaces are not linked directly to the operation, because CreateRabMestoLink
            // returns false. SetRabMesto instead attaches them through a RabMestoNorma row under
            // the operation.
            GetObjectRule RabMesto = new GetObjectRule("RabMesto");

            RabMesto.PropRules.Add(new PropertyRule("Name", "Name"));
            RabMesto.SetObject = SetRabMesto;
            RabMesto.FindObject = FindRabMesto;
            RabMesto.CanCreate = CanCreateRabMesto;
            RabMesto.CreateIgnoreFind = true;
            RabMesto.NeedSetObject = NotNeedSetObject;


            RabMesto.CreateVersion = false;
            RabMesto.SetObjectTime = false;
            RabMesto.CreateLink = CreateRabMestoLink;

            RabMesto.RemoveLink = RemoveLink;
            base.Add(RabMesto);
        }

        /// <summary>
        /// Returns null for every not-affected link when the top object has FullSostav true.
        /// Otherwise it returns null only for links to Oper children and false for all other links.
        /// </summary>
        private bool? RemoveNotAffectedLink(Link lnk, DObject obj)
        {
            if (obj.TopParent.HasValue("FullSostav") && ((dynamic)obj.TopParent).FullSostav)
            {

            }
            else
            {
                if (lnk.ChildChapter.Type != "Oper")
                    return false;
            }
            return null;
        }

        /// <summary>
        /// Returns false for a link from an Izdelie to any child that is not an Oper, and null for
        /// every other link.
        /// </summary>
        private bool? RemoveZakazLink1(Link lnk, DObject parent, DObject child)
        {
            if (lnk.ParentChapter.Type == "Izdelie")
            {
                if (lnk.ChildChapter.Type != "Oper")
                {
                    return false;
                }
            }

            return null;
        }

        /// <summary>
        /// Used as NeedSetObject for Zakaz, Izdelie and RabMesto, and always answers false.
        /// </summary>
        private bool NotNeedSetObject(ObjectBase parentObject, ObjectBase obj, DObject c1obj)
        {
            return false;
        }

        /// <summary>
        /// Selects the product's technical process named by the TP value and creates and links it
        /// if none has that name. Every other technical process of the product gets Actual false
        /// and the chosen one gets Actual true. For example, with existing "A" and "B" and TP "B",
        /// A becomes inactual and B actual. The chosen row is stored as tag "TechProcess" on the
        /// DObject, where SetOper of the child operations reads it.
        /// </summary>
        private void SetIzdelie(Row parent, Row row, DObject obj)
        {
            string tp = ((dynamic)obj).TP;
            if (tp != null)
            {
                // The list is taken before any creation, so a newly created technical process is
                // never in it and is never set inactual by the loop below.
                ObjectBaseList list = row.OwnLinks.FindChapterLinks("TechProcess").ToObjectsList();
                Row OldTP = list.Find(x => ((dynamic)x).Name == tp) as Row;
                if (OldTP == null)
                {
                    OldTP = CreateObject(Part.GetChapter("TechProcess"));
                    ((dynamic)OldTP).Name = tp;
                    AddLink(row, OldTP);

                }
                foreach (Row item in list)
                    if (item != OldTP)
                    {
                        ((dynamic)item).Actual = false;
                        item.Save();
                    }

                ((dynamic)OldTP).Actual = true;

                // The tag is set only when TP is present. Without it SetOper leaves the
                // operation's TechProcess untouched.
                obj.SetTag("TechProcess", OldTP);
                OldTP.Save();

            }

        }

        public void SetCodeGARVAREN(Row parentRow, Row row, Link lnk, DObject obj)
        {
            SetProperty(row, "CodeGARVAREN", Convert.ToString(obj.GetValue("Id")));
        }
        /// <summary>
        /// An operation with no RabMesto child is always stored as IsStoron true, whatever the file
        /// says. For example, IsStoron false with no workplace child is saved as true.
        /// </summary>
        public void SetIsStoronOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            bool IsStoron = Convert.ToBoolean(obj.GetValue("IsStoron"));
            if (DObject.FindByValue(obj.Childs, "ObjectType", "RabMesto").Count == 0)
            {
                IsStoron = true;
            }
            SetProperty(row, "IsStoron", IsStoron);
        }

        #region Перегруженные функции импорта
        /// <summary>
        /// Reset runs before saving, so the caches start empty for the save phase.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            Reset();
        }

        /// <summary>
        /// A semicolon-separated ParentObjId yields one deep clone per entry. GetIzdelia writes ";"
        /// plus the order code, so ";Z1" splits into "" and "Z1" and produces two clones with those
        /// values. When the field is blank after trimming, the base behaviour applies.
        /// </summary>
        public override List<DObject> BeforeSave1(DObject obj)
        {
            string pids = Convert.ToString(obj.GetValue("ParentObjId")).Trim();
            if (pids != string.Empty)
            {
                List<DObject> list = new List<DObject>();
                string[] arrp = pids.Split(';');
                foreach (string pid in arrp)
                {
                    DObject CloneObj = obj.Clone(true);
                    CloneObj.SetValue("ParentObjId", pid);
                    list.Add(CloneObj);
                }

                return list;
            }
            else
                return base.BeforeSave1(obj);

        }

        /// <summary>
        /// Orders are configured only when at least one was collected and the plugin option
        /// ConfigureZakaz is on. A clone is passed, so the Clear in Reset does not empty the list
        /// handed over.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            if (zakazsList.Count > 0 && ProizvodstvoPlugin.Instance.Options.ConfigureZakaz)
            {
                PrTask.ConfigureZakazs(zakazsList.Clone(), false, false);
            }
            Reset();
        }

        /// <summary>
        /// Clears all four caches. Because of this, no state carries over from one import or save
        /// phase to the next.
        /// </summary>
        private void Reset()
        {
            operTypesDict.Clear();
            rabMestoDict.Clear();
            zakazs.Clear();
            zakazsList.Clear();
        }

        #endregion

        /// <summary>
        /// Keeps the link whose Id equals the object's EmptyNormaId. Convert.ToInt32 of a missing
        /// value gives 0, so in that case only a link with Id 0 is kept. All other links go through
        /// RemoveLink.
        /// </summary>
        public bool RemoveOperLink(Link lnk, DObject obj)
        {
            int eId = Convert.ToInt32(obj.GetValue("EmptyNormaId"));
            if (lnk.Id == eId)
                return false;
            else
                return RemoveLink(lnk, obj);
        }

        /// <summary>
        /// Assigned as SetObject1 for operations and does nothing.
        /// </summary>
        public void SetOperObject(Row parent, Row row, DObject obj)
        {
        }

        /// <summary>
        /// Reads the technical process that SetIzdelie tagged on the parent product object. It also
        /// copies the parent's ParentObjId, so the operation belongs to the same order, which the
        /// CanCreate, Find and RemoveLink checks later rely on.
        /// </summary>
        private void SetOper(Row parent, Row row, DObject obj)
        {
            Row TP = obj.Parent.GetTag("TechProcess") as Row;
            if (TP != null)
                ((dynamic)row).TechProcess = TP;

            row.ParentObjId = parent.ParentObjId;
        }

        /// <summary>
        /// Suppresses three kinds of log entry: creation and deletion of links whose row is an
        /// operation, changes of DefaultRabMestoCode on RabMestoNorma rows, and changes of Razryd
        /// on operations. All other entries go to the base logger.
        /// </summary>
        public override void CreateLogRow(DBObject obj, string oldValue, string newValue, string propName, string comment, LogRowType logRowType)
        {
            if (logRowType == LogRowType.DELETE || logRowType == LogRowType.CREATE)
            {
                if (obj is Link)
                {
                    Link lnk = obj as Link;
                    if (lnk.Row.Chapter.Type == "Oper")
                        return;
                }
            }

            if (logRowType == LogRowType.CHANGE)
            {
                if (obj is Row)
                {
                    if ((obj as Row).ChapterElement.Type == "RabMestoNorma")
                    {
                        if (propName == "DefaultRabMestoCode")
                        {
                            return;
                        }
                    }
                    if ((obj as Row).ChapterElement.Type == "Oper")
                    {
                        if (propName == "Razryd")
                        {
                            return;
                        }
                    }
                }
            }

            base.CreateLogRow(obj, oldValue, newValue, propName, comment, logRowType);
        }

        /// <summary>
        /// For a Link, row is its parent row and ChildRow its child row. For a Row, both are the
        /// object itself.
        /// </summary>
        public override bool SetImportChanged(DBObject obj, Link link, string propName = null)
        {
            Row row = obj as Row;
            Row ChildRow = obj as Row;
            if (obj is Link)
            { row = (obj as Link).Row as Row; ChildRow = (obj as Link).ChildRow as Row; }


            // Anything involving a Tool is never marked as changed.
            if (link != null)
            {
                if (link.ChildChapter.Type == "Tool")
                    return false;
            }

            if (ChildRow != null)
            {
                if (ChildRow.ChapterElement.Type == "Tool")
                    return false;
            }

            // A change is reported only when the row belongs to an order in zakazsList whose
            // Created flag is set. Rows outside an order, or in orders not collected by
            // FindIzdelie, return false.
            if (row != null && row.ParentObjId != 0)
            {
                object x = zakazsList.FindById(row.ParentObjId);
                if (x != null)
                {
                    if ((x as Zakaz).Created)
                    {
                        return base.SetImportChanged(obj, link, propName);
                    }
                }
            }
            

            return false;
        }

        /// <summary>
        /// Code is overwritten only when non-blank, so an empty code in the file does not erase a
        /// stored one. CodePDM takes the file's Id, which FindTool searches first.
        /// </summary>
        private void SetTool(Row parent, Row row, DObject obj)
        {
            SetProperty(row, "Name", obj.GetValue("Name"));
            string Code = Convert.ToString(obj.GetValue("Code"));
            if (!string.IsNullOrWhiteSpace(Code))
                SetProperty(row, "Code", Code);
            SetProperty(row, "CodePDM", obj.GetValue("Id"));
        }

        /// <summary>
        /// Fills the workplace row and then finds or creates the RabMestoNorma row under the parent
        /// operation. That norm row carries the plan times and the workplace reference.
        /// </summary>
        private void SetRabMesto(Row parent, Row row, DObject obj)
        {
            // Outside an order, and with CreateTPNotZakaz false, nothing is touched.
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return;

            string Name = Convert.ToString(obj.GetValue("Name"));
            // Basic properties are written only the first time a non-empty name is seen in this
            // import and only when the row's own Name is empty. That case is a newly created
            // workplace, and it is reported to the output.
            if (!rabMestoDict.ContainsKey(Name) && Name != string.Empty)
            {
                if ((row as RabMesto).Name == string.Empty)
                {
                    SetProperty(row, "Name", obj.GetValue("Name"));
                    SetProperty(row, "Code", obj.GetValue("Code"));
                    SetProperty(row, "IsStoron", obj.GetValue("IsStoron"));
                    SetProperty(row, "MainRabMesto", true);
                    API.PrintOutput(new ImportEvent(String.Format("Новое рабочее место '{0}'", row.ToString()), EventResult.SUCCESS, "", row));
                }
            }
            BaseChapter chRabMesto = Part.ActivePart.FindChapter("RabMesto");
            BaseChapter chRabMestoNorma = Part.ActivePart.FindChapter("RabMestoNorma");
            // Loads the current norm links of the parent operation by its Id as parent link.
            LinkList list = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE Objects.ParentLinkId = ?", ObjectType.Normal, parent.Id).LoadLinks();
            LinkList FakeList = new LinkList();
            FakeList.AddRange(list);


            // With ParentObjId 0 every existing norm and its link is deleted, and the list becomes
            // empty, so a fresh norm is created below.
            if (parent.ParentObjId == 0)
            {
                foreach (Link li in list)
                {
                    if (li.ChildRow != null)
                        li.ChildRow.Delete();
                    li.Delete();
                }
                FakeList.Clear();
                list = FakeList;
            }
            else
            {
                // For an operation without ParentOper, the first norm that has a row is kept,
                // along with any norm whose RabMesto property has the DEFAULT flag. Everything
                // else is deleted. For example, with N1, N2 (flagged) and N3, N1 and N2 stay and
                // N3 is removed.
                if ((parent as Oper).ParentOper == null)
                {
                    bool FirstSave = false;
                    foreach (Link li in list)
                    {
                        bool DelFlag = true;
                        if (li.ChildRow != null)
                        {
                            if (!FirstSave)
                            {
                                FirstSave = true;
                                DelFlag = false;
                            }
                            if ((li.ChildRow as IElementWithProperties).PropertyFlagExist("RabMesto", PropertyFlags.DEFAULT))
                                DelFlag = false;
                        }

                        if (DelFlag)
                        {
                            if (li.ChildRow != null)
                            {
                                li.ChildRow.Delete();
                            }
                            li.Delete();
                            FakeList.Remove(li);
                        }

                    }
                    list = FakeList;
                }
            }

            ObjectBase LinkRM = row;


            // A single remaining norm is the default choice. A norm whose DefaultRabMestoCode
            // equals the workplace name takes precedence. Otherwise the norm with the lowest
            // ItemIndex is used. For example, with codes "X" and "Y" and the name "Y", the "Y"
            // norm is chosen.
            ObjectBaseList ObjsList = list.ToObjectsList();
            ObjectBase CurrentLinkRM = null;
            if (ObjsList.Count == 1)
                CurrentLinkRM = ObjsList.First;

            foreach (Row link in ObjsList)
                if (((dynamic)link).DefaultRabMestoCode == Name)
                {
                    CurrentLinkRM = link;
                    break;
                }

            if (CurrentLinkRM == null && ObjsList.Count > 0)
            {
                ObjsList.Sort("ItemIndex", System.ComponentModel.ListSortDirection.Ascending, false);
                CurrentLinkRM = ObjsList.First;
            }

            // The link is created only for a norm made here. Reused norms already hang under the
            // operation.
            bool NeedSetLink = CurrentLinkRM == null;


            if (CurrentLinkRM == null)
            {
                CurrentLinkRM = CreateObject(chRabMestoNorma);
                // The new norm takes the operation's order id.
                CurrentLinkRM.ParentObjId = parent.ParentObjId;
            }

            SetProperty(CurrentLinkRM, "DefaultRabMestoCode", Name);

            object Value = obj.GetValue("TPz");
            if (Convert.ToDouble(Value) == 0)
                Value = obj.Parent.GetValue("TPz");
            else
            {
                double val = Convert.ToDouble(Value);
                if (val == 0)
                {
                    Value = obj.Parent.GetValue("TPz");
                    if (Value == null)
                        Value = 0;
                }
            }

            bool IsStoron = Convert.ToBoolean(obj.Parent.GetValue("IsStoron"));

            double val2 = Convert.ToDouble(Value);

            

            {
                SetProperty(CurrentLinkRM, "TPzPlan", val2);
            }

            // TSht follows the same fallback to the operation's value as TPz.
            Value = obj.GetValue("TSht");
            if (Convert.ToDouble(Value) == 0)
                Value = obj.Parent.GetValue("TSht");

            double val3 = Convert.ToDouble(Value);
            {
                SetProperty(CurrentLinkRM, "TShPlan", val3);
            }

            // The workplace reference is set on the norm only when the workplace row has a name.
            if (Convert.ToString((LinkRM as Row)["Name"]) != string.Empty)
                SetProperty(CurrentLinkRM, "RabMesto", LinkRM);

            // The norm is saved before any link to it is created, and a new link gets the
            // PURCHASING flag.
            CurrentLinkRM.Save();
            if (NeedSetLink)
            {
                BaseLink lnk = CreateLink(parent, CurrentLinkRM);
                lnk.SetFlag(LinkFlags.PURCHASING);
                lnk.Save();
            }
        }

        public void SetIzdelieToOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            SetProperty(row, "Izdelie", parentRow);
        }

        /// <summary>
        /// Accepts objects only while the production part is active, and only when the top object's
        /// FileType or FileType1 is "GARVAREN".
        /// </summary>
        public override bool CanImport(Row row, DObject obj)
        {
            if (Part.ActivePart.Id == Service.SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "GARVAREN" || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "GARVAREN"))
            {
                return true;
            }
            return false;
        }


        #region Методы создания, поиска для GARVAREN импорта

        /// <summary>
        /// Allows every tool link under the Tool rule.
        /// </summary>
        public bool CreateToolLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return true;
        }

        /// <summary>
        /// Links to Product, AllPocup, Izdelie or SubZakaz subchapters are kept, and so is any link
        /// where either end has a non-zero ParentObjId. The remaining links are removed, and an
        /// Oper child row is deleted as well.
        /// </summary>
        public bool RemoveLink(Link lnk, DObject obj)
        {
            if (lnk.ChildChapter.IsSubchapterOf("Product") || lnk.ChildChapter.IsSubchapterOf("AllPocup") || lnk.ChildChapter.IsSubchapterOf("Izdelie") || lnk.ChildChapter.IsSubchapterOf("SubZakaz"))
                return false;

            if (lnk.ChildRow.ParentObjId != 0 || lnk.Row.ParentObjId != 0)
            {
                return false;
            }

            if (lnk.ChildChapter.IsSubchapterOf("Oper"))
            {
                lnk.ChildRow.Delete();
            }
            return true;
        }

        /// <summary>
        /// Same order condition as SetRabMesto and FindOper.
        /// </summary>
        private bool CanCreateOper(Row parent, Row row, DObject obj)
        {
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Besides the order condition, a workplace with a blank name is never created.
        /// </summary>
        private bool CanCreateRabMesto(Row parent, Row row, DObject obj)
        {
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return false;

            string Name = Convert.ToString(obj.GetValue("Name"));
            string Code = Convert.ToString(obj.GetValue("Code"));

            return !string.IsNullOrWhiteSpace(Name);
        }

        /// <summary>
        /// Workplaces are attached through RabMestoNorma in SetRabMesto, so no direct link is
        /// created here.
        /// </summary>
        public bool CreateRabMestoLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return false;
        }

        /// <summary>
        /// Finds a workplace by exact name with no regard to activity, through the rabMestoDict
        /// cache.
        /// </summary>
        private Row FindRabMestoOld(DObject obj, ObjectBase parentRow)
        {
            string Name = Convert.ToString(obj.GetValue("Name"));
            if (rabMestoDict.ContainsKey(Name))
                return rabMestoDict[Name] as Row;

            Row x = Query.Create("SELECT * FROM RabMesto WHERE Name = ?", ObjectType.Row, Name).LoadRows().First as Row;
            if (x != null)
                rabMestoDict[Name] = x;

            return x;
        }

        /// <summary>
        /// Tries, in turn, the cache, active rows with the name, RabMestoName entries whose owner
        /// is MainRabMesto, and then any row with the name. Within each list sorted by Id, the
        /// first row is taken, then the first USER-flagged row replaces it, and then the first
        /// MainRabMesto row replaces that. For example, active Ids 3, 7 (USER) and 9 (MainRabMesto)
        /// give 9. A match from the active search has its Name, Code and IsStoron refreshed and
        /// becomes MainRabMesto.
        /// </summary>
        private Row FindRabMesto(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            if (!CreateTPNotZakaz && parentRow.ParentObjId == 0)
                return null;

            string Name = Convert.ToString(obj.GetValue("Name"));
            if (rabMestoDict.ContainsKey(Name))
                return rabMestoDict[Name] as Row;

            ObjectBaseList list = Query.Create("SELECT * FROM RabMesto WHERE Name = ? AND Active = ?", ObjectType.Row, Name, true).LoadRows();
            list.Sort(delegate(DBObject x, DBObject y)
            {
                return x.Id.CompareTo(y.Id);
            });
            Row result = list.First as Row;
            foreach (Row r in list)
            {
                if (r.FlagExist(ObjectFlags.USER))
                {
                    result = r;
                    break;
                }
            }

            foreach (Row r in list)
            {
                if (((dynamic)r).MainRabMesto)
                {
                    result = r;
                    break;
                }
            }

            if (result != null)
            {
                SetProperty(result, "Name", obj.GetValue("Name"));
                SetProperty(result, "Code", obj.GetValue("Code"));
                SetProperty(result, "IsStoron", obj.GetValue("IsStoron"));
                SetProperty(result, "MainRabMesto", true);
                rabMestoDict[Name] = result;
            }

            if (result == null)
            {
                list = Query.Create("SELECT * FROM RabMesto WHERE Name = ? AND Active = ?", ObjectType.Row, Name, true).LoadRows();
                list.Sort(delegate(DBObject x, DBObject y)
                {
                    return x.Id.CompareTo(y.Id);
                });
                result = list.First as Row;
                foreach (Row r in list)
                {
                    if (r.FlagExist(ObjectFlags.USER))
                    {
                        result = r;
                        break;
                    }
                }

                foreach (Row r in list)
                {
                    if (((dynamic)r).MainRabMesto)
                    {
                        result = r;
                        break;
                    }
                }

                if (result != null)
                {
                    SetProperty(result, "Name", obj.GetValue("Name"));
                    SetProperty(result, "Code", obj.GetValue("Code"));
                    SetProperty(result, "IsStoron", obj.GetValue("IsStoron"));
                    SetProperty(result, "MainRabMesto", true);

                    rabMestoDict[Name] = result;
                }
            }

            // Looks up name entries in the RabMestoName subchapter and loads each owning workplace
            // by RowId. Only a workplace marked MainRabMesto is accepted here.
            if (result == null)
            {
                Query q = Query.Create("SELECT * FROM RabMesto.RabMestoName WHERE Name = ?", ObjectType.Row, Name, true);
                q.LoadParents = true;
                q.LoadChilds = true;
                var links = q.LoadLinks();
                foreach (Link lnk in links)
                {
                    Row r = Objects.RabMesto.LoadObject(lnk.RowId, true) as Row;
                    if (r != null)
                    {
                        if (((dynamic)r).MainRabMesto)
                        {
                            result = r;
                            break;
                        }
                    }
                }

                if (result != null)
                    rabMestoDict[Name] = result;
            }
            // Last resort without the Active filter. The chosen row is cached and reported but its
            // properties are not rewritten.
            if (result == null)
            {
                list = Query.Create("SELECT * FROM RabMesto WHERE Name = ?", ObjectType.Row, Name).LoadRows();
                list.Sort(delegate(DBObject x, DBObject y)
                {
                    return x.Id.CompareTo(y.Id);
                });
                result = list.First as Row;
                foreach (Row r in list)
                {
                    if (r.FlagExist(ObjectFlags.USER))
                    {
                        result = r;
                        break;
                    }
                }

                foreach (Row r in list)
                {
                    if (((dynamic)r).MainRabMesto)
                    {
                        result = r;
                        break;
                    }
                }

                if (result != null)
                {
                    rabMestoDict[Name] = result;
                    API.PrintOutput(new ImportEvent(String.Format("Рабочее место '{0}' не найдено активное, используем неактивное", result.ToString()), EventResult.SUCCESS));
                    
                }
            }

            return result;
        }

        /// <summary>
        /// Matches an existing operation under the product that has the same operation type, chosen
        /// by name. It tries CodeGARVAREN first, preferring a BLOCKED row when there are duplicates,
        /// then operation number. If the number is empty, it uses the position among siblings with
        /// the same name; for example, the second "Turning" maps to the second existing operation
        /// of that type. Returns null when the type is unknown, or outside an order unless
        /// CreateTPNotZakaz is set.
        /// </summary>
        private Row FindOper(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {

            string descr = Convert.ToString(obj.GetValue("Name"));
            string nomer = Convert.ToString(obj.GetValue("NomerOper"));
            string codeGarvaren = Convert.ToString(obj.GetValue("Id"));

            int i = -1;
            // Without an operation number, the position among siblings with the same name is kept
            // for the positional match in FindOper.
            if (nomer == null || nomer == string.Empty)
            {
                List<DObject> x = obj.Parent.Childs.FindAll(x1 => (Convert.ToString(x1.GetValue("Name")) == descr));
                i = x.IndexOf(obj);
            }
            Row operType = null;
            if (operTypesDict.ContainsKey(descr))
                operType = operTypesDict[descr] as Row;
            else
            {
                operType = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Row, descr).LoadRows().First as Row;
                if (operType != null)
                    operTypesDict[descr] = operType;
            }

            // The type lookup above runs and fills the cache even when the order condition then
            // makes this method return null.
            if (!CreateTPNotZakaz && parentRow.ParentObjId == 0)
                return null;
            else
            {
                if (operType != null)
                {
                    Row row = null;
                    ObjectBaseList ParentOper = new ObjectBaseList();

                    // A parent flagged NOT_USED_IN_IMPORT yields no candidates, so the method
                    // returns null.
                    if (!parentRow.FlagExist(ObjectFlagsTemp.NOT_USED_IN_IMPORT))
                    {
                        if (parentLinks == null)
                        {
                            // When the caller supplies no links, the parent's Oper links are
                            // loaded from the database up to the maximum time.
                            LinkList list = DatabaseHelper.Connector.LoadLinks(parentRow.Id, parentRow.Chapter, new Guid[] { Part.GetChapter("Oper").ProductId }, 0, ObjectType.Normal, Service.IxsafenDateTime.MaxTime);

                            ParentOper = new ObjectBaseList(list.ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                        }
                        else
                        {
                            ParentOper = new ObjectBaseList(parentLinks.FindChapterLinks("Oper").ToObjectsList().FindAll(x => (x as IElementWithProperties).GetLinkValue("OperType") == operType.ObjectId));
                        }
                    }
                    if (ParentOper.Count > 0)
                    {
                        if (row == null && codeGarvaren != null && codeGarvaren != string.Empty)
                        {
                            List<DBObject> ExistRows = ParentOper.FindAll(x => ((dynamic)x).CodeGARVAREN == codeGarvaren);
                            // With several rows sharing the code, a BLOCKED one is preferred. If
                            // none is blocked, the first match is used.
                            if (ExistRows.Count > 1)
                            {
                                row = ExistRows.Find(x => (x as ObjectBase).FlagExist(ObjectFlags.BLOCKED)) as Row;
                            }

                            if (row == null)
                                row = ExistRows.FirstOrDefault() as Row;
                        }

                        if (row == null && nomer != null && nomer != string.Empty)
                        {
                            row = ParentOper.Find(x => ((dynamic)x).NomerOper == nomer) as Row;
                        }
                        if (row == null)
                        {
                            // The position is used only when it fits inside the candidate list.
                            // For example, a third "Turning" with only two candidates gets no
                            // match.
                            if (i >= 0 && ParentOper.Count > i)
                            {
                                row = ParentOper[i] as Row;
                            }
                        }
                    }

                    return row;
                }
                return null;
            }
        }

        /// <summary>
        /// Finds an existing link of the row's chapter type that points at the row's ObjectId and
        /// is not flagged NOT_FIND_FOR_IMPORT. Returns null when none exists.
        /// </summary>
        private Link FindIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return links.FindChapterLinks(row.ChapterElement.Type).FindByChildRowId(row.ObjectId).FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.NOT_FIND_FOR_IMPORT)).FirstOrDefault() as Link;
        }

        /// <summary>
        /// Matches first on CodePDM, which SetTool fills from Id, so a re-imported tool finds its
        /// earlier row. If that fails, it matches on Name.
        /// </summary>
        private Row FindTool(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {

            string Id = Convert.ToString(obj.GetValue("Id"));
            string nomer = Convert.ToString(obj.GetValue("Name"));

            Row row = Query.Create("SELECT * FROM Tool WHERE CodePDM = ?", ObjectType.Row, Id).LoadRows().First as Row;
            if (row == null)
                row = Query.Create("SELECT * FROM Tool WHERE Name = ?", ObjectType.Row, nomer).LoadRows().First as Row;

            return row;
        }

        /// <summary>
        /// Shares operTypesDict with FindOper, so each type name is queried at most once once
        /// found.
        /// </summary>
        private Row FindOperType(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string descr = Convert.ToString(obj.GetValue("Name"));
            if (operTypesDict.ContainsKey(descr))
                return operTypesDict[descr] as Row;

            Row x = Query.Create("SELECT * FROM OperType WHERE Name = ?", ObjectType.Row, descr).LoadRows().First as Row;

            if (x != null)
                operTypesDict[descr] = x;
            return x;
        }

        /// <summary>
        /// Resolves the order from ParentObjId and then searches products in that order. Among
        /// several matches, the one with the latest CreationTime wins. When the order code is empty
        /// or unknown, zakazId stays 0 and the search covers products with ParentObjId 0.
        /// </summary>
        private Row FindIzdelie(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string Description = Convert.ToString(obj.GetValue("Description"));
            string Name = Convert.ToString(obj.GetValue("Name"));
            string Code = Convert.ToString(obj.GetValue("Code"));

            string ParentObjId = Convert.ToString(obj.GetValue("ParentObjId"));


            int zakazId = 0;
            if (zakazs.ContainsKey(ParentObjId))
            {
                zakazId = zakazs[ParentObjId];
            }
            else
            {
                if (ParentObjId != null && ParentObjId != string.Empty)
                {


                    // Orders are found by their Code matching the ParentObjId text.
                    Row zakaz = (Part.GetChapter("Zakaz") as ChapterElement).GetBaseRow("Code", ParentObjId) as Row;
                    if (zakaz != null)
                    {
                        zakazId = zakaz.Id;
                    }
                    // The id is cached even when 0, so an unknown code is not looked up again.
                    zakazs[ParentObjId] = zakazId;
                    zakazsList.Add(zakaz);

                }

            }

            Row row = null;
            // Code has priority. When Code is blank, Description is used. When both are blank, the
            // Name value is compared with the Description column.
            if (!string.IsNullOrWhiteSpace(Code))
            {
                ObjectBaseList listIzd = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Code = ?", ObjectType.Row, zakazId, Code).LoadRows();
                if (listIzd.Count > 1)
                {
                    row = listIzd.OrderByDescending(x => (x as ObjectBase).CreationTime).First() as Row;
                }
                else
                {
                    row = listIzd.First as Row;
                }

            }
            else
            {
                if (!string.IsNullOrWhiteSpace(Description))
                {
                    ObjectBaseList listIzd = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.Row, zakazId, Description).LoadRows();
                    if (listIzd.Count > 1)
                    {
                        row = listIzd.OrderByDescending(x => (x as ObjectBase).CreationTime).First() as Row;
                    }
                    else
                    {
                        row = listIzd.First as Row;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Name))
                    {
                        ObjectBaseList listIzd = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.Row, zakazId, Name).LoadRows();
                        if (listIzd.Count > 1)
                        {
                            row = listIzd.OrderByDescending(x => (x as ObjectBase).CreationTime).First() as Row;
                        }
                        else
                        {
                            row = listIzd.First as Row;
                        }
                    }
                }
            }

            return row;
        }

        /// <summary>
        /// Only operation objects may be linked under a product. Outside an order they are always
        /// linked. Inside an order they are linked only if no Oper link to the row's ProductId
        /// exists yet.
        /// </summary>
        public bool CreateIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (((dynamic)obj).ObjectType == "Oper")
            {
                if (row.ParentObjId != 0)
                    return links.FindChapterLinks("Oper").FindByChildRowId(row.ProductId).Count == 0;
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Under an operation only Tool children are linked, and only if no Tool link to that
        /// tool's ProductId exists.
        /// </summary>
        public bool CreateOperLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Tool")
            {
                return links.FindChapterLinks("Tool").FindByChildRowId(row.ProductId).Count == 0;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Rebuilds the children into two abstract groups. "Конструкторский состав" (1C) holds each
        /// child with technological objects removed and direct children's quantity set to 1.
        /// "Технологический состав" (GARVAREN) holds copies of every part and assembly found, each with
        /// only its operations. If the first child already has Abstract set, the tree is treated as
        /// reshaped and left as it is. This requires at least one child; with none, Childs[0]
        /// throws.
        /// </summary>
        private void CreateChildClones(DObject obj)
        {
            if (obj.Childs[0].GetValue("Abstract") != null)
                return;

            DObject CloneObj = obj.Clone(true);

            DObject TP = new DObject();
            TP.SetValue("Name", "Технологический состав");
            TP.SetValue("FileType", "GARVAREN");
            TP.SetValue("Abstract", true);

            DObject P = new DObject();
            P.SetValue("FileType", "1C");
            P.SetValue("Name", "Конструкторский состав");
            P.SetValue("Abstract", true);

            CloneObj.AddChild();

            foreach (DObject child in obj.Childs)
            {
                List<DObject> izdelia = new List<DObject>();
                // The top-level child is passed as the order node, so every part and assembly
                // found below it gets that child's Code as its order code.
                GetIzdelia(child, izdelia, child);
                DObject cl = child.Clone(true);
                cl.SetValue("FileType1", "GARVAREN");
                RemoveTechObjects(cl);
                foreach (DObject i in izdelia)
                {
                    TP.AddChild(i);
                }

                // Only the direct children of each cloned order get quantity 1. Deeper levels keep
                // their quantities.
                foreach (DObject di in cl.Childs)
                {
                    di.SetValue("Kolvo", 1);
                }

                P.AddChild(cl);
            }

            // The two groups replace the original children. Prepare then recurses into them,
            // because its loop over Childs runs after this call.
            obj.Childs.Clear();
            obj.AddChild(P);
            obj.AddChild(TP);
        }

        /// <summary>
        /// Walks backwards, so RemoveAt does not shift children that have not been visited yet.
        /// Each object that keeps a non-technological child is tagged FileType1 "GARVAREN", and
        /// recursion continues into the kept child.
        /// </summary>
        private void RemoveTechObjects(DObject obj)
        {
            for (int i = obj.Childs.Count - 1; i >= 0; i--)
            {
                bool IsTechObject = Convert.ToBoolean(obj.Childs[i].GetValue("TechObject"));
                if (IsTechObject)
                {
                    obj.Childs.RemoveAt(i);
                }
                else
                {
                    obj.SetValue("FileType1", "GARVAREN");
                    RemoveTechObjects(obj.Childs[i]);
                }
            }
        }

        /// <summary>
        /// Every Sb or Det node at any depth gets its own shallow copy holding deep copies of its
        /// Oper children only. For an order with Code "Z1", the copy's ParentObjId becomes ";Z1".
        /// Recursion continues into all children, so nested assemblies and parts are collected too.
        /// </summary>
        private void GetIzdelia(DObject obj, List<DObject> izdelia, DObject zakaz)
        {
            string type = Convert.ToString(obj.GetValue("ObjectType"));
            if (type == "Sb" || type == "Det")
            {
                DObject i = obj.Clone(false);
                i.SetValue("FileType1", "GARVAREN");
                string ParentObjId = ";" + Convert.ToString(zakaz.GetValue("Code"));

                i.SetValue("ParentObjId", ParentObjId);

                foreach (DObject child in obj.Childs)
                {
                    string childType = Convert.ToString(child.GetValue("ObjectType"));
                    if (childType == "Oper")
                    {
                        i.AddChild(child.Clone(true));
                    }
                }
                izdelia.Add(i);
            }

            foreach (DObject child in obj.Childs)
            {
                GetIzdelia(child, izdelia, zakaz);
            }
        }



        /// <summary>
        /// An object with both Error and FileType set is an error report file, and importing it is
        /// refused with a notification.
        /// </summary>
        public override void Import(Task task, Row row, DObject obj)
        {
            string Error = Convert.ToString(obj.GetValue("Error"));
            string FileType = Convert.ToString(obj.GetValue("FileType"));
            if (!string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(FileType))
                throw new NotifyException("Это файл ошибок импорта, внесение из него данных в БД запрещено");

            base.Import(task, row, obj);
        }

        public override void Prepare(DObject obj)
        {
            base.Prepare(obj);

            dynamic top = obj;

            // For error report files, every NotExport flag in the whole tree that is true is reset
            // to false.
            string Error = Convert.ToString(obj.GetValue("Error"));
            string FileType = Convert.ToString(obj.GetValue("FileType"));
            if (!string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(FileType))
            {
                List<DObject> list = DObject.GetAll(obj);
                foreach (DObject child in list)
                {
                    object NotExport = child.GetValue("NotExport");
                    if (NotExport != null)
                    {
                        if (Convert.ToBoolean(NotExport))
                        {
                            child.SetValue("NotExport", false);
                        }
                    }
                }
            }


            if (top.HasChildFileTypes != null && top.HasChildFileTypes)
            {
                CreateChildClones(obj);
            }

            // Missing quantities and times default to 0. SetRabMesto relies on these defaults for
            // its TPz and TSht fallbacks.
            if (obj.GetValue("Kolvo") == null)
                obj.SetValue("Kolvo", 0);
            if (obj.GetValue("Kolvo") == null)
                obj.SetValue("Kolvo", 0);
            if (obj.GetValue("TPz") == null)
                obj.SetValue("TPz", 0);
            if (obj.GetValue("TSht") == null)
                obj.SetValue("TSht", 0);
            // CreationTime is set to the date part of the current time.
            obj.SetValue("CreationTime", Service.IxsafenDateTime.CurrentTime.Date);


            #region Определение типа содержимого справочника
            string Group_Code = Convert.ToString(obj.GetValue("GroupCode"));
            string Code = Convert.ToString(obj.GetValue("Code"));
            string _ObjectType = Convert.ToString(obj.GetValue("ObjectType"));

            if (_ObjectType == string.Empty)
                _ObjectType = null;

            if (_ObjectType == null)
            {
                // Letter checks run in sequence, so a later match overrides an earlier one. For
                // example, a code containing both "Б" and "А" becomes MaterOsn, and one containing
                // "ПФ" and "В" becomes Pocup.
                if (Code != null && Code != string.Empty)
                {
                    if (Code.Contains("ПФ"))
                    {
                        _ObjectType = "Det";
                    }
                    if (Code.Contains("Б"))
                        _ObjectType = "MaterVs";
                    if (Code.Contains("А"))
                        _ObjectType = "MaterOsn";
                    if (Code.Contains("В"))
                        _ObjectType = "Pocup";
                }

                // Group "Материалы" maps to AllPocup. Any other non-empty group code is used as
                // the type itself.
                if (_ObjectType == null && Group_Code != string.Empty)
                {
                    BaseChapter BaseChapter = null;
                    if (Group_Code == "Материалы")
                    {
                        _ObjectType = "AllPocup";
                        BaseChapter = Part.ActivePart.FindChapter("AllPocup");
                    }
                    else
                    {
                        _ObjectType = Group_Code;
                    }
                }
            }

            // Only when no type was found and Description is missing is the trimmed Name split.
            // For example, "12.34 СБ Корпус" gives type Sb, Description "12.34СБ" and Name
            // "Корпус". In the same way, "123 Вал" gives Det, Description "123" and Name "Вал".
            // Without a split, Name keeps the full text and Description becomes empty. Exceptions
            // are written to the log and the object keeps going.
            if (_ObjectType == null)
            {
                try
                {
                    if (obj.GetValue("Description") == null)
                    {
                        string FullName = Convert.ToString(obj.GetValue("Name")).Trim();
                        int _sbid = FullName.IndexOf(" СБ ");
                        string IsRasxod = "";
                        string CodeChars = FullName;
                        if (Group_Code == "ПФ" || (Group_Code == "" && obj.Childs.Count > 0))
                        {
                            if(_sbid != -1)
                            {
                                _ObjectType = "Sb";
                                IsRasxod = FullName.Substring(0, _sbid + 3);
                                CodeChars = FullName.Substring(_sbid + 4, FullName.Length - (_sbid + 4));
                            }
                            else
                            {
                                _ObjectType = "Det";
                                _sbid = FullName.IndexOf(" ");
                                // The part prefix is split off only when the character before the
                                // first space is a digit.
                                if (_sbid != -1 && char.IsNumber(FullName[_sbid - 1]))
                                {
                                    IsRasxod = FullName.Substring(0, _sbid);
                                    CodeChars = FullName.Substring(_sbid + 1, FullName.Length - (_sbid + 1));
                                }
                            }
                        }


                        top.Name = CodeChars;
                        IsRasxod = IsRasxod.Replace(" ", "");

                        top.Description = IsRasxod;
                    }
                }
                catch (Exception exc)
                {
                    LogManager.Instance.AddLine(exc.Message + Environment.NewLine + exc.StackTrace);
                }
            }

            // A Storon object is imported as an operation with IsStoron true.
            if (_ObjectType == "Storon")
            {
                _ObjectType = "Oper";
                obj.SetValue("IsStoron", true);
            }

            if (_ObjectType == null)
                _ObjectType = "";

            obj.SetValue("ObjectType", _ObjectType);

            // A Det with a Det or Sb child becomes Sb. The children's ObjectType values here are
            // still the raw ones, because they are prepared only later in the loop below.
            if (top.ObjectType == "Det")
            {
                foreach (dynamic child in obj.Childs)
                {
                    if (child.ObjectType == "Det" || child.ObjectType == "Sb")
                    {
                        top.ObjectType = "Sb";
                    }
                }
            }

            // Skip updating and not-affected checks for an assembly or part that has no operation
            // children, so its existing composition is left alone. The placeholder name "Не найден
            // в GARVAREN" is excluded from this rule.
            if ((top.ObjectType == "Det" || top.ObjectType == "Sb") && top.Name != "Не найден в GARVAREN")
            {
                if (DObject.FindByValue(obj.Childs, "ObjectType", "Oper").Count == 0)
                {
                    top.Update = false;
                    top.CheckNotAffected = false;
                }
            }
            #endregion

            // Children are prepared after the parent's type and any regrouping are settled,
            // depth-first over the whole tree.
            foreach (DObject child in obj.Childs)
            {
                Prepare(child);
            }
        }
    }
}
