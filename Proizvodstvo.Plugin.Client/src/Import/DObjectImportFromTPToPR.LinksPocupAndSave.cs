/*
 * Decides, for the rows and links met while importing objects, whether a link is removed, whether
 * a new link is created and which existing link is reused, and sets properties on rows and links.
 * Most Create predicates return true only when the chapter for the row's type holds no matching
 * link, keyed by ProductId or ObjectId. The matching Find methods return the first non-deleted
 * link of that kind. CreateIzdelieLink and CreatePocupLink store an operation row as the "Oper"
 * tag on the object, and SetPocupOper reads it, so a create check must run before that setter.
 * AfterSave passes zakazs.Clone() to PrTask.ConfigureZakazs when the option is on, and both save
 * hooks then call Reset.
 */
namespace Proizvodstvo.Plugin.Client.Import
{
    using System;
    using System.Linq;
    using Calculation.Database;
    using Calculation.Database.Service.Import;
    using Calculation.Service;

    public partial class DObjectImportFromTPToPR : DObjectImportBase
    {
        /// <summary>
        /// Never removes a link when the object's parent has ObjectType "SubZakaz". Otherwise it
        /// removes a link into an Izdelie or AllPocup chapter only when the child row's ParentObjId
        /// is 0.
        /// </summary>
        public bool RemoveProductLink(Link lnk, DObject obj)
        {
            if (((dynamic)obj.Parent).ObjectType == "SubZakaz")
                return false;

            if ((lnk.ChildChapter.Type == "Izdelie" || lnk.ChildChapter.Type == "AllPocup") && lnk.ChildRow.ParentObjId == 0)
                return true;

            return false;
        }

        /// <summary>
        /// The first rule needs ParentObjId 0 on both ends of the link. Under an ancestor with
        /// HasTechObjects, a link is kept when either end has a nonzero ParentObjId, and only links
        /// into an Oper subchapter are removed.
        /// </summary>
        public bool RemoveLink(Link lnk, DObject obj)
        {
            if ((lnk.ChildChapter.Type == "Izdelie" || lnk.ChildChapter.Type == "AllPocup") && lnk.Row.ParentObjId == 0 && lnk.ChildRow.ParentObjId == 0)
                return true;

            if (obj.FindValueInParents("HasTechObjects") != null)
            {
                if (lnk.ChildRow.ParentObjId != 0 || lnk.Row.ParentObjId != 0)
                {
                    return false;
                }

                if (lnk.ChildChapter.IsSubchapterOf("Oper"))
                {
                    // Deletes the child operation row itself, not just the link, before reporting
                    // the link as removed.
                    lnk.ChildRow.Delete();
                    return true;
                }
            }

            return false;
        }

        private bool CanSetZakazProperty(Row parentRow, Row row, Link lnk, DObject obj)
        {
            // Order properties are skipped for objects whose FileType1 is "GARVAREN".
            if (obj.GetValue("FileType1") != null && Convert.ToString(obj.GetValue("FileType1")) == "GARVAREN")
                return false;

            return true;
        }

        /// <summary>
        /// Doc_KZ objects never get a link. An Izdelie row with a nonzero ParentObjId under a Zakaz
        /// parent gets none. Under any other parent it gets one only when the Izdelie chapter has
        /// no link for its ProductId, counting deleted ones too. Unrecognised types return true.
        /// </summary>
        public bool CreateZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (((dynamic)obj).ObjectType == "Doc_KZ")
                return false;

            if (row.ChapterElement.Type == "Izdelie")
            {
                if (row.ParentObjId != 0)
                {
                    if (parent.ChapterElement.Type == "Zakaz")
                    {
                        return false;
                    }

                    return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId).Count == 0;
                }

                // An Izdelie row with ParentObjId 0 is linked only when its parent also has
                // ParentObjId 0.
                return parent.ParentObjId == 0;
            }

