/*
 * Decides whether a document is imported from 1C and adjusts parent links for item and order rows
 * during that import. CanImport checks the active part and the file type on the top parent.
 * GetProductParentLink moves an item's parent from an order to the order's first linked product.
 * The other methods set parents or collect order rows.
 */
using System;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Database.Service.Import;
using Calculation.Service;
using Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Either FileType or FileType1 equal to "1C" is enough.
            if (Part.ActivePart.Id == SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "1C" || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "1C"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public ObjectBase GetProductParentLink(DObject currentC1Obj, ObjectBase parent, ObjectBase child)
        {
            // Both arguments must be Rows whose chapter is a BaseChapter.
            if (((child as Row).ChapterElement as BaseChapter).Type == "Izdelie")
            {
                // A ParentObjId of zero leaves parent unchanged.
                if (child.ParentObjId != 0)
                {
                    if (((parent as Row).ChapterElement as BaseChapter).Type == "Zakaz")
                    {
                        ObjectBaseList izdels = ((parent as Row).Links.FindChapterLinks("Product").ToObjectsList());
                        parent = izdels.First;

                    }
                }
            }

            return parent;
        }
        public void SetProductObject(Row parentRow, Row row, DObject obj)
        {
            if ((parentRow.ChapterElement as BaseChapter).Type == "Zakaz")
                row.ParentObject = parentRow;
        }
        public void SetIzdelieCloneObject(Row parent, Row row, Row clone, DObject obj)
        {
            // The clone gets the same parent as parent.
            clone.ParentObjId = parent.ParentObjId;
        }


        public void BeforeSetZakazObject(Row parentRow, Row row, DObject obj)
        {
            IERPConnector connector = ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;

            // Each order row is added once, matched by ObjectId.
            if (zakazs.FindByObjectId(row.ObjectId) == null)
                zakazs.Add(row);
        }
    }
}
