/*
 * Pastes operation rows and copies, versions or refreshes technological route rows by running the
 * base CloneHelper through two subclasses that decide, per property and per child row, what gets
 * copied. Each public method builds a helper, calls CreateClone, then adjusts the result: it
 * clears BarCode or NomerVersion and attaches the route to its product with SetTechMarshrut.
 * TPCloneHelper keeps state across one clone pass. The route row seen during the pass decides how
 * later product rows are mapped, and updateMode switches from producing a new route to refreshing
 * an existing one.
 */
using System;
using System.Windows.Forms;

using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class TPHelper
    {
        /// <summary>
        /// Only an "Oper" row pasted onto a "TechProcess" row yields a new operation; every other
        /// pairing returns null and nothing is cloned.
        /// </summary>
        public Row PasteObject(Row obj, Row destination)
        {
            if (obj.ChapterElement.Type == "Oper")
            {
                if (destination.ChapterElement.Type != "TechProcess")
                    return null;
                return CreateOper(obj);
            }
            return null;
        }

        /// <summary>
        /// The clone drops its TechProcess link and its transitions' ParentPerehod links, is placed
        /// in the part's "Oper" chapter, and gets an empty BarCode so it does not share the
        /// prototype's code.
        /// </summary>
        public Row CreateOper(Row operPrototype)
        {
            OperCloneHelper helper = new OperCloneHelper();
            Row res = helper.CreateClone(operPrototype);
            res.Chapter = operPrototype.Part.FindChapter("Oper");
            ((dynamic)res).BarCode = "";
            return res;
        }

        private class OperCloneHelper : CloneHelper
        {
            /// <summary>
            /// Returning false skips copying that property, leaving the owner back-references unset
            /// so the clone can be attached to a new owner.
            /// </summary>
            public override bool CreatePropertyClone(Row newChild, Row oldChild, string propertyName, object propValue)
            {
                if (oldChild.ChapterElement.Type == "Oper")
                {
                    if (propertyName == "TechProcess")
                        return false;
                }
                if (oldChild.ChapterElement.Type == "Perehod")
                {
                    if (propertyName == "ParentPerehod")
                        return false;
                }
                return base.CreatePropertyClone(newChild, oldChild, propertyName, propValue);
            }
        }

        /// <summary>
        /// A null version object makes CustomCreateClone produce a plain clone of the route rather
        /// than a version; the copy is given to izdelie only when one is passed.
        /// </summary>
        public Row CreateTechMarshrutCopy(Row tm, Row izdelie)
        {
            TPCloneHelper helper = new TPCloneHelper(izdelie, null);
            Row newTm = helper.CreateClone(tm);
            ((dynamic)newTm).NomerVersion = "";
            if (izdelie != null)
                ((dynamic)izdelie).SetTechMarshrut(newTm);
            return newTm;
        }

        /// <summary>
        /// tm is the version source: the result's route row comes from tm.CreateVersion(), while
        /// the rest of the structure is cloned from prototype, or from tm itself when prototype is
        /// null.
        /// </summary>
        public Row CreateTechMarshrutVersion(Row tm, Row prototype, Row izdelie)
        {
            TPCloneHelper helper = new TPCloneHelper(izdelie, tm);
            if (prototype == null)
                prototype = tm;
            Row newTm = helper.CreateClone(prototype);
            ((dynamic)newTm).NomerVersion = "";
            ((dynamic)izdelie).SetTechMarshrut(newTm);
            return newTm;
        }

        /// <summary>
        /// Each route is rebuilt from the prototype in update mode, keeping its own product; an
        /// exception is printed for that route and the loop continues, and the same list is
        /// returned.
        /// </summary>
        public ObjectBaseList UpdateTechMarshrutsFromPrototype(ObjectBaseList objs, Row prototype, bool save = true)
        {
            foreach (Row tm in objs)
            {
                // A route is checked in afterwards only if this method checked it out and save is
                // true, so routes the caller already had checked out stay checked out.
                bool checkedOutHere = tm.CanCheckOut();
                if (checkedOutHere)
                    tm.CheckOut();
                try
                {
                    Row izdelie = ((dynamic)tm).Izdelie;
                    // Izdelie is made read-only for the clone and reassigned from the saved value
                    // afterwards, keeping the route bound to its original product.
                    tm.SetPropertyFlag("Izdelie", PropertyFlags.Readonly);
                    TPCloneHelper helper = new TPCloneHelper(izdelie, tm, true);
                    Row newTm = helper.CreateClone(prototype);
                    ((dynamic)tm).Izdelie = izdelie;
                    if (save)
                        newTm.SaveAll();
                }
                catch (Exception exc)
                {
                    API.PrintError(exc.Message, "Обновление ТП", tm.ObjectId);
                }
                finally
                {
                    if (checkedOutHere & save)
                        tm.CheckIn(true);
                }
            }
            return objs;
        }

        private partial class TPCloneHelper : CloneHelper
        {
            /// <summary>
            /// prototypeTm records the last TechMarshrut row met in the pass so later Izdelie
            /// children can be compared with that route's product.
            /// </summary>
            private Row izdelie = null;
            private Row newVersionObject = null;
            private Row newTm = null;
            private Row prototypeTm = null;
            private Row updatedTm = null;
            private bool updateMode = false;

            public TPCloneHelper(Row izdelie, Row newVersionObject)
            {
                this.izdelie = izdelie;
                this.newVersionObject = newVersionObject;
            }

            public TPCloneHelper(Row izdelie, Row updatedTm, bool update)
            {
                this.izdelie = izdelie;
                this.updatedTm = updatedTm;
                this.updateMode = update;
            }

            /// <summary>
            /// Prototype links of routes and blanks, and back-references from operations,
            /// transitions and processes to their owners, are not copied.
            /// </summary>
            public override bool CreatePropertyClone(Row newChild, Row oldChild, string propertyName, object propValue)
            {
                if (oldChild.ChapterElement.Type == "TechMarshrut")
                {
                    if (propertyName == "Prototype")
                        return false;
                }
                if (oldChild.ChapterElement.Type == "Zagotovka")
                {
                    if (propertyName == "Prototype")
                        return false;
                }
                if (oldChild.ChapterElement.Type == "Oper")
                {
                    if (propertyName == "TechProcess")
                        return false;
                }
                if (oldChild.ChapterElement.Type == "Perehod")
                {
                    if (propertyName == "ParentPerehod")
                        return false;
                }
                if (oldChild.ChapterElement.Type == "TechProcess")
                {
                    if (propertyName == "TechMarshrut")
                        return false;
                    if (propertyName == "ParentTechProcess")
                        return false;
                }
                return base.CreatePropertyClone(newChild, oldChild, propertyName, propValue);
            }

            protected override bool CustomCreateClone(Row mainRow, Link oldLink, Row newParentRow, Row childRow, out Row newChild)
            {
                // Outside update mode the route row becomes either a plain clone or a version of
                // newVersionObject flagged UpdateTable; in update mode this branch only records
                // prototypeTm and falls through to the base.
                if (childRow.ChapterElement.Type == "TechMarshrut")
                {
                    prototypeTm = childRow;
                    if (!updateMode)
                    {
                        if (newVersionObject == null)
                            newChild = CreateClone(childRow);
                        else
                        {
                            newChild = newVersionObject.CreateVersion() as Row;
                            newChild.SetFlag(ObjectFlagsTemp.UpdateTable);
                        }
                        newTm = newChild;
                        return false;
                    }
                }
                // Product rows are never cloned. If the prototype route belongs to product A and
                // izdelie is B, links to A point to B in the copy, while any other product row is
                // reused unchanged.
                if (childRow.ChapterElement.Type == "Izdelie")
                {
                    if (prototypeTm != null && ((dynamic)prototypeTm).Izdelie == childRow)
                    {
                        newChild = izdelie;
                    }
                    else
                        newChild = childRow;
                    return true;
                }
                return base.CustomCreateClone(mainRow, oldLink, newParentRow, childRow, out newChild);
            }

            protected override void AfterCloneLink(Link oldLink, Link newLink)
            {
                // Every new link is flagged UpdateTable. A purchased-item link under an operation
                // marked ConstructorMaterial is flagged for deletion when izdelie has no own
                // "AllPocup" link to the same child row; with a null izdelie this check is
                // skipped.
                newLink.SetFlag(LinkFlags.UpdateTable);
                if (newLink.ChildChapter.Type == "AllPocup" && newLink.ParentChapter.Type == "Oper")
                {
                    dynamic link = newLink;
                    if (link.ConstructorMaterial && (izdelie != null))
                    {
                        LinkList pocupLinks = izdelie.OwnLinks.FindChapterLinks("AllPocup");
                        LinkList existing = pocupLinks.FindByChildRowId(newLink.ChildRowId);
                        if (existing.Count == 0)
                            newLink.SetFlag(LinkFlags.Delete);
                    }
                }
                // Links whose template defines PrototypeId store the id of the link they were
                // copied from.
                if (newLink.PropertiesTemplates["PrototypeId"] != null)
                    ((dynamic)newLink).PrototypeId = oldLink.Id;
                base.AfterCloneLink(oldLink, newLink);
            }
        }
    }
}
