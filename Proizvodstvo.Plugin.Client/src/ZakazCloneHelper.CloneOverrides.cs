/*
 * Customises cloning of rows and links. Before a row or link is cloned, the matching configuration
 * row or link found by FindConfigRow or FindConfigLink pushes its differing property values onto
 * the original, so the clone inherits them. During cloning, link creation under nested "Izdelie"
 * rows is suppressed unless UpdateChilds is set. After a row is cloned, its untouched child links
 * are marked temporarily deleted. Added and cloned links are tagged TempInserted and
 * fNormirovanie. Cloned "Izdelie" rows remember their source and are gathered in allizdelie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Клон конфигурационных данных
    /// </summary>
    public partial class ZakazCloneHelper : CloneHelper
    {
        /// <summary>
        /// Overload taking the link as well: the configuration row wins, and only when none is
        /// found does the configuration link supply values, first for the link itself and then for
        /// the old child through the config link's child row.
        /// </summary>
        protected void BeforeCloneRow(Link oldLink, Row oldChild)
        {
                
            var row = FindConfigRow(oldChild);
            if (row != null)
            {
                // The found object is read through a dynamic Row member, resolved only at run
                // time.
                CopyDifferentProperties(((dynamic)row).Row, oldChild);
            }
            else
            {
                //если нет строки в конфигурации, проверим ссвязь
                Link clink = FindConfigLink(oldLink);
                if (clink != null)
                {
                    CopyDifferentProperties(clink, oldLink);
                    CopyDifferentProperties(clink.ChildRow as IElementWithProperties, oldChild);
                }
            }
         }

        protected override void BeforeCloneRow(Row oldChild)
        {
            var row = FindConfigRow(oldChild);
            if (row != null)
            {
                CopyDifferentProperties(((dynamic)row).Row, oldChild);
            }
            // Base cloning runs after the copy, so it sees the configuration values already
            // applied to oldChild.
            base.BeforeCloneRow(oldChild);
        }

        protected override ObjectBase CreateFullClone(Row mainRow, Link oldLink, Row newParentRow, Row childRow, out bool isNew,
            bool createLinks, bool createProps, bool createChildRows, bool ignoreParent, bool clone)
        {
            // The row being judged is childRow, or the old link's child when childRow is null.
            Row parent = childRow;
            if (parent == null)
                parent = oldLink.ChildRow as Row;
            // Example: with UpdateChilds false, a nested Izdelie that is not ParentIzdelie is
            // cloned without its links, while ParentIzdelie itself keeps createLinks as passed.
            if (!UpdateChilds && parent.ChapterElement.Type == "Izdelie" && parent != ParentIzdelie)
            {
                createLinks = false;
            }
            return base.CreateFullClone(mainRow, oldLink, newParentRow, childRow, out isNew, createLinks, createProps, createChildRows, ignoreParent, clone);
        }

        protected override void AfterCloneRow(Row oldChild, Row newChild)
        {
            if (newChild.ChapterElement.Type == "Izdelie")
            {
                ((dynamic)newChild).ParentIzdelie = oldChild;
                // Duplicates are skipped, and the clone made from ParentIzdelie itself is never
                // collected.
                if (!allizdelie.Contains(newChild) && (oldChild != ParentIzdelie))
                    allizdelie.Add(newChild);
            }
            // Only rows attached to a parent object go through the flag pass below.
            if (newChild.ParentObject != null)
            {
                newChild.SetFlag(ObjectFlags.AllreadyExamined);
                newChild.SetFlag(ObjectFlags.Visible);
                bool enter = true;
                // Same UpdateChilds rule as CreateFullClone, but compared against UpdatingIzdelie.
                if (!UpdateChilds && newChild.ChapterElement.Type == "Izdelie" && newChild != UpdatingIzdelie)
                {
                    enter = false;
                }
                if (enter)
                {
                    //проверим наличие прекрепленных детей, которых нет в дереве
                    LinkList l1 = new LinkList(newChild.OwnLinks);
                    foreach (Link childlink in l1)
                    {
                        if (childlink.ChildRow.Chapter.IChapter.Type == "IzdPartia" || childlink.ChildRow.Chapter.IChapter.Type=="OperTime")
                        {
                            //для партийности не делаем, так как она создается сама.  Для плана ставится от трудоемкости в планировании позже.
                            continue;
                        }
                        // Only links that are not new, not changed and not reparented are
                        // candidates for temporary deletion.
                        if (!childlink.IsNew && !childlink.IsChanged && !childlink.FlagExist(LinkFlagsTemp.SetNewParent))
                        {
                            // A child with no parent object only loses its link; the row itself is
                            // not marked Deleted. In imported mode only fNormirovanie links are
                            // marked.
                            if (childlink.ChildRow.ParentObjId == 0)
                            {
                                if (!ImportedIzdelie || childlink.FlagExist(LinkFlags.fNormirovanie))
                                    childlink.SetFlag(LinkFlags.TempDeleted);
                            }
                            else
                            {
                                // A child already temp-deleted is left alone. In imported mode the
                                // link and row are marked only for fNormirovanie links or visible
                                // children.
                                if (!childlink.ChildRow.FlagExist(ObjectFlagsTemp.TempDeleted))
                                    if (!ImportedIzdelie || childlink.FlagExist(LinkFlags.fNormirovanie) || childlink.ChildRow.FlagExist(ObjectFlags.Visible))
                                    {
                                        childlink.SetFlag(LinkFlags.TempDeleted);
                                        childlink.ChildRow.SetFlag(ObjectFlags.Deleted);
                                    }
                            }
                        }
                        // A temp-deleted child row always ends with its link and row restored,
                        // whatever the branch above did.
                        if (childlink.ChildRow.FlagExist(ObjectFlagsTemp.TempDeleted))
                        {
                            childlink.ResetFlag(LinkFlags.TempDeleted);
                            childlink.ChildRow.ResetFlag(ObjectFlags.Deleted);
                        }
                        //поиск второго уровня временных связей
                        if (childlink.FlagExist(LinkFlagsTemp.SetNewParent))
                        {
                            // A reparented link never leaves the pass with TempDeleted.
                            childlink.ResetFlag(LinkFlags.TempDeleted);
                        }
                        if (childlink.ChildRow.FlagExist(ObjectFlagsTemp.TempDeleted))
                        {
                            childlink.ResetFlag(LinkFlags.TempDeleted);
                            childlink.ChildRow.ResetFlag(ObjectFlags.Deleted);
                        }

                        // For RabMestoNorma children that end up Deleted, the link is removed from
                        // newChild and the row is registered through AddDeleted.
                        if (childlink.ChildChapter.Type == "RabMestoNorma")
                        {
                            if (childlink.ChildRow.FlagExist(ObjectFlags.Deleted))
                            {
                                newChild.RemoveLink(childlink);
                                newChild.AddDeleted(childlink.ChildRow);
                            }
                        }
                    }
                }
            }
            base.AfterCloneRow(oldChild, newChild);
        }

        protected override void AddLink(Row row, Link link)
        {
            // Both AddLink overloads tag the new link after the base call, marking it as inserted
            // by this clone.
            base.AddLink(row, link);
            link.SetFlag(LinkFlags.TempInserted);
            link.SetFlag(LinkFlags.fNormirovanie);
        }

        protected override Link AddLink(Row row, Row childRow)
        {
            var l = base.AddLink(row, childRow);
            l.SetFlag(LinkFlags.TempInserted);
            l.SetFlag(LinkFlags.fNormirovanie);
            return l;
        }

        /// <summary>
        /// Plain values are compared with Object.Equals and IMultiValue values are skipped. Link
        /// properties are compared by Guid and written through SetDBValue. Only keys whose values
        /// actually differ are written and flagged Edited. Example: source X=5 with dest X=5
        /// changes nothing; with dest X=4, X becomes 5 and is flagged.
        /// </summary>
        public void CopyDifferentProperties(IElementWithProperties source, IElementWithProperties dest)
        {
            var prop = source.GetProperties();
            foreach (KeyValuePair<string, object> p in prop)
            {
                if (!(p.Value is IMultiValue) && !Object.Equals(p.Value, dest[p.Key]))
                {
                    var val = p.Value;
                    dest[p.Key] = val;
                    dest.SetPropertyFlag(p.Key, PropertyFlags.Edited);
                }
            }
            var cprop = source.GetLinkProperties();
            foreach (KeyValuePair<string, Guid> p in cprop)
            {
                Guid destid = dest.GetLinkValue(p.Key);
                if (p.Value != destid)
                {
                    dest.SetDBValue(p.Key, p.Value);
                    dest.SetPropertyFlag(p.Key, PropertyFlags.Edited);
                }
            }

        }
        protected override void BeforeCloneLink(Link oldLink)
        {
            // A null oldLink skips the configuration lookup.
            if (oldLink != null)
            {
                Link clink = FindConfigLink(oldLink);
                if (clink != null)
                {
                    CopyDifferentProperties(clink, oldLink);
                }                    
            }
        }


        protected override void AfterCloneLink(Link oldLink, Link newLink)
        {
            // Outside imported mode, cloned links get the same tags as links added by AddLink.
            if (!ImportedIzdelie)
            {
                newLink.SetFlag(LinkFlags.TempInserted);
                newLink.SetFlag(LinkFlags.fNormirovanie);
            }
            // For Izdelie and AllPocup children, IzdelieLink on the new link points to the old
            // link's ObjectId, set only when an old link exists.
            if (newLink.ChildChapter.Type == "Izdelie")
            {
                if (oldLink != null)
                    newLink.SetLinkValue("IzdelieLink", oldLink.ObjectId);
            }
            if (newLink.ChildChapter.Type == "AllPocup")
            {
                if (oldLink != null)
                    newLink.SetLinkValue("IzdelieLink", oldLink.ObjectId);
            }
        }

       
    }
}
