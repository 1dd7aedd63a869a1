/*
 * Builds an import that carries objects into the database. The constructor registers one
 * GetObjectRule per object type through Add: Zakaz, SubZakaz, Product, Izdelie, AllPocup, Doc_KZ,
 * Doc_KZ_Row, Tool, Oper and RabMesto. Each rule pairs property mappings with delegates that find,
 * set, link, unlink and version objects. The callbacks defined here decide when a product may be
 * updated, when Oper and RabMesto may be created, which existing links count as unaffected, and
 * how an operation's IsStoron flag is derived. The CreateTPNotZakaz field is shared by both
 * creation checks.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Database.Service.Import;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        #region GetRules

        /// <summary>
        /// Rules are added in a fixed sequence, and a PropertyRule's delegate (CanSetProperty or
        /// SetProperty) replaces plain copying for that property only.
        /// </summary>
        public DObjectImportFromTPToPR()
        {
            // Each Zakaz property goes through CanSetZakazProperty, so every order field can be
            // held back by that one check.
            GetObjectRule r = new GetObjectRule("Zakaz");
            r.PropRules.Add(new PropertyRule("Code", "Code") { CanSetProperty = CanSetZakazProperty });
            r.PropRules.Add(new PropertyRule("Name", "Name") { CanSetProperty = CanSetZakazProperty });
            r.PropRules.Add(new PropertyRule("Description", "Description") { CanSetProperty = CanSetZakazProperty });
            r.PropRules.Add(new PropertyRule("NameProject", "NameProject") { CanSetProperty = CanSetZakazProperty });
            r.PropRules.Add(new PropertyRule("Comment", "Comment") { CanSetProperty = CanSetZakazProperty });
 
            r.PropRules.Add(new PropertyRule("EndBefore", "EndBefore") { CanSetProperty = CanSetZakazProperty });
            r.PropRules.Add(new PropertyRule("StartAfter", "StartAfter") { CanSetProperty = CanSetZakazProperty });

            // Orders are written in place, with no new version, and CanUpdateZakaz can veto
            // updating an existing order.
            r.CreateVersion = false;
            r.SetObject = SetZakazObject;
            r.CreateLink = CreateZakazLink;
            r.FindLink = FindZakazLink;
            // RemoveLink and RemoveLink1 are two separate hooks, and both are filled for Zakaz.
            r.RemoveLink = RemoveLink;
            r.RemoveLink1 = RemoveZakazLink1;
            r.ShowImportedMessage = true;
            r.RemoveNotAffectedLink = RemoveNotAffectedLink;
            r.CanUpdate = CanUpdateZakaz;
            this.Add(r);

            // CreateIgnoreFind is set together with a custom FindSubZakaz lookup.
            GetObjectRule subzakaz = new GetObjectRule("SubZakaz");
            subzakaz.PropRules.Add(new PropertyRule("Code", "Code"));
            subzakaz.PropRules.Add(new PropertyRule("Name", "Name"));
            subzakaz.CreateVersion = false;
            subzakaz.CreateLink = CreateSubZakazLink;
            subzakaz.FindLink = FindSubZakazLink;
            subzakaz.RemoveLink = RemoveLink;
            subzakaz.SetObject = SetSubZakazObject;
            subzakaz.FindObject = FindSubZakaz;
            subzakaz.RemoveNotAffectedLink = RemoveNotAffectedLink;
            subzakaz.CreateIgnoreFind = true;
            this.Add(subzakaz);

            GetObjectRule prod = new GetObjectRule("Product");
            prod.PropRules.Add(new PropertyRule("Code", "Code"));
            prod.PropRules.Add(new PropertyRule("Name", "Name"));
            prod.PropRules.Add(new PropertyRule("Description", "Description"));
            prod.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            prod.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            prod.CreateVersion = false;
            // Products use their own link, unlink and lookup delegates. CanUpdateProduct allows
            // updating only when the parent row belongs to the Zakaz chapter.
            prod.CreateLink = CreateProductLink;
            prod.FindLink = FindProductLink;
            prod.RemoveLink = RemoveProductLink;
            prod.SetObject = SetProductObject;
            prod.FindObject = FindProduct;
            prod.RemoveNotAffectedLink = RemoveNotAffectedLink;
            prod.CreateIgnoreFind = true;
            prod.CanUpdate = CanUpdateProduct;
            this.Add(prod);

            // Izdelie is the only rule here that combines CreateVersion = true with a
            // CreateVersion1 hook and both SetObject and SetObject1 hooks.
            GetObjectRule delProd = new GetObjectRule("Izdelie");
            delProd.PropRules.Add(new PropertyRule("Code", "Code"));
            delProd.PropRules.Add(new PropertyRule("Name", "Name"));
            delProd.PropRules.Add(new PropertyRule("Description", "Description"));
            delProd.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            delProd.PropRules.Add(new PropertyRule("KolvoEdIzm", "Ed_Izm", true));
            delProd.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            delProd.PropRules.Add(new PropertyRule("SpecCode", "SpecCode"));
            delProd.PropRules.Add(new PropertyRule("Litera", "Litera"));
            delProd.PropRules.Add(new PropertyRule("Cooperated", "Cooperated"));

            // MaterialGroup bypasses direct assignment and is resolved by SetMaterialGroup;
            // AllPocup uses the same setter.
            delProd.PropRules.Add(new PropertyRule("MaterialGroup", "MaterialGroup", false) { SetProperty = SetMaterialGroup });
            delProd.PropRules.Add(new PropertyRule("ZagotOwner", "ZagotOwner"));
            delProd.PropRules.Add(new PropertyRule("ZagotMarshrut", "ZagotMarshrut"));
            delProd.PropRules.Add(new PropertyRule("Position", "Position", true));
            delProd.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            delProd.CreateVersion = true;
            delProd.CreateVersion1 = SetIzdelieVersion;
            delProd.CreateLink = CreateIzdelieLink;
            delProd.FindLink = FindIzdelieLink;
            delProd.RemoveLink = RemoveLink;
            delProd.RemoveLink1 = RemoveIzdelieLink1;
            delProd.FindObject = FindIzdelie;
            delProd.CreateIgnoreFind = true;
            delProd.SetObject = SetIzdelieObject;
            delProd.SetObject1 = SetIzdelieObject1;
            // GetProductParentLink chooses which parent row the Izdelie link is attached to.
            delProd.GetParentForLink = GetProductParentLink;
            delProd.RemoveNotAffectedLink = RemoveNotAffectedLink;
            this.Add(delProd);

            // Purchased items update their chapter (UpdateChapter) and skip link checking. Their
            // Oper property is written through SetPocupOper rather than copied.
            GetObjectRule pokup = new GetObjectRule("AllPocup");
            pokup.PropRules.Add(new PropertyRule("Code", "Code"));
            pokup.PropRules.Add(new PropertyRule("Name", "Name"));
            pokup.PropRules.Add(new PropertyRule("Description", "Description"));
            pokup.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            pokup.PropRules.Add(new PropertyRule("KolvoEdIzm", "Ed_Izm", true));
            pokup.PropRules.Add(new PropertyRule("KolvoDopZagot", "KolvoDopZagot", true));
            pokup.PropRules.Add(new PropertyRule("Pripusk", "Pripusk", true));
            pokup.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            pokup.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            pokup.PropRules.Add(new PropertyRule("Position", "Position", true));
            pokup.PropRules.Add(new PropertyRule("MainMaterial", "MainMaterial", true));
            pokup.PropRules.Add(new PropertyRule("Oper", "Oper", true) { SetProperty = SetPocupOper });
            pokup.PropRules.Add(new PropertyRule("MaterialGroup", "MaterialGroup",false) { SetProperty = SetMaterialGroup });
            pokup.CreateVersion = false;
            pokup.UpdateChapter = true;
            pokup.CreateLink = CreatePocupLink;
            pokup.RemoveLink = RemoveLink;
            pokup.CheckLinks = false;
            pokup.RemoveNotAffectedLink = RemoveNotAffectedLink;
            this.Add(pokup);

            // Doc_KZ and Doc_KZ_Row only supply a finder. NotNeedSetObject always answers false
            // for NeedSetObject.
            GetObjectRule doc_kz = new GetObjectRule("Doc_KZ");
            doc_kz.FindObject = FindKZ;
            doc_kz.CreateVersion = false;
            doc_kz.NeedSetObject = NotNeedSetObject;
            this.Add(doc_kz);

            GetObjectRule doc_kz_row = new GetObjectRule("Doc_KZ_Row");
            doc_kz_row.FindObject = FindKZRow;
            doc_kz_row.CreateVersion = false;
            doc_kz_row.NeedSetObject = NotNeedSetObject;
            this.Add(doc_kz_row);

            // Tools are versioned on import and linked through CreateToolLink.
            GetObjectRule tool = new GetObjectRule("Tool");
            tool.PropRules.Add(new PropertyRule("Name", "Name"));
            tool.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            tool.CreateVersion = true;
            tool.CreateLink = CreateToolLink;
            tool.RemoveLink = RemoveLink;
            this.Add(tool);

            GetObjectRule oper = new GetObjectRule("Oper");
            // PropFindKeys is cleared for Oper, which relies on FindOper for lookup instead.
            oper.PropFindKeys = null;
            // OperType is a nested rule: it is reached only through operTypeProp, never added with
            // this.Add. Existing operation types are not updated (UpdateExisted = false) and their
            // times are not set.
            GetObjectRule operType = new GetObjectRule("OperType");
            operType.CreateVersion = false;
            operType.SetObjectTime = false;
            operType.FindObject = FindOperType;
            operType.UpdateExisted = false;
            operType.CreateIgnoreFind = true;
            operType.CheckLinks = false;
            PropertyRule operTypeProp = new PropertyRule("Name", "OperType");
            // Attaching operType here makes the operation's OperType value resolve through the
            // nested rule instead of a plain property copy.
            operTypeProp.ObjectRule = operType;
            operType.PropRules.Add(new PropertyRule("Name", "Name"));
            PropertyRule izdelieProp = new PropertyRule("Izdelie", "Izdelie");
            // The Izdelie value of an operation is written by SetIzdelieToOper.
            izdelieProp.SetProperty = SetIzdelieToOper;

            oper.SetObject1 = SetOperObject;
            oper.PropRules.Add(new PropertyRule("IsStoron", "IsStoron") { SetProperty = SetIsStoronOper });
            oper.PropRules.Add(operTypeProp);
            oper.PropRules.Add(new PropertyRule("Razryd", "Razryd"));
            oper.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            oper.PropRules.Add(new PropertyRule("Code", "Code"));
            oper.PropRules.Add(new PropertyRule("NomerOper", "NomerOper"));
            oper.PropRules.Add(new PropertyRule("Comment", "Comment"));
            oper.PropRules.Add(new PropertyRule("BarCodeEx", "BarCodeEx"));
            oper.PropRules.Add(izdelieProp);
            oper.CreateVersion = false;
            // CanCreateOper blocks creating operations under parentless rows unless
            // CreateTPNotZakaz is true.
            oper.CanCreate = CanCreateOper;
            oper.SetObjectTime = false;
            oper.SetObject = SetOper;
            oper.FindObject = FindOper;
            oper.CreateIgnoreFind = true;
            oper.CreateLink = CreateOperLink;
            oper.FindLink = FindOperLink;
            oper.RemoveLink = RemoveOperLink;
            oper.RemoveLink1 = RemoveOperLink1;
            this.Add(oper);

            // Workplaces are looked up by FindRabMesto. They are created only if CanCreateRabMesto
            // allows it and, like Doc_KZ, their properties are not set. CreateRabMestoLink and
            // CheckLinks = false also apply here.
            GetObjectRule rabMesto = new GetObjectRule("RabMesto");
            rabMesto.PropRules.Add(new PropertyRule("Code", "Code"));
            rabMesto.PropRules.Add(new PropertyRule("Name", "Name"));
            rabMesto.PropRules.Add(new PropertyRule("BarCodeEx", "BarCodeEx"));
            rabMesto.PropRules.Add(new PropertyRule("IsStoron", "IsStoron"));
            rabMesto.SetObject = SetRabMesto;
            rabMesto.FindObject = FindRabMesto;
            rabMesto.CanCreate = CanCreateRabMesto;
            rabMesto.CreateIgnoreFind = true;
            rabMesto.NeedSetObject = NotNeedSetObject;
            rabMesto.CreateVersion = false;
            rabMesto.SetObjectTime = false;
            rabMesto.CreateLink = CreateRabMestoLink;
            rabMesto.RemoveLink = RemoveLink;
            rabMesto.CheckLinks = false;
            this.Add(rabMesto);
        }
        #endregion

        #region Import

        /// <summary>
        /// When false, CanCreateOper and CanCreateRabMesto refuse creation whenever the parent
        /// row's ParentObjId is 0.
        /// </summary>
        bool CreateTPNotZakaz = false;

        Dictionary<string, ObjectBase> operTypesDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, ObjectBase> materialGroupDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, ObjectBase> rabMestoDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, Calculation.Database.Row> izdelia = new Dictionary<string, Calculation.Database.Row>();
        ObjectBaseList zakazs = new ObjectBaseList();
        /// <summary>
        /// Starts as null, not empty, so any reader must handle the null case.
        /// </summary>
        Dictionary<string, string> izdDescriptions = null;

        /// <summary>
        /// Example: a Product row under a Zakaz parent may be updated; the same product under an
        /// Izdelie parent returns false and stays unchanged.
        /// </summary>
        private bool CanUpdateProduct(Calculation.Database.Row parent, Calculation.Database.Row row, DObject obj)
        {
            return parent.ChapterElement.Type == "Zakaz";
        }

        /// <summary>
        /// Returns a three-way answer: false for certain links, null otherwise. Links to operations
        /// are judged against the object's TechProcess tag; links under an order are judged by the
        /// UpdateIzdelie flag.
        /// </summary>
        private bool? RemoveNotAffectedLink(Calculation.Database.Link lnk, DObject obj)
        {
            if (lnk.ChildChapter.Type == "Oper")
            {
                // The TechProcess tag holds a database row. If the tag is missing or is not a Row,
                // the operation check is skipped and the order check below decides.
                Calculation.Database.Row techprocRow = obj.GetTag("TechProcess") as Calculation.Database.Row;
                if (techprocRow != null)
                {
                    // Example: with a tag row of ObjectId 42, an Oper link whose child's
                    // TechProcess link is 42 yields null, while one pointing at 7 yields false.
                    if ((lnk.ChildRow as IElementWithProperties).GetLinkValue("TechProcess") == techprocRow.ObjectId)
                    {
                        return null;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            if (lnk.ParentChapter.Type == "Zakaz")
            {
                // Convert.ToBoolean turns a null value into false, so an order without
                // UpdateIzdelie falls through to null.
                bool UpdateIzdelie = Convert.ToBoolean(obj.GetValue("UpdateIzdelie"));
                if (UpdateIzdelie) return false;
            }
            return null;
        }

        private bool CanCreateOper(Calculation.Database.Row parent, Calculation.Database.Row row, DObject obj)
        {
            // Example: with CreateTPNotZakaz false and parent.ParentObjId 0, no operation is
            // created; any other ParentObjId allows it.
            if (!CreateTPNotZakaz && parent.ParentObjId == 0) return false;

            return true;
        }

        private bool CanCreateRabMesto(Calculation.Database.Row parent, Calculation.Database.Row row, DObject obj)
        {
            // Applies the same parent gate as CanCreateOper before looking at the workplace's own
            // values.
            if (!CreateTPNotZakaz && parent.ParentObjId == 0) return false;

            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));

            // Convert.ToString of null gives an empty string, so a missing, empty or
            // whitespace-only Name refuses creation.
            return !string.IsNullOrWhiteSpace(name);
        }

        /// <summary>
        /// Ignores all arguments and answers false for every object it is attached to.
        /// </summary>
        private bool NotNeedSetObject(ObjectBase parentObject, ObjectBase obj, DObject c1obj)
        {
            return false;
        }
        /// <summary>
        /// Returns false without adding anything to the links list.
        /// </summary>
        public bool CreateRabMestoLink(Calculation.Database.Row parent, Calculation.Database.Row row, DObject obj, Calculation.Database.LinkList links)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Derives IsStoron for an operation from its source value and its child objects.
        /// </summary>
        public void SetIsStoronOper(Calculation.Database.Row parentRow, Calculation.Database.Row row, Calculation.Database.Link lnk, DObject obj)
        {
            bool isStoron = Convert.ToBoolean(obj.GetValue("IsStoron"));
            // If the imported operation has no child of ObjectType RabMesto, it is forced to true.
            // Example: source IsStoron false with zero RabMesto children still stores true; with
            // one RabMesto child the source value false is kept.
            if (DObject.FindByValue(obj.Childs, "ObjectType", "RabMesto").Count == 0)
            {
                isStoron = true;
            }
            this.SetProperty(row, "IsStoron", isStoron, false);
        }
    }
}
