/*
 * Decides, link by link, whether an import from 1C into the production database should drop an
 * existing link, create a new one or reuse one already present. The choice rests on the chapter
 * type (Izdelie, AllPocup, Zakaz, SubZakaz, Product, Oper) and on whether the row and its parent
 * row carry a nonzero ParentObjId. Each public Create* predicate returns true when no matching
 * link exists yet, and a private Find* counterpart returns the existing link of that chapter for
 * the row. Many lookups skip links flagged LinkFlagsTemp.Removed. These are not all pure checks:
 * RemoveLink can delete a child row, and CreateIzdelieLink can tag the object.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using DevExpress.XtraBars;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {       
        public bool RemoveProductLink(Link lnk, DObject obj)
        {
            // ObjectType is read through dynamic, so it is bound at run time and a parent without
            // that member throws instead of returning false.
            if (((dynamic)obj.Parent).ObjectType == "SubZakaz")
                return false;

            // Only Izdelie or AllPocup child rows with no ParentObjId are removed; every other
            // link is kept.
            if ((lnk.ChildChapter.Type == "Izdelie" || lnk.ChildChapter.Type == "AllPocup") && lnk.ChildRow.ParentObjId == 0)            
                return true;            
            return false;
        }

        public bool RemoveLink(Link lnk, DObject obj)
        {
            // A link whose two ends both have ParentObjId 0 and whose child is Izdelie or AllPocup
            // is dropped before the technology check is consulted.
            if ((lnk.ChildChapter.Type == "Izdelie" || lnk.ChildChapter.Type == "AllPocup") && lnk.Row.ParentObjId == 0 && 
                lnk.ChildRow.ParentObjId == 0)
                return true;

            // If no object in the parent chain carries HasTechObjects, or its value is false, the
            // link is kept.
            var isTech = obj.FindValueInParents("HasTechObjects");
            if (isTech != null)
            {
                bool hasTech = Convert.ToBoolean(isTech.GetValue("HasTechObjects"));
                if (hasTech)
                {
                    // With technology objects, a link is kept when either end belongs to a parent
                    // object; otherwise an operation child row is deleted right here, so a true
                    // result already carries a side effect on the data.
                    if (lnk.ChildRow.ParentObjId != 0 || lnk.Row.ParentObjId != 0)
                    {
                        return false;
                    }
                    if (lnk.ChildChapter.IsSubchapterOf("Oper"))
                    {
                        lnk.ChildRow.Delete();
                        return true;
                    }
                }
            }

            return false;
        }

        private bool CanSetZakazProperty(Row parentRow, Row row, Link lnk, DObject obj)
        {
            // Rows from an object whose FileType1 is "GARVAREN" never receive order properties; a
            // missing FileType1 allows them.
            if (obj.GetValue("FileType1") != null)
            {
                var fileType = Convert.ToString(obj.GetValue("FileType1"));
                if (fileType == "GARVAREN")
                    return false;
            }
            return true;
        }

        public bool CreateZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // Doc_KZ objects never get order links.
            if (((dynamic)obj).ObjectType == "Doc_KZ")
                return false;

            if (row.ChapterElement.Type == "Izdelie")
            {                
                // An Izdelie row with a parent object gets no link under a Zakaz parent; elsewhere
                // it gets one only when no Izdelie link points at its ProductId, and this count
                // includes links flagged Removed.
                if (row.ParentObjId != 0)
                {
                    if (parent.ChapterElement.Type == "Zakaz")
                    {
                        return false;
                    }
                    return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId).Count == 0;
                }
                else
                {
                    // A top-level Izdelie row gets a link only when its parent row is top-level
                    // too.
                    if (parent.ParentObjId != 0)
                        return false;
                    return true;
                }
            }
            // SubZakaz and Product rows are keyed by ObjectId, and only non-Removed links block
            // creation; any other chapter type always gets a link.
            if (row.ChapterElement.Type == "SubZakaz")
            {
                return links.FindChapterLinks("SubZakaz").FindByChildRowId(row.ObjectId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).Count == 0;
            }
            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).Count == 0;
            }            

            return true;
        }

        private Link FindZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {            
            // Follows the SubZakaz and Product cases of CreateZakazLink and returns the first
            // non-Removed link or null; other row types yield null.
            if (row.ChapterElement.Type == "SubZakaz")
            {
                return links.FindChapterLinks("SubZakaz").FindByChildRowId(row.ObjectId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).
                    FirstOrDefault() as Link;
            }
            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).
                    FirstOrDefault() as Link;
            }            
            return null;
        }

        public bool CreateSubZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // Counts every Product link for the row's ObjectId, Removed ones included, whatever
            // the row's chapter type is.
            return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).Count == 0;
        }

        private Link FindSubZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // Only Product rows are looked up, and the first link is taken without the Removed
            // filter.
            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).First as Link;
            }
            return null;
        }

        public bool CreateProductLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // Uses the same rule as the Izdelie branch of CreateZakazLink, but Removed links are
            // skipped. For example, a row with ParentObjId 7 whose only Izdelie link for its
            // ProductId is flagged Removed gets a new link.
            if (row.ParentObjId != 0)
            {
                return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).Count == 0;
            }
            else
            {
                if (parent.ParentObjId != 0)
                    return false;
                return true;
            }
        }

        private Link FindProductLink(Row parent, Row row, DObject obj, LinkList links)
        {            
            // Looks up Izdelie links by ObjectId, whereas CreateProductLink checks by ProductId.
            if (row.ChapterElement.Type == "Izdelie")
            {
                return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ObjectId).FindAll(
                    x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).
                    FirstOrDefault() as Link;
            }
            return null;
        }

        public bool CreateIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // For Oper objects, a row with a parent object gets a link only when no Oper link
            // exists for its ProductId, with Removed links counted; a top-level row always gets
            // one.
            if (((dynamic)obj).ObjectType == "Oper")
            {                
                if (row.ParentObjId != 0)
                {
                    return links.FindChapterLinks("Oper").FindByChildRowId(row.ProductId).Count == 0;
                }
                return true;
            }
            else
            {
                if (row.ParentObjId != 0)
                {
                    return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId).FindAll(
                        x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).Count == 0;
                }
                else
                {
                    if (parent.ParentObjId == 0)
                        return true;
                    
                    // Reaching this point means parent.ParentObjId is nonzero, so an Izdelie row
                    // yields false.
                    if (row.ChapterElement.Type == "Izdelie")
                        return parent.ParentObjId == 0;

                    if (row.ChapterElement.Type == "AllPocup")
                    {
                        // Oper is read first, and a null or empty value falls back to NomerOper;
                        // when both are empty, the tag is left unset.
                        var operCode = Convert.ToString(obj.GetValue("Oper"));
                        if (string.IsNullOrEmpty(operCode))
                            operCode = Convert.ToString(obj.GetValue("NomerOper"));
                        
                        if (!string.IsNullOrEmpty(operCode))
                        {
                            // Matching tries CodeGARVAREN first and NomerOper second; the matched
                            // operation row is kept as the object's "Oper" tag for later steps.
                            var oprLink= links.FindChapterLinks("Oper").FindByProperty("CodeGARVAREN", operCode).First as Link;
                            if (oprLink == null)
                                oprLink = links.FindChapterLinks("Oper").FindByProperty("NomerOper", operCode).First as Link;

                            if (oprLink != null)
                                obj.SetTag("Oper", oprLink.ChildRow);
                        }
                        
                        // The tag is set whether or not a link is then created. Creation depends
                        // only on the absence of a non-Removed AllPocup link for the ProductId.
                        return links.FindChapterLinks(
                                "AllPocup").FindByChildRowId(
                                    row.ProductId).FindAll(
                                        x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).Count == 0;
                    }
                    return true;                    
                }
            }
        }

        private Link FindIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // The link chapter is the row's own chapter type. AllPocup rows are matched by
            // ProductId and all others by ObjectId, with Removed links skipped in both cases.
            if (row.ChapterElement.Type == "AllPocup")
                return
                    links.FindChapterLinks((row.ChapterElement as Chapter).Type).FindByChildRowId(
                        row.ProductId).FindAll(
                            x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).
                    FirstOrDefault() as Link;
            return
                links.FindChapterLinks((row.ChapterElement as Chapter).Type).FindByChildRowId(
                    row.ObjectId).FindAll(
                        x => !((x as Link).FlagExist(LinkFlagsTemp.Removed))).
                FirstOrDefault() as Link;            
        }
    }
}
