/*
 * Imports order specifications into the production part. The handler accepts an object only when
 * its root carries the "GARVARENZakazSpecification" tag. For each object whose ObjectType is
 * "Zakaz" or "Izdelie", CreateObject picks the matching chapter. It then lets the CAD script hook
 * "BeforeCreateObject" supply a row, and otherwise falls back to SetZakaz or SetZakazIzdelie. The
 * result always passes through "AfterCreateObject". Orders are found by code or created, and
 * existing products are linked to the parent order with their quantity.
 */
using System;
using System.Linq;
using Calculation.Service;
using Calculation.Database;
using Calculation.Forms.Import;
using Calculation.Forms;
using System.IO;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Import handler for documents tagged "GARVARENZakazSpecification"; creates or finds orders (Zakaz)
    /// and links products (Izdelie) to them.
    /// </summary>
    public class DObjectImportFromGARVARENZakazSpecificationToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Applies only inside the production part, and only when the root object's FileType or
            // FileType1 is "GARVARENZakazSpecification".
            bool result = Part.ActivePart.Id == global::Service.SystemConsts.ProizvodstvoPart &&
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "GARVARENZakazSpecification" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "GARVARENZakazSpecification");
            return result;
        }

        protected override bool FindOnlyByCode
        {
            get
            {
                return false;
            }
        }

        protected override Row CreateObject(Row parentRow, DObject obj)
        {
            Row row = null;

            string objType = (string)obj.GetValue("ObjectType");

            BaseChapter ch = null;

            // Only "Zakaz" and "Izdelie" map to a chapter; any other ObjectType leaves ch null, so
            // the object is skipped before either script hook runs.
            switch (objType)
            {
                case "Zakaz":
                    ch = Part.GetChapter("Zakaz");
                    break;
                case "Izdelie":
                    ch = Part.GetChapter("Izdelie");
                    break;
            }
               
            if (ch == null)
                return null;

            // A Row returned by the script replaces the built-in creation; anything else becomes
            // null through the "as" cast and the fallback below runs.
            row = CADScript.ExecuteMethod("BeforeCreateObject", GetFileType(obj), obj) as Row;
            if (row == null)
            {
                switch (objType)
                {
                    case "Izdelie":
                        row = SetZakazIzdelie(parentRow, obj, ch, objType);
                        break;
                    case "Zakaz":
                        row = SetZakaz(parentRow, obj, ch, objType);
                        break;
                }
            }
            
            // The hook's return value becomes the result, so a hook that returns null or a non-Row
            // discards the row built above.
            row = CADScript.ExecuteMethod("AfterCreateObject", GetFileType(obj), obj, row) as Row;
            return row;
        }
        public override void Import(Task task, Row row, DObject obj)
        {
            base.Import(task, row, obj);
        }
        public Row SetZakazIzdelie(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row result = null;
            // The product must already exist; nothing is created here, and when it is not found
            // only a warning with the code is printed and null is returned.
            Row izdelieRow = FindIzdelie(parentRow, obj, ch, objtype);
            string code = Convert.ToString(obj.GetValue("Code"));
            string name = Convert.ToString(obj.GetValue("Description"));
            string desig = Convert.ToString(obj.GetValue("Article"));
            // A missing Kolvo value converts to 0, while a non-numeric string throws.
            int kolvo = Convert.ToInt32(obj.GetValue("Kolvo"));
            if (izdelieRow != null)
            {
                PrHelper prHelper = new PrHelper();
                // The call is resolved at runtime on the order row's actual type.
                Link link = ((dynamic)parentRow).FindProductIzdelie(izdelieRow);
                if (link == null)
                {
                    // When no link exists, a link row is built and added to the order's own links
                    // only if not already there, with a provisional Kolvo of 1, then looked up
                    // again.
                    Row link_row = prHelper.AddIzdelieToZakaz(parentRow, izdelieRow, null);
                    if (link_row != null && !parentRow.OwnLinks.ToObjectsList().Contains(link_row))
                    {
                        dynamic newlink = parentRow.AddLink(link_row);
                        newlink.Kolvo = 1;
                        newlink.Save();
                    }
                    link = ((dynamic)parentRow).FindProductIzdelie(izdelieRow);
                }
                else
                {
                    prHelper.UpdateIzdelie(parentRow, link.ChildRow as Row, izdelieRow, true);
                }

                ((dynamic)link).Kolvo = kolvo;
                (link.Row as Row).SaveAll();
                // In both branches the quantity from Kolvo overwrites the link's value, for
                // example 1 becomes 5, and the returned row is the link's child row rather than
                // izdelieRow.
                result = link.ChildRow as Row;
            }
            else
            {
                API.PrintWarning(String.Format("Не найдено изделие {0}", code), "", null);
            }
            return result;
        }

        public Row SetZakaz(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row result = null;
            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));
            Row row = null;
            // A null or empty code skips the lookup, so a new order is always created.
            if (!String.IsNullOrEmpty(code))
            {
                // The lookup is limited to orders whose ParentObjId is 0, that is, ones with no
                // parent object.
                row = Query.Create("SELECT * FROM Zakaz WHERE ParentObjId = ? AND Code = ?", 
                    ObjectType.Object, 0, code).LoadRows().First as Row;
            }
            if (row != null)
            {
                // A found order is flagged as a sync source and moved into the chosen chapter, the
                // same as a newly created one would be.
                row.SetFlag(ObjectFlags.SynchSource);
                row.Chapter = ch;
            }
            else
            {
                row = ch.CreateObject() as Row;
                row.SetFlag(ObjectFlags.SynchSource);
            }
            SetValue(row, "Code", code);
            SetValue(row, "Name", name);
            row.Save(false);
            result = row;
            return result;
        }

        /// <summary>
        /// Follows the same find-or-create pattern as SetZakaz, but searches within parentRow's
        /// children and sets parentRow as the parent on both paths.
        /// </summary>
        public Row SetProduct(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row result = null;
            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));
            Row row = null;
            if (!String.IsNullOrEmpty(code))
            {
                row = Query.Create("SELECT * FROM Product WHERE ParentObjId = ? AND Code = ?",
                    ObjectType.Object, parentRow.Id, code).LoadRows().First as Row;
            }
            if (row != null)
            {
                row.SetFlag(ObjectFlags.SynchSource);
                row.Chapter = ch;
            }
            else
            {
                row = ch.CreateObject() as Row;
                row.SetFlag(ObjectFlags.SynchSource);
            }
            row.ParentObject = parentRow;
            SetValue(row, "Code", code);
            SetValue(row, "Name", name);
            row.Save(false);
            result = row;
            return result;
        }
    }
}
