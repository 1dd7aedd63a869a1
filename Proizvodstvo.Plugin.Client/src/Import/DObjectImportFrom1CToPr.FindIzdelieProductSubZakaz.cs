/*
 * Looks up existing database rows that match an object coming from 1C under a given parent, one
 * method each for the Izdelie, Product and SubZakaz tables. Each method reads identifying values
 * from the DObject with GetValue, works out a parent id, runs a parameterized query and returns a
 * single Row or null. FindIzdelie also chooses between several matches and reports a warning when
 * an item is missing from an order.
 */
using System;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Interfaces;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Обмен объектом информации по изделиям и заказам производства из 1С
    /// </summary>
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        /// <summary>
        /// Поиск родственных изделий 1с в Pr
        /// </summary>
        /// <param name="obj">Объект 1С</param>
        /// <param name="parentRow">Родитель в Pr</param>
        /// <returns>Изделие в Pr</returns>
        private Row FindIzdelie(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string code = Convert.ToString(obj.GetValue("Code"));
            string Name = Convert.ToString(obj.GetValue("Description"));
            // Only the presence of PrSetAsParent matters here; any non-null value marks the object
            // as a spec root.
            bool isSpecRoot = (obj.GetValue("PrSetAsParent") != null);

            // A parentId of 0 means the object is not a spec root, so the search covers rows whose
            // ParentObjId is 0.
            int parentId = 0;
            if (isSpecRoot)
            {
                // A spec root normally attaches to the parent's own parent, but directly to the
                // parent when that is a Zakaz: a Zakaz row with Id 42 gives 42, while any other
                // row gives its ParentObjId.
                parentId = parentRow.ParentObjId;
                if ((parentRow as Row).ChapterElement.Type == "Zakaz")
                    parentId = parentRow.Id;
            }

            Row result = null;
            ObjectBaseList izdelieList = null;
            // A non-blank code takes precedence, and the description is used only when the code is
            // blank; when both are blank, the list stays null and the method returns null.
            if (code != null && code.Trim() != string.Empty)
                izdelieList = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Code = ?", ObjectType.DBObject, parentId, code).LoadRows();
            else
            {
                if (Name != null && Name.Trim() != string.Empty)
                    izdelieList = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.DBObject, parentId, Name).LoadRows();
            }
            if (izdelieList != null && izdelieList.Count > 0)
            {
                // Of several matches, the one with Actual version wins, otherwise the first row
                // returned.
                result = izdelieList.Find(x => (x as ObjectBase).Version == VersionType.Actual) as Row;
                if (result == null)
                    result = izdelieList.First as Row;
            }

            // The warning is written only when the lookup ran under a real parent that is a Zakaz.
            if (result == null && parentId != 0)
            {
                if (((parentRow as Row).ChapterElement).Type == "Zakaz")
                {
                    API.PrintOutput(new ImportEvent($"Изделие '{Name}' не найдено в составе заказа {parentRow.Caption}", EventResult.Warning));
                }
            }
            return result;
        }

        /// <summary>
        /// Поиск родственных изделий 1с в Pr
        /// </summary>
        /// <param name="obj">Объект 1С</param>
        /// <param name="parentRow">Родитель в Pr</param>
        /// <returns>Изделие в Pr</returns>
        private Row FindProduct(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string code = Convert.ToString(obj.GetValue("Code"));
            string Name = Convert.ToString(obj.GetValue("Name"));
            // The lookup uses the parent's parent when there is one: Id 10 with ParentObjId 3
            // searches under 3.
            int parentId = parentRow.Id;
            if (parentRow.ParentObjId != 0)
                parentId = parentRow.ParentObjId;

            Row result = null;
            // Convert.ToString turns a missing code into an empty string, which routes to the Name
            // lookup; a whitespace-only code still uses the Code query.
            if (code != string.Empty)
                result = Query.Create("SELECT * FROM Product WHERE Code = ? AND ParentObjId = ?", ObjectType.DBObject, code, parentId).LoadRows().First as Row;
            else
                result = Query.Create("SELECT * FROM Product WHERE Name = ? AND ParentObjId = ?", ObjectType.DBObject, Name, parentId).LoadRows().First as Row;
            return result;
        }

        /// <summary>
        /// Поиск родственных подзаказов 1с в Pr
        /// </summary>
        /// <param name="obj">Объект 1С</param>
        /// <param name="parentRow">Родитель в Pr</param>
        /// <returns>Изделие в Pr</returns>
        private Row FindSubZakaz(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            string code = Convert.ToString(obj.GetValue("Code"));

            // The 1C code is compared with the Name column, under parentRow itself rather than its
            // parent.
            var result = Query.Create("SELECT * FROM SubZakaz WHERE Name = ? AND ParentObjId = ?",
                                                                                ObjectType.DBObject, code, parentRow.Id).LoadRows().First as Row;
            return result;
        }
    }
}
