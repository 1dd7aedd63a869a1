/*
 * Finds or creates a document row in the "Doc_KZ" chapter for an imported object, keyed by the
 * object's Code. When no row has that DocNumber, it fills a new one from the object's Date and
 * order code. It then links the rows for the order and for the sub-order, product and item under
 * that order, and saves the new row. The method returns the newly created row, or null when a row
 * with that number already exists.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Service;
using Calculation.Database.Service.Import;
using INTF = Calculation.Interfaces;
using Controls;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {

        private Calculation.Database.Row FindKZ(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            Row ret = null;
            Calculation.Database.ChapterElement chapterSD = Calculation.Database.Part.GetChapter("Doc_KZ") as Calculation.Database.ChapterElement;
            string kzKod = Convert.ToString(obj.GetValue("Code"));
            dynamic dObj = obj;
            ret = chapterSD.GetBaseRow("DocNumber", kzKod) as Row;
            // Only a missing document is built. An existing row with this number makes the method
            // return null instead of that row.
            if (ret == null)
            {
                ret = chapterSD.CreateObject() as Row;
                dynamic dRet = ret;
                dRet.DocNumber = kzKod;
                dRet.CreationDate = dObj.Date;

                string zakazCode = dObj.Zakaz;
                // A non-null RealZakaz overrides Zakaz as the order code used for the lookup.
                if (dObj.RealZakaz != null)
                    zakazCode = dObj.RealZakaz;

                Row RowZakaz = (Calculation.Database.Part.GetChapter("Zakaz") as Calculation.Database.ChapterElement).GetBaseRow("Code",
                    zakazCode) as Row;

                Row rowSubZakaz = null;
                Row rowProduct = null;
                Row rowIzdelie = null;
                // Without a matching order, the sub-order, product and item links stay null,
                // because all three queries filter by the order's Id.
                if (RowZakaz != null)
                {
                Query query = Query.Create("SELECT * FROM SubZakaz WHERE Name = ? AND ParentObjId = ?", default(ObjectType),
                    Convert.ToString(dObj.PodZakaz), RowZakaz.Id);
                // Takes the first loaded row, so the first of several matches wins.
                rowSubZakaz = query.LoadRows().First as Row;

                string productCode = Convert.ToString(dObj.Product);
                query = Query.Create("SELECT * FROM Product WHERE Code = ? AND ParentObjId = ?", default(ObjectType),
                    productCode, RowZakaz.Id);
                rowProduct = query.LoadRows().First as Row;

                string pf = Convert.ToString(dObj.PF);
                rowIzdelie = Query.Create("SELECT * FROM Izdelie WHERE Code = ? AND ParentObjId = ?", default(ObjectType),
                    pf, RowZakaz.Id).LoadRows().First as Row;
                }

                dRet.Zakaz = RowZakaz;
                dRet.SubZakaz = rowSubZakaz;
                dRet.Product = rowProduct;
                dRet.Izdelie = rowIzdelie;

                // The row is created only after all four references are assigned.
                ret.Create(true);
                return ret;
            }
            return null;
        }


    }
}
