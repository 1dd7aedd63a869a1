/*
 * Finds the row under a new parent that corresponds to a source row during cloning. The base
 * lookup runs first, and only when it returns null does a fallback, chosen by the source row's
 * chapter element type, search the new parent's chapter links. Any row found is flagged
 * EnforceClone before it is returned.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class TPHelper
    {
        private partial class TPCloneHelper : CloneHelper
        {
            protected override Row FindClonedRow(Row newParentRow, Row row, Link link, ref bool handled)
            {
                // The base result wins; the type-specific searches below run only when it is null.
                Row newrow = base.FindClonedRow(newParentRow, row, link, ref handled);
                if (newrow == null)
                {
                    if (row.ChapterElement.Type == "TechMarshrut")
                    {
                        if (updateMode)
                        {
                            // Returns before the EnforceClone flag at the end is set, and only
                            // while updateMode is on.
                            return updatedTm;
                        }
                    }
                    if (row.ChapterElement.Type == "Oper")
                    {

                        // The first match is by code, e.g. source Id 42 gives "ID.42".
                        string code = "ID." + row.Id.ToString();

                        ObjectBaseList oblChapterList = newParentRow.OwnLinks.FindChapterLinks("Oper").ToObjectsList();
                        Row newRow = oblChapterList.Find(x => ((dynamic)x).Code == code) as Row;

                        if (newRow == null)
                            newRow = oblChapterList.Find(x => ((dynamic)x).OperType == ((dynamic)row).OperType && ((dynamic)x).NomerOper == ((dynamic)row).NomerOper && ((dynamic)x).TechProcess.GetLinkValue("ParentTechProcess") == ((dynamic)row).TechProcess.ObjectId) as Row;

                        newrow = newRow;
                    }
                    if (row.ChapterElement.Type == "RabMestoNorma")
                    {
                        ObjectBaseList oblChapterList = newParentRow.OwnLinks.FindChapterLinks("RabMestoNorma").ToObjectsList();
                        // Either a RabMestoPlan equal to the source RabMesto or the same ItemIndex
                        // is enough; plain RabMesto equality is tried only after that.
                        Row newRow = oblChapterList.Find(x => ((dynamic)x).RabMestoPlan == ((dynamic)row).RabMesto || ((dynamic)x).ItemIndex == ((dynamic)row).ItemIndex) as Row;

                        if (newRow == null)
                        {
                            newRow = oblChapterList.Find(x => ((dynamic)x).RabMesto == ((dynamic)row).RabMesto) as Row;
                        }

                        newrow = newRow;
                    }
                    if (row.ChapterElement.Type == "TechProcess")
                    {
                        // A matching row is recognized by a back-link holding the source ObjectId:
                        // ParentTechProcess here, ParentPerehod and Prototype below.
                        Row newRow = newParentRow.OwnLinks.FindChapterLinks("TechProcess").ToObjectsList().Find(x => (x as IElementWithProperties).GetLinkValue("ParentTechProcess") == row.ObjectId) as Row;
                        newrow = newRow;
                    }
                    if (row.ChapterElement.Type == "Perehod")
                    {
                        Row newRow = newParentRow.OwnLinks.FindChapterLinks("Perehod").ToObjectsList().Find(x => (x as IElementWithProperties).GetLinkValue("ParentPerehod") == row.ObjectId) as Row;
                        newrow = newRow;
                    }
                    if (row.ChapterElement.Type == "Zagotovka")
                    {
                        Row newRow = newParentRow.OwnLinks.FindChapterLinks("Zagotovka").ToObjectsList().Find(x => (x as IElementWithProperties).GetLinkValue("Prototype") == row.ObjectId) as Row;
                        newrow = newRow;
                    }
                }
                // With no match, null is returned and nothing is flagged.
                if (newrow != null)
                    newrow.SetFlag(ObjectFlagsTemp.EnforceClone);
                return newrow;
            }
        }
    }
}
