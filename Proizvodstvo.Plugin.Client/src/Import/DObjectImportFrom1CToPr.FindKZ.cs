/*
 * Imports a source document into the Doc_KZ chapter. FindKZ searches that chapter for a row whose
 * DocNumber equals the source object's Code. Only when no such row exists does it create one. It
 * fills the new row's number and date and links it to the order, sub-order, product and item rows
 * found under that order from the source fields.
 */
using System;
using System.Linq.Expressions;
using System.IO;
using OfficeOpenXml.Style;

using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Database.Service.Import;
using Calculation.Service;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using OfficeOpenXml;
using DevExpress.XtraPrinting.Preview;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraTreeList.Columns;
namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        private Row FindKZ(DObject obj, ObjectBase parentRow, LinkList parentLinks)
        {
            Row res = null;

            ChapterElement ch = Part.GetChapter("Doc_KZ") as ChapterElement;

            string code = Convert.ToString(obj.GetValue("Code"));

            string docNumber = Convert.ToString(obj.GetValue("Code"));

            dynamic dynObj = obj;

            // When a row with this number already exists, creation is skipped and the method
            // returns null, so callers get a row back only when it was newly created.
            res = ch.GetBaseRow("DocNumber", docNumber) as Row;
            
            if (res == null)
            {
                res = CreateObject(ch);

                dynamic dynRes = res;

                dynRes.DocNumber = docNumber;

                dynRes.CreationDate = dynObj.Date;

                // RealZakaz, when non-null, overrides Zakaz as the order code; for example, Zakaz
                // "A" with RealZakaz "B" looks up order "B".
                string zakaz = dynObj.Zakaz;
                if (dynObj.RealZakaz != null)
                    zakaz = dynObj.RealZakaz;

                ChapterElement chZakaz = Part.GetChapter("Zakaz") as ChapterElement;

                Row rowZakaz = chZakaz.GetBaseRow("Code", zakaz) as Row;

                Query q = Query.Create(
                    "SELECT * FROM SubZakaz WHERE Name = ? AND ParentObjId = ?",
                    ObjectType.NO,
                    Convert.ToString(dynObj.PodZakaz),
                    rowZakaz?.Id
                    );

                // Each child lookup is filtered by the order's Id; if no order matches, the query
                // is built but not loaded, and the link stays null.
                Row rowSubZakaz = rowZakaz != null ? q.LoadRows().First as Row : null;


                string nomenc = Convert.ToString(dynObj.Product);

                q = Query.Create(
                    "SELECT * FROM Product WHERE Code = ? AND ParentObjId = ?",
                    ObjectType.NO,
                    nomenc,
                    rowZakaz?.Id
                    );

                Row rowProduct = rowZakaz != null ? q.LoadRows().First as Row : null;

                string izdelie = Convert.ToString(dynObj.PF);

                q = Query.Create(
                    "SELECT * FROM Izdelie WHERE Code = ? AND ParentObjId = ?",
                    ObjectType.NO,
                    izdelie,
                    rowZakaz?.Id
                    );

                Row rowIzdelie = rowZakaz != null ? q.LoadRows().First as Row : null;

                dynRes.Zakaz = rowZakaz;
                dynRes.SubZakaz = rowSubZakaz;
                dynRes.Product = rowProduct;
                dynRes.Izdelie = rowIzdelie;

                // Create runs only after every field and link is assigned, so the new row is
                // created with its references already set.
                res.Create(true);

                return res;
            }

            return null;
        }
      }
}
