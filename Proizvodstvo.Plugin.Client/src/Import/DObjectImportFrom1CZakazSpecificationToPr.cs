/*
 * Imports the objects of an order-specification file into the production part, choosing a target
 * chapter from each object's ObjectType and creating or updating the matching row. CanImport
 * accepts an object only when the production part is active and the file type of its top parent
 * matches. CreateObject picks the chapter, runs the BeforeCreateObject and AfterCreateObject
 * script hooks, and otherwise hands the object to one of three setter methods. SetZakaz and
 * SetProduct reuse a row found by code or create a new one, then write Code and Name and save it.
 * SetZakazIzdelie instead attaches an existing item to the parent row through a product.
 */
using System;
using Service;
using Calculation.Service;
using Calculation.Database;
using Calculation.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class DObjectImportFrom1CZakazSpecificationToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Both file-type values are read from the top parent, so every nested object gets the
            // same answer as its root; the second check uses a different field and a different
            // value.
            return
                Part.ActivePart.Id == SystemConsts.ProizvodstvoPart &&
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "1CZakazSpecification" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "1CSpecification");
        }

        protected override bool FindOnlyByCode
        {
            get
            {
                // Returning true makes the base importer match existing rows by code alone.
                return true;
            }
        }

        protected override Row CreateObject(Row parentRow, DObject obj)
        {
            Row row = null;
            string objtype = (string)obj.GetValue("ObjectType");
            BaseChapter ch = null;
            switch (objtype)
            {
                case "Zakaz":
                    var zakazch = Part.GetChapter("Zakaz");
                    ch = zakazch;
                    break;
                case "Product":
                    var productch = Part.GetChapter("Product");
                    ch = productch;
                    break;
                case "Izdelie":
                    var izdch = Part.GetChapter("Izdelie");
                    ch = izdch;
                    break;
            }

            // Any ObjectType other than the three handled ones leaves no chapter, so the object is
            // skipped with null before either script hook runs.
            if (ch == null)
                return null;

            // A Row returned by the BeforeCreateObject script replaces the built-in creation
            // entirely.
            row = CADScript.ExecuteMethod("BeforeCreateObject", GetFileType(obj), obj) as Row;
            if (row == null)
            {
                switch (objtype)
                {
                    case "Izdelie":
                        row = SetZakazIzdelie(parentRow, obj, ch, objtype);
                        break;
                    case "Zakaz":
                        row = SetZakaz(parentRow, obj, ch, objtype);
                        break;
                    case "Product":
                        row = SetProduct(parentRow, obj, ch, objtype);
                        break;
                }
            }
            // AfterCreateObject runs whenever a chapter was found, and its result replaces row; a
            // result that is not a Row becomes null through the cast.
            row = CADScript.ExecuteMethod("AfterCreateObject", GetFileType(obj), obj, row) as Row;
            return row;
        }

        public override void Import(Task task, Row row, DObject obj)
        {
            base.Import(task, row, obj);
        }

        public Row SetZakazIzdelie(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row row = null;

            Row izd = FindIzdelie(parentRow, obj, ch, objtype);
            string code = Convert.ToString(obj.GetValue("Code"));
            string name = Convert.ToString(obj.GetValue("Description"));
            string vin = Convert.ToString(obj.GetValue("Article"));

            if (izd != null)
            {
                // Looks through the parent's own links for a child whose ParentIzdelie link points
                // at the found item, so an item that is already attached is reused rather than
                // added a second time.
                var product = ((dynamic)parentRow.OwnLinks.Find(x => ((dynamic)x).ChildRow.GetLinkValue("ParentIzdelie") == izd.ObjectId))?.ChildRow as Row;
                if (product == null)
                {
                    var helper = new PrHelper();
                    product = helper.AddIzdelieToProduct(parentRow, izd);
                }
                product.SaveAll();
                row = product;
            }
            else
            {
                // When no item is found, only a warning naming the code is printed and null is
                // returned, so nothing is created.
                API.PrintWarning(string.Format("Не найдено изделие {0}", code), "", null);
            }
            return row;
        }

        public Row SetZakaz(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row row = null;
            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));

            Row zakaz = null;
            if (!String.IsNullOrEmpty(code))
            {
                // The lookup passes 0 as ParentObjId, so orders are matched only among rows with
                // that parent id; an empty code skips the lookup and always creates a new order.
                zakaz = Query.Create("SELECT * FROM Zakaz WHERE ParentObjId = ? AND Code = ?", default(ObjectType), 0, code).LoadRows().First as Row;
            }
            if (zakaz != null)
            {
                // A found order is marked ready and moved to the chosen chapter before its values
                // are overwritten.
                zakaz.SetFlag(ObjectFlags.ready);
                zakaz.Chapter = ch;
            }
            else
            {
                zakaz = ch.CreateObject() as Row;
                zakaz.SetFlag(ObjectFlags.ready);
            }

            SetValue(zakaz, "Code", code);
            SetValue(zakaz, "Name", name);

            zakaz.Save(false);

            row = zakaz;
            return row;
        }

        public Row SetProduct(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row row = null;
            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));

            Row product = null;
            if (!String.IsNullOrEmpty(code))
            {
                // Products are matched by code within parentRow, so the same code under two
                // different parents gives two separate products.
                product = Query.Create("SELECT * FROM Product WHERE ParentObjId = ? AND Code = ?", default(ObjectType), parentRow.Id, code).LoadRows().First as Row;
            }
            if (product != null)
            {
                product.SetFlag(ObjectFlags.ready);
                product.Chapter = ch;
            }
            else
            {
                product = ch.CreateObject() as Row;
                product.SetFlag(ObjectFlags.ready);
            }

            // The parent is set for found and new products alike, which reattaches a found product
            // to parentRow.
            product.ParentObject = parentRow;

            SetValue(product, "Code", code);
            SetValue(product, "Name", name);

            product.Save(false);
            row = product;
            return row;
        }
    }
}