            if (row.ChapterElement.Type == "SubZakaz")
            {
                // Links flagged Deleted are ignored, so a row whose only link was marked deleted
                // gets a new one.
                return links.FindChapterLinks("SubZakaz").FindByChildRowId(row.ObjectId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).Count == 0;
            }

            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).Count == 0;
            }

            return true;
        }

        /// <summary>
        /// Mirrors the SubZakaz and Product branches of CreateZakazLink. It returns the first
        /// non-deleted link for the row's ObjectId, or null for other types or when nothing
        /// matches.
        /// </summary>
        private Link FindZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "SubZakaz")
            {
                return links.FindChapterLinks("SubZakaz").FindByChildRowId(row.ObjectId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).FirstOrDefault() as Link;
            }

            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).FirstOrDefault() as Link;
            }

            return null;
        }

        /// <summary>
        /// Counts every Product link for the ObjectId, whether or not it is flagged Deleted.
        /// </summary>
        public bool CreateSubZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).Count == 0;
        }

        private Link FindSubZakazLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Product")
            {
                return links.FindChapterLinks("Product").FindByChildRowId(row.ObjectId).First as Link;
            }

            return null;
        }

        /// <summary>
        /// With a nonzero ParentObjId, the check is for a non-deleted Izdelie link keyed by
        /// ProductId. With a zero ParentObjId, the result depends only on whether the parent's
        /// ParentObjId is 0.
        /// </summary>
        public bool CreateProductLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ParentObjId != 0)
            {
                return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).Count == 0;
            }

            return parent.ParentObjId == 0;
        }

        /// <summary>
        /// Looks up by ObjectId in the Izdelie chapter and returns null for rows of any other type.
        /// </summary>
        private Link FindProductLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "Izdelie")
            {
                return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ObjectId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).FirstOrDefault() as Link;
            }

            return null;
        }

        public bool CreateIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            // For Oper objects, deleted links still count as existing, unlike the Izdelie branch
            // below.
            if (((dynamic)obj).ObjectType == "Oper")
            {
                if (row.ParentObjId != 0)
                {
                    return links.FindChapterLinks("Oper").FindByChildRowId(row.ProductId).Count == 0;
                }

                return true;
            }

            if (row.ParentObjId != 0)
            {
                return links.FindChapterLinks("Izdelie").FindByChildRowId(row.ProductId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).Count == 0;
            }

            if (parent.ParentObjId == 0)
                return true;

            // Reaching this point means parent.ParentObjId is nonzero, so an Izdelie row yields
            // false here.
            if (row.ChapterElement.Type == "Izdelie")
                return parent.ParentObjId == 0;

            if (row.ChapterElement.Type == "AllPocup")
            {
                // NomerOper takes priority, and Oper is read only when NomerOper is null or empty.
                // The code is matched first against CodeGARVAREN and then against NomerOper on the Oper
                // links. On a match, the operation row is stored as the "Oper" tag, which
                // SetPocupOper reads later.
                string operCode = Convert.ToString(obj.GetValue("NomerOper"));
                if (string.IsNullOrEmpty(operCode))
                    operCode = Convert.ToString(obj.GetValue("Oper"));

                if (!string.IsNullOrEmpty(operCode))
                {
                    Link operLink = links.FindChapterLinks("Oper").FindByProperty("CodeGARVAREN", operCode).First as Link;
                    if (operLink == null)
                        operLink = links.FindChapterLinks("Oper").FindByProperty("NomerOper", operCode).First as Link;
                    if (operLink != null)
                        obj.SetTag("Oper", operLink.ChildRow);
                }

                // The "Oper" tag is set before this check, so it stays on the object even when no
                // new link is created.
                return links.FindChapterLinks("AllPocup").FindByChildRowId(row.ProductId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).Count == 0;
            }

            return true;
        }

        /// <summary>
        /// Searches the chapter named by the row's own type. AllPocup rows are matched by ProductId
        /// and all other rows by ObjectId, taking the first non-deleted link.
        /// </summary>
        private Link FindIzdelieLink(Row parent, Row row, DObject obj, LinkList links)
        {
            if (row.ChapterElement.Type == "AllPocup")
            {
                return links.FindChapterLinks(row.ChapterElement.Type).FindByChildRowId(row.ProductId)
                    .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).FirstOrDefault() as Link;
            }

            return links.FindChapterLinks(row.ChapterElement.Type).FindByChildRowId(row.ObjectId)
                .FindAll(x => !(x as Link).FlagExist(LinkFlagsTemp.Deleted)).FirstOrDefault() as Link;
        }

        /// <summary>
        /// Stores the row returned by FindMaterialGroup for the object as the row's MaterialGroup
        /// property.
        /// </summary>
        public void SetMaterialGroup(Row parentRow, Row row, Link lnk, DObject obj)
        {
            Row materialGroup = FindMaterialGroup(obj);
            base.SetProperty(row, "MaterialGroup", materialGroup, false);
        }

        /// <summary>
        /// Does nothing unless a create check has tagged the object with "Oper".
        /// </summary>
        public void SetPocupOper(Row parentRow, Row row, Link lnk, DObject obj)
        {
            if (obj.HasTag("Oper"))
            {
                Row oper = obj.GetTag("Oper") as Row;
                if (oper != null)
                {
                    ((dynamic)lnk).Oper = oper;
                }

                // Runs even when the tag is not a Row, in which case null is written as the link's
                // Oper property.
                base.SetProperty(lnk, "Oper", oper, false);
            }
        }

        /// <summary>
        /// Uses the same operation lookup as the AllPocup branch of CreateIzdelieLink, but always
        /// allows the link. Its only purpose here is to set the "Oper" tag.
        /// </summary>
        public bool CreatePocupLink(Row parent, Row row, DObject obj, LinkList links)
        {
            string operCode = Convert.ToString(obj.GetValue("NomerOper"));
            if (string.IsNullOrEmpty(operCode))
                operCode = Convert.ToString(obj.GetValue("Oper"));

            if (!string.IsNullOrEmpty(operCode))
            {
                // For example, with NomerOper empty and Oper "010", operCode becomes "010". An
                // Oper link with CodeGARVAREN "010" wins over one with NomerOper "010".
                Link operLink = links.FindChapterLinks("Oper").FindByProperty("CodeGARVAREN", operCode).First as Link;
                if (operLink == null)
                    operLink = links.FindChapterLinks("Oper").FindByProperty("NomerOper", operCode).First as Link;
                if (operLink != null)
                    obj.SetTag("Oper", operLink.ChildRow);
            }

            return true;
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Reset follows the base save preparation, so state left from an earlier import is
            // cleared before this save.
            Reset();
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Clone() is evaluated before Reset runs on the next line.
            if (zakazs.Count > 0 && ProizvodstvoPlugin.Instance.Options.ConfigureZakaz)
                PrTask.ConfigureZakazs(zakazs.Clone(), false, false);
            Reset();
        }
    }
}
