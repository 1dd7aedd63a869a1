/*
 * Looks up existing database rows that an imported object corresponds to: Izdelie, Product and
 * SubZakaz rows. Each finder runs a single parameterised query, scoped to a parent object id
 * derived from parentRow. Each reads identifying fields from the imported object and prefers Code,
 * falling back to a name or description where it has one. Each returns the first loaded row as
 * Row.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Interfaces;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Импорт данных из ТП в ПП
    /// </summary>
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        private Row FindIzdelie(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            var code = Convert.ToString(obj.GetValue("Code"));
            var descr = Convert.ToString(obj.GetValue("Description"));

            // Only the presence of PrSetAsParent matters, not its value; without it the search
            // scope stays 0.
            var setAsParent = obj.GetValue("PrSetAsParent") != null;

            int parentObjId = 0;

            if (setAsParent)
            {
                parentObjId = parentRow.ParentObjId;

                // Under a Zakaz the row itself is the scope, e.g. a Zakaz row with Id 12 searches
                // Izdelie with ParentObjId 12 rather than its own ParentObjId.
                if ((parentRow as Row).ChapterElement.Type == "Zakaz") 
                    parentObjId = parentRow.Id;
            }

            var parentObjId2 = parentObjId;

            Row izdelie = null;

            // Code has priority; Description is tried only when Code is null or blank, and with
            // both blank no query runs and null is returned.
            if (code != null && !code.Trim().Equals(string.Empty))
            {
                izdelie = Query.Create($"SELECT * FROM Izdelie WHERE ParentObjId = ? AND Code = ?", ObjectType.Unknown, parentObjId2, code).LoadRows().First as Row;
            }
            else
            {
                if (descr != null && !descr.Trim().Equals(string.Empty))
                    izdelie = Query.Create($"SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.Unknown, parentObjId2, descr).LoadRows().First as Row;
            }

            // Misses are reported only for a non-zero scope under a Zakaz; other misses return
            // null without output.
            if (izdelie == null && parentObjId2 != 0)
            {
                if ((parentRow as Row).ChapterElement.Type == "Zakaz")
                {
                    API.PrintOutput(new ImportEvent($"Изделие '{descr}' не найдено в составе заказа {parentRow.Caption}", EventResult.Bad));
                }
            }

            return izdelie;
        }

        private Row FindProduct(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string code = Convert.ToString(obj.GetValue("Code"));
            string name = Convert.ToString(obj.GetValue("Name"));

            // Scope is the parent's own parent when set: a parent with Id 7 and ParentObjId 3
            // searches under 3, one with ParentObjId 0 searches under 7.
            int parentObjId = parentRow.Id;

            if (parentRow.ParentObjId != 0)
                parentObjId = parentRow.ParentObjId;

            Row product = null;

            // Name is used only when Code equals string.Empty exactly; a whitespace-only code
            // still queries by Code.
            if (code != string.Empty)
                product = Query.Create($"SELECT * FROM Product WHERE Code = ? AND ParentObjId = ?", ObjectType.Unknown, code, parentObjId).LoadRows().First as Row;
            else
                product = Query.Create($"SELECT * FROM Product WHERE Name = ? AND ParentObjId = ?", ObjectType.Unknown, name, parentObjId).LoadRows().First as Row;

            return product;
        }

        private Row FindSubZakaz(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            // The object's Code is matched against the SubZakaz Name column, scoped directly under
            // parentRow.Id.
            string name = System.Convert.ToString(obj.GetValue("Code"));

            return Query.Create($"SELECT * FROM SubZakaz WHERE Name = ? AND ParentObjId = ?", ObjectType.Unknown, name, parentRow.Id).LoadRows().First as Row;
        }
    }
}
