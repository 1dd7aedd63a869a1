/*
 * Builds and registers the import rules that turn incoming DObject trees into rows of the
 * Calculation database. The constructor creates one GetObjectRule for each object type (Zakaz,
 * SubZakaz, Product, Izdelie, AllPocup, Doc_KZ, Doc_KZ_Row, Tool, Oper, RabMesto), fills each with
 * PropertyRule pairs and callbacks, and passes it to Add. The OperType rule is not added on its
 * own; the Oper rule reaches it through a nested property rule. The callbacks in this class then
 * decide which existing links survive an update, whether operations and workplaces may be created,
 * and what IsStoron value an operation gets.
 */
using System;
using System.Collections.Generic;
using Interfaces;
using Calculation.Database.Service.Import;
using Calculation.Service;
using Calculation.Database;
using Proizvodstvo.Plugin.Server;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        IScript2 updateScript;
        /// <summary>
        /// Guards operation and workplace creation: while it stays at its initial false, neither is
        /// created under a parent row whose ParentObjId is 0.
        /// </summary>
        bool CreateTPNotZakaz = false;
        /// <summary>
        /// Instance-level string-keyed maps and a list, each created empty together with the
        /// importer object.
        /// </summary>
        Dictionary<String, ObjectBase> operTypesDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, ObjectBase> materialGroupDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, ObjectBase> rabMestoDict = new Dictionary<string, ObjectBase>();
        Dictionary<string, Calculation.Database.Row> izdelia = new Dictionary<string, Calculation.Database.Row>();
        ObjectBaseList zakazs = new ObjectBaseList();

        /// <summary>
        /// Rule registration order follows the order of the Add calls below; OperType gets no Add
        /// call and is reached only through the Oper rule.
        /// </summary>
        public DObjectImportFrom1CToPr()
        {
            // Every Zakaz property passes through CanSetZakazProperty, so a single predicate
            // controls which order fields may be overwritten.
            GetObjectRule zakazRule = new GetObjectRule("Zakaz");
            zakazRule.PropRules.Add(new PropertyRule("Code", "Code")
            {
                CanSetProperty = CanSetZakazProperty
            });
            zakazRule.PropRules.Add(new PropertyRule("Name", "Name")
            {
                CanSetProperty = CanSetZakazProperty
            });
            zakazRule.PropRules.Add(new PropertyRule("Description", "Description")
            {
                CanSetProperty = CanSetZakazProperty
            });
            zakazRule.PropRules.Add(new PropertyRule("NameProject", "NameProject")
            {
                CanSetProperty = CanSetZakazProperty
            });

            zakazRule.PropRules.Add(new PropertyRule("Comment", "Comment")
            {
                CanSetProperty = CanSetZakazProperty
            });
            zakazRule.PropRules.Add(new PropertyRule("EndBefore", "EndBefore")
            {
                CanSetProperty = CanSetZakazProperty
            });
            zakazRule.PropRules.Add(new PropertyRule("StartAfter", "StartAfter")
            {
                CanSetProperty = CanSetZakazProperty
            });
            // ReasonName is paired with Reason, the only pair in this rule whose two names differ.
            zakazRule.PropRules.Add(new PropertyRule("ReasonName", "Reason")
            {
                CanSetProperty = CanSetZakazProperty
            });
            // The owner field also has a custom setter, SetZakazOwner, so it is written by that
            // callback and not by plain assignment.
            zakazRule.PropRules.Add(new PropertyRule("OwnerTabelNumber", "OwnerTabelNumber")
            {
                CanSetProperty = CanSetZakazProperty,
                SetProperty = SetZakazOwner
            });
            // Orders are updated in place without a new version and use custom hooks for finding,
            // creating and removing links; CanUpdateZakaz and BeforeSetZakazObject run around the
            // update itself.
            zakazRule.CreateVersion = false;
            zakazRule.SetObject = SetZakazObject;
            zakazRule.CreateLink = CreateZakazLink;
            zakazRule.FindLink = FindZakazLink;
            zakazRule.RemoveLink = RemoveLink;
            zakazRule.RemoveLink1 = RemoveZakazLink1;
            zakazRule.ShowImportedMessage = true;
            zakazRule.RemoveNotAffectedLink = RemoveNotAffectedLink;
            zakazRule.CanUpdate = CanUpdateZakaz;
            zakazRule.BeforeSetObject = BeforeSetZakazObject;
            Add(zakazRule);

            // Sub-orders map only Code and Name and share RemoveLink and RemoveNotAffectedLink
            // with the other rules.
            GetObjectRule zakazSubRule = new GetObjectRule("SubZakaz");
            zakazSubRule.PropRules.Add(new PropertyRule("Code", "Code"));
            zakazSubRule.PropRules.Add(new PropertyRule("Name", "Name"));
            zakazSubRule.CreateVersion = false;
            zakazSubRule.CreateLink = CreateSubZakazLink;
            zakazSubRule.FindLink = FindSubZakazLink;
            zakazSubRule.RemoveLink = RemoveLink;
            zakazSubRule.SetObject = SetSubZakazObject;
            zakazSubRule.FindObject = FindSubZakaz;
            zakazSubRule.RemoveNotAffectedLink = RemoveNotAffectedLink;
            zakazSubRule.CreateIgnoreFind = true;
            Add(zakazSubRule);

            // Products are found by FindProduct; CanUpdate is wired to CanUpdateProduct, which
            // checks only the parent chapter type.
            GetObjectRule productRule = new GetObjectRule("Product");
            productRule.PropRules.Add(new PropertyRule("Code", "Code"));
            productRule.PropRules.Add(new PropertyRule("Name", "Name"));
            productRule.PropRules.Add(new PropertyRule("Description", "Description"));
            productRule.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            productRule.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            productRule.CreateVersion = false;
            productRule.CreateLink = CreateProductLink;
            productRule.FindLink = FindProductLink;
            productRule.RemoveLink = RemoveProductLink;
            productRule.SetObject = SetProductObject;
            productRule.FindObject = FindProduct;
            productRule.RemoveNotAffectedLink = RemoveNotAffectedLink;
            productRule.CreateIgnoreFind = true;
            productRule.CanUpdate = CanUpdateProduct;
            Add(productRule);

            // Items carry the widest mapping, including twelve numbered parameters, and are the
            // only rule here with its own parent lookup for links (GetProductParentLink).
            GetObjectRule izdelieRule = new GetObjectRule("Izdelie");
            izdelieRule.PropRules.Add(new PropertyRule("Code", "Code"));
            izdelieRule.PropRules.Add(new PropertyRule("Article", "Article"));
            izdelieRule.PropRules.Add(new PropertyRule("Name", "Name"));
            izdelieRule.PropRules.Add(new PropertyRule("Description", "Description"));
            izdelieRule.PropRules.Add(new PropertyRule("NomerVersion", "NomerVersion"));
            izdelieRule.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            izdelieRule.PropRules.Add(new PropertyRule("KolvoEdIzm", "Ed_Izm", true));
            izdelieRule.PropRules.Add(new PropertyRule("SerialMode", "SerialMode", false));
            izdelieRule.PropRules.Add(new PropertyRule("MainIzdelie", "MainIzdelie", false));
            izdelieRule.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            izdelieRule.PropRules.Add(new PropertyRule("SpecCode", "SpecCode"));
            izdelieRule.PropRules.Add(new PropertyRule("Litera", "Litera"));
            izdelieRule.PropRules.Add(new PropertyRule("Cooperated", "Cooperated"));
            // MaterialGroup is written through SetMaterialGroup, the same setter the AllPocup rule
            // uses for its MaterialGroup property.
            izdelieRule.PropRules.Add(new PropertyRule("MaterialGroup", "MaterialGroup", false)
            {
                SetProperty = SetMaterialGroup
            });
            izdelieRule.PropRules.Add(new PropertyRule("Parameter1", "Parameter1", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter2", "Parameter2", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter3", "Parameter3", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter4", "Parameter4", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter5", "Parameter5", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter6", "Parameter6", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter7", "Parameter7", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter8", "Parameter8", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter9", "Parameter9", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter10", "Parameter10", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter11", "Parameter11", false));
            izdelieRule.PropRules.Add(new PropertyRule("Parameter12", "Parameter12", false));
            izdelieRule.PropRules.Add(new PropertyRule("ZagotOwner", "ZagotOwner"));
            izdelieRule.PropRules.Add(new PropertyRule("ZagotMarshrut", "ZagotMarshrut"));
            izdelieRule.PropRules.Add(new PropertyRule("FromSklad", "FromSklad"));
            izdelieRule.PropRules.Add(new PropertyRule("FromSklad", "FromSklad", true));
            izdelieRule.PropRules.Add(new PropertyRule("Position", "Position", true));
            izdelieRule.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            // Unlike orders and products, items get versions, and SetIzdelieVersion is attached as
            // the version hook.
            izdelieRule.CreateVersion = true;
            izdelieRule.CreateVersion1 = SetIzdelieVersion;
            izdelieRule.CreateLink = CreateIzdelieLink;
            izdelieRule.FindLink = FindIzdelieLink;
            izdelieRule.RemoveLink = RemoveLink;
            izdelieRule.RemoveLink1 = RemoveIzdelieLink1;
            izdelieRule.FindObject = FindIzdelie;
            izdelieRule.CreateIgnoreFind = true;
            izdelieRule.SetObject = SetIzdelieObject;
            izdelieRule.SetObject1 = SetIzdelieObject1;
            izdelieRule.GetParentForLink = GetProductParentLink;
            izdelieRule.RemoveNotAffectedLink = RemoveNotAffectedLink;
            izdelieRule.UpdateChapter = true;
            Add(izdelieRule);

            // Purchased parts map quantity and the operation reference through custom setters;
            // CheckLinks is switched off at the end of this block.
            GetObjectRule pocuplennieRule = new GetObjectRule("AllPocup");
            pocuplennieRule.PropRules.Add(new PropertyRule("Code", "Code"));
            pocuplennieRule.PropRules.Add(new PropertyRule("Name", "Name"));
            pocuplennieRule.PropRules.Add(new PropertyRule("NameEx", "NameEx"));
            pocuplennieRule.PropRules.Add(new PropertyRule("Article", "Article"));
            pocuplennieRule.PropRules.Add(new PropertyRule("Description", "Description"));
            pocuplennieRule.PropRules.Add(new PropertyRule("NomerVersion", "NomerVersion"));
            pocuplennieRule.PropRules.Add(new PropertyRule("Weight", "Weight"));
            pocuplennieRule.PropRules.Add(new PropertyRule("EdIzm", "Ed_Izm"));
            pocuplennieRule.PropRules.Add(new PropertyRule("SerialMode", "SerialMode", false));
            pocuplennieRule.PropRules.Add(new PropertyRule("KolvoEdIzm", "Ed_Izm", true));
            pocuplennieRule.PropRules.Add(new PropertyRule("KolvoDopZagot", "KolvoDopZagot", true));
            pocuplennieRule.PropRules.Add(new PropertyRule("Pripusk", "Pripusk", true));
            pocuplennieRule.PropRules.Add(new PropertyRule("PripuskL", "PripuskL", true));
            pocuplennieRule.PropRules.Add(new PropertyRule("KoefRaskroi", "KoefRaskroi", true));
            pocuplennieRule.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            // Kolvo is written by SetPocupKolvo.
            pocuplennieRule.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true)
            {
                SetProperty = SetPocupKolvo
            });
            pocuplennieRule.PropRules.Add(new PropertyRule("Position", "Position", true));

            pocuplennieRule.PropRules.Add(new PropertyRule("MainMaterial", "MainMaterial", true));
            // Oper is written by SetPocupOper.
            pocuplennieRule.PropRules.Add(new PropertyRule("Oper", "Oper", true)
            {
                SetProperty = SetPocupOper
            });

            pocuplennieRule.PropRules.Add(new PropertyRule("MaterialGroup", "MaterialGroup", false)
            {
                SetProperty = SetMaterialGroup
            });
            pocuplennieRule.SetObject1 = SetPocupObject1;
            pocuplennieRule.CreateVersion = false;
            pocuplennieRule.UpdateChapter = true;
            pocuplennieRule.CreateLink = CreatePocupLink;
            pocuplennieRule.RemoveLink = RemoveLink;
            pocuplennieRule.CheckLinks = false;
            pocuplennieRule.RemoveNotAffectedLink = RemoveNotAffectedLink;
            Add(pocuplennieRule);

            // Both document rules have a finder and NotNeedSetObject as their NeedSetObject hook,
            // so the object itself is never rewritten; only lookup matters.
            GetObjectRule kz = new GetObjectRule("Doc_KZ");
            kz.FindObject = FindKZ;
            kz.CreateVersion = false;
            kz.NeedSetObject = NotNeedSetObject;
            Add(kz);

            GetObjectRule kzRow = new GetObjectRule("Doc_KZ_Row");
            kzRow.FindObject = FindKZRow;
            kzRow.CreateVersion = false;
            kzRow.NeedSetObject = NotNeedSetObject;
            Add(kzRow);

            // Tools are versioned and linked through CreateToolLink; no FindObject hook is set.
            GetObjectRule toolRule = new GetObjectRule("Tool");
            toolRule.PropRules.Add(new PropertyRule("Code", "Code"));
            toolRule.PropRules.Add(new PropertyRule("Name", "Name"));
            toolRule.PropRules.Add(new PropertyRule("Kolvo", "Kolvo", true));
            toolRule.CreateVersion = true;
            toolRule.CreateLink = CreateToolLink;
            toolRule.RemoveLink = RemoveLink;
            Add(toolRule);

            // PropFindKeys is cleared, and FindOper is attached further down as the finder.
            GetObjectRule operRule = new GetObjectRule("Oper");
            operRule.PropFindKeys = null;

            // The OperType rule only looks up through FindOperType and does not update existing
            // objects (UpdateExisted is false).
            GetObjectRule opertypeRule = new GetObjectRule("OperType");
            opertypeRule.CreateVersion = false;
            opertypeRule.SetObjectTime = false;
            opertypeRule.FindObject = FindOperType;
            opertypeRule.UpdateExisted = false;
            opertypeRule.CreateIgnoreFind = true;
            opertypeRule.CheckLinks = false;

            // The Name of the operation type is read from the OperType field and resolved through
            // the nested opertypeRule.
            PropertyRule typeRule = new PropertyRule("Name", "OperType");
            typeRule.ObjectRule = opertypeRule;
            opertypeRule.PropRules.Add(new PropertyRule("Name", "Name"));

            // The Izdelie reference of an operation is written by SetIzdelieToOper.
            PropertyRule izdelieRefRule = new PropertyRule("Izdelie", "Izdelie");
            izdelieRefRule.SetProperty = SetIzdelieToOper;
            operRule.SetObject1 = SetOperObject;

            operRule.PropRules.Add(new PropertyRule("IsStoron", "IsStoron")
            {
                SetProperty = SetIsStoronOper
            });

            operRule.PropRules.Add(typeRule);

            operRule.PropRules.Add(new PropertyRule("Razryd", "Razryd"));
            operRule.PropRules.Add(new PropertyRule("CodeGARVAREN", "CodeGARVAREN"));
            operRule.PropRules.Add(new PropertyRule("Code", "Code"));
            operRule.PropRules.Add(new PropertyRule("NomerOper", "NomerOper"));
            operRule.PropRules.Add(new PropertyRule("Comment", "Comment"));
            operRule.PropRules.Add(new PropertyRule("BarCodeEx", "BarCodeEx"));
            operRule.PropRules.Add(izdelieRefRule);
            operRule.CreateVersion = false;
            // CanCreateOper decides whether a new operation may be created under the given parent
            // row.
            operRule.CanCreate = CanCreateOper;
            operRule.SetObjectTime = false;
            operRule.SetObject = SetOper;
            operRule.FindObject = FindOper;
            operRule.CreateIgnoreFind = true;
            operRule.CreateLink = CreateOperLink;
            operRule.FindLink = FindOperLink;
            operRule.RemoveLink = RemoveOperLink;
            operRule.RemoveLink1 = RemoveOperLink1;
            Add(operRule);

            // Workplaces are gated by CanCreateRabMesto; CreateRabMestoLink returns false and
            // NotNeedSetObject is their NeedSetObject hook.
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
            Add(rabMesto);
        }

        /// <summary>
        /// Read-only access to the script field; this class has no setter for it.
        /// </summary>
        IScript2 UpdateScript
        {
            get { return updateScript; }
        }

        /// <summary>
        /// Product updates are allowed only when the parent row belongs to the Zakaz chapter; under
        /// any other parent type the result is false.
        /// </summary>
        private bool CanUpdateProduct(Row parent, Row row, DObject obj)
        {
            return parent.ChapterElement.Type == "Zakaz";
        }

        /// <summary>
        /// Returns false for the link cases checked below and null for the rest, which leaves the
        /// decision to the caller. The checks run in order, and the first one that returns wins.
        /// </summary>
        private bool? RemoveNotAffectedLink(Link lnk, DObject obj)
        {
            // For operation links the row stored under the TechProcess tag decides: a link whose
            // child's TechProcess value equals that row's ObjectId returns null, and any other
            // returns false. Without the tag, control falls through to the remaining checks.
            if (lnk.ChildChapter.Type == "Oper")
            {
                Row curTech = obj.GetTag("TechProcess") as Row;
                if (curTech != null)
                {
                    // Example: tag row ObjectId 42; a child linked to TechProcess 42 returns null,
                    // and one linked to 17 returns false.
                    if ((lnk.ChildRow as IElementWithProperties).GetLinkValue("TechProcess") == curTech.ObjectId)
                        return null;
                    else
                        return false;
                }
            }
            //Если встретились в одном заказе подзаказ и сборочная единица то не удаяем податалонную единицу
            if (lnk.ChildChapter.Type == "SubZakaz")
            {
                // Only shared SubZakaz rows fall through to the later checks; non-shared ones
                // return false at once.
                if (!lnk.ChildRow.FlagExist(ObjectFlags.Share))
                    return false;
            }
            // TechProcess and Specification children always return false.
            if (lnk.ChildChapter.Type == "TechProcess")
            {
                return false;
            }
            if (lnk.ChildChapter.Type == "Specification")
            {
                return false;
            }
            // Under an order, the UpdateIzdelie value of the incoming object decides: when it
            // converts to true the link returns false.
            if (lnk.ParentChapter.Type == "Zakaz")
            {
                //Если смотрим связи в заказе, то не надо их убивать
                bool UpdateIzdelie = Convert.ToBoolean(obj.GetValue("UpdateIzdelie"));
                if (UpdateIzdelie)
                    return false;
            }
            // Anything not matched above returns null.
            return null;
        }

        /// <summary>
        /// Returns false only when CreateTPNotZakaz is false and the parent row's ParentObjId is 0.
        /// Example: with the flag false and ParentObjId 0 the result is false; with ParentObjId 15
        /// it is true.
        /// </summary>
        private bool CanCreateOper(Row parent, Row row, DObject obj)
        {//Если родительская TP не привязана к сборочной единице(в заказе) то игоронировать создание операции
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return false;
            
            return true;
        }

        /// <summary>
        /// Applies the same ParentObjId check as CanCreateOper and also requires a Name.
        /// </summary>
        private bool CanCreateRabMesto(Row parent, Row row, DObject obj)
        {//Если роительская TP не привязана к сборочной единице(в заказе) то игоронировать создание рабочего места
            if (!CreateTPNotZakaz && parent.ParentObjId == 0)
                return false;

            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));
            // A null, empty or whitespace-only Name (for example "  ") blocks creation, because
            // Convert.ToString turns a null value into an empty string before this check.
            if (string.IsNullOrWhiteSpace(name))
                return false;

            return true;
        }
        /// <summary>
        /// Always false; it is the NeedSetObject hook for Doc_KZ, Doc_KZ_Row and RabMesto.
        /// </summary>
        private bool NotNeedSetObject(ObjectBase parentObject, ObjectBase obj, DObject c1obj)
        {
            return false;
        }

        /// <summary>
        /// Returns false and adds nothing to the link list.
        /// </summary>
        public bool CreateRabMestoLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return false;
        }

        /// <summary>
        /// IsStoron is taken from the incoming object, but an operation with no RabMesto child is
        /// forced to true.
        /// </summary>
        public void SetIsStoronOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            bool isStoron = Convert.ToBoolean(obj.GetValue("IsStoron"));
            // Example: IsStoron false and no child whose ObjectType is RabMesto gives true; with
            // one such child the false value is kept.
            if (DObject.FindByValue(obj.Childs, "ObjectType", "RabMesto").Count == 0)
            {
                isStoron = true;
            }

            SetProperty(row, "IsStoron", isStoron, false);
        }
     }
}
