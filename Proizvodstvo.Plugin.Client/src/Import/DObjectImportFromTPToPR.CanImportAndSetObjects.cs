/*
 * Decides whether an object may be imported into the production part, and supplies hooks that
 * adjust rows while they are imported. Hooks can move a product row under its order's linked
 * product, give a clone its parent's parent id, collect each order once, and swap product
 * descriptions for mapped ones. The description map is loaded from the Descriptions table on first
 * use. Reset clears all these caches so the next import starts fresh.
 */
using System;
using System.IO;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Database.Service.Import;
using Calculation.Service;
using static Calculation.Database.Query;
using Service;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Either FileType or FileType1 on the top parent being "1C" is enough, but only while
            // the production part is active.
            if (Calculation.Database.Part.ActivePart.Id == SystemConsts.ProizvodstvoPart && 
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "1C" ||
                 Convert.ToString(obj.TopParent.GetValue("FileType1")) == "1C"))
            {
                return true;
            }
            return false;
        }

        public ObjectBase GetProductParentLink(DObject currentC1Obj, ObjectBase parent, ObjectBase child)
        {
            // Only an Izdelie child that already has a parent id is redirected; any other child
            // keeps the given parent.
            if ((child as Row).ChapterElement.Type == "Izdelie" && child.ParentObjId != 0)
            {
                if ((parent as Row).ChapterElement.Type == "Zakaz")
                {
                    // The first row reached through the order's Product chapter link replaces the
                    // order as the parent.
                    var product = (parent as Row).Links.FindChapterLinks("Product").ToObjectsList().First;
                    parent = product;
                }
            }
            return parent;
        }

        public void SetProductObject(Row parentRow, Row row, DObject obj)
        {
            if (parentRow.ChapterElement.Type == "Zakaz")
                row.ParentObject = parentRow;
        }

        public void SetIzdelieCloneObject(Row parent, Row row, Row clone, DObject obj)
        {
            // The clone gets the parent's own parent id, not the parent's id.
            clone.ParentObjId = parent.ParentObjId;
        }

        public void SetZakazObject(Row parentRow, Row row, DObject obj)
        {
            // Checking by ObjectId keeps an order from being added twice when it is met again.
            if (zakazs.FindByObjectId(row.ObjectId) == null)
                zakazs.Add(row);
        }

        public void SetSubZakazObject(Row parentRow, Row row, DObject obj)
        {
            row.ParentObject = parentRow;
        }

        //Для версионности. На данный момент тест
        public bool SetIzdelieVersion(Row parentRow, Row row, DObject obj)
        {
            return false;
        }

        private void Reset()
        {
            materialGroupDict.Clear();
            // Setting this to null, not clearing it, makes SetIzdelieObject1 query Descriptions
            // again.
            izdDescriptions = null;
            izdelia.Clear();
            operTypesDict.Clear();
            rabMestoDict.Clear();
            zakazs.Clear();
        }

        public void SetIzdelieObject1(Row parentRow, Row row, DObject obj)
        {
            if(izdDescriptions == null)
            {
                // get descriptions table from plugin table
                izdDescriptions = new Dictionary<string, string>();
                var rows = Query.Create("SELECT * FROM Descriptions").LoadRows();
                foreach (Row desc in rows)
                {
                    // If two rows share a C1Description, the later one wins.
                    izdDescriptions[(string)desc["C1Description"]] = (string)desc["GARVARENDescription"];
                }
            }

            string description = (row as dynamic).Description;
            // The null check is needed because ContainsKey throws on a null key; descriptions with
            // no mapping stay unchanged.
            if (description != null && izdDescriptions.ContainsKey(description))
            {
                (row as dynamic).Description = izdDescriptions[(row as dynamic).Description];
            }
        }
    }
}
