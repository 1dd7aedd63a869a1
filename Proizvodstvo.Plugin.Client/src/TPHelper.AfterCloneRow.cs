/*
 * Adjusts each row copied by the clone helper for the production plugin. It runs per copied row:
 * it marks the copy as cloned, then sets names, codes and back-references by the row's type. It
 * uses the helper's updateMode, izdelie and newTm fields. Cut options of a copied Zagotovka are
 * cloned under it. Broken links of the copy are dropped, and cloned children they point to are
 * queued for deletion before the base class finishes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.Database;
using BaseControls;


namespace Proizvodstvo.Plugin.Client
{
    public partial class TPHelper
    {
        #region CloneHelper

        private partial class TPCloneHelper : Calculation.Database.Service.CloneHelper
        {

            protected override void AfterCloneRow(Row oldChild, Row newChild)
            {


                // The Cloned flag is set first because the link pass below only marks or deletes
                // children that also carry it.
                newChild.SetFlag(ObjectFlags.Cloned);

                if (newChild.ChapterElement.Type == "Oper")
                {
                    // Outside update mode the bar code is blanked, so the copy does not reuse the
                    // source's value.
                    if (!updateMode)
                    {
                        ((dynamic)newChild).BarCode = ""; // для проверки на код и штрих код делается присваивание
                    }
                    ((dynamic)newChild).Code = "ID." + oldChild.Id.ToString();

                }

                // Prototype is set only when this row's template defines that property.
                if (newChild.PropertiesTemplates["Prototype"] != null)
                {
                    ((dynamic)newChild).Prototype = oldChild;
                }

                if (newChild.ChapterElement.Type == "TechMarshrut" && izdelie != null)
                {
                    // The name is the product description, a space, then the default Name, so
                    // "Shaft" and "Route" give "Shaft Route"; with izdelie null the copied name
                    // stays.
                    SetProperty(newChild, "Name", ((dynamic)izdelie).Description + " " + newChild.ChapterElement.Properties["Name"].DefaultValue);
                }

                if (newChild.ChapterElement.Type == "TechProcess" && izdelie != null)
                {
                    SetProperty(newChild, "Name", ((dynamic)izdelie).Description + " " + newChild.ChapterElement.Properties["Name"].DefaultValue);
                    ((dynamic)newChild).ParentTechProcess = oldChild;
                    ((dynamic)newChild).TechMarshrut = newTm;
                }
                if (newChild.ChapterElement.Type == "RabMestoNorma")
                {
                    // The plan work place is filled from the source row's RabMesto value.
                    SetProperty(newChild, "RabMestoPlan", ((dynamic)oldChild).RabMesto);
                }

                if (newChild.ChapterElement.Type == "Perehod")
                {
                    ((dynamic)newChild).ParentPerehod = oldChild;
                }

                if (newChild.ChapterElement.Type == "Zagotovka" && izdelie != null)
                {
                    SetProperty(newChild, "Name", ((dynamic)izdelie).Description + " " + newChild.ChapterElement.Properties["Name"].DefaultValue);

                    ((dynamic)newChild).TechMarshrut = newTm;

                    if (updateMode)
                    {
                        // In update mode the copy's existing cut options are queued for deletion,
                        // so the copy does not hold both the old set and the new clones below.
                        ObjectBaseList cuts = ((dynamic)newChild).GetCutOptions();
                        foreach (dynamic p in cuts)
                        {
                            newChild.AddDeleted(p);
                        }
                        ObjectBaseList delcut = ((dynamic)newChild).GetFasonCutOptions();
                        foreach (dynamic p in delcut)
                        {
                            newChild.AddDeleted(p);
                        }
                    }

                    ObjectBaseList cutOptions = ((dynamic)oldChild).GetCutOptions();
                    foreach (dynamic pth in cutOptions)
                    {
                        // Each cut option of the source is cloned and re-pointed to the copy, then
                        // registered as changed so it is saved with it.
                        dynamic prt = (pth as Row).Clone(true, false);

                        prt.Zagotovka = newChild;
                        newChild.AddChangedObjects(prt);
                    }

                    ObjectBaseList fasonCutOptions = ((dynamic)oldChild).GetFasonCutOptions();
                    foreach (dynamic fth in fasonCutOptions)
                    {
                        // Fason cut options follow the same clone, re-point and register steps as
                        // the plain cut options above.
                        dynamic fts = (fth as Row).Clone(true, false);

                        fts.Zagotovka = newChild;
                        newChild.AddChangedObjects(fts);
                    }

                }

                switch (newChild.ChapterElement.Type)
                {
                    case "TechMarshrut":
                    case "TechProcess":
                    case "Oper":
                    case "Tool":
                    case "RabMestoNorma":
                    case "Perehod":
                        {
                            // The loop walks a LinkList built from OwnLinks, while RemoveLink
                            // changes newChild's links inside the loop.
                            LinkList links = new LinkList(newChild.OwnLinks);

                            foreach (Link link in links)
                            {
                                var ch = link.ChildRow as Row;

                                // Only a broken link that is neither new, changed nor marked with
                                // the temporary NeedReset flag is marked for reset.
                                if (!link.IsNew && !link.IsChanged && !link.FlagExist(LinkFlagsTemp.NeedReset)
                                    && link.FlagExist(LinkFlags.Broken))
                                {
                                    link.SetFlag(LinkFlags.NeedReset);

                                    // A child that is cloned and not marked with the temporary
                                    // reset flag is marked to break, but only for the five listed
                                    // types.
                                    if (!ch.FlagExist(ObjectFlagsTemp.NeedReset) && ch.FlagExist(ObjectFlags.Cloned))
                                    {
                                        switch (ch.ChapterElement.Type)
                                        {
                                            case "Oper":
                                            case "RabMestoNorma":
                                            case "Perehod":
                                            case "Zagotovka":
                                            case "TechProcess":
                                                ch.SetFlag(ObjectFlags.NeedBreak);
                                                break;
                                        }
                                    }
                                }

                                if (link.FlagExist(LinkFlagsTemp.NeedReset))
                                {
                                    link.ResetFlag(LinkFlags.NeedReset);
                                }


                                // A temporary reset flag on the child undoes the link's reset mark
                                // and the child's break mark, overriding the marks set above.
                                if (link.ChildRow.FlagExist(ObjectFlagsTemp.NeedReset))
                                {
                                    link.ResetFlag(LinkFlags.NeedReset);
                                    link.ChildRow.ResetFlag(ObjectFlags.NeedBreak);
                                }

                                // A link still marked for reset and still broken is removed from
                                // the copy.
                                if (link.FlagExist(LinkFlags.NeedReset) && link.FlagExist(LinkFlags.Broken))
                                {
                                    newChild.RemoveLink(link);
                                }

                                if (ch.FlagExist(ObjectFlags.NeedBreak)
                                    && ch.FlagExist(ObjectFlags.Cloned))
                                {
                                    // A cloned child marked to break is queued for deletion even
                                    // if it was marked on an earlier pass.
                                    newChild.AddDeleted(ch);
                                }
                            }

                            break;
                        }
                }



                // The base step runs last, after every adjustment above is in place.
                base.AfterCloneRow(oldChild, newChild);
            }
        }
        #endregion
    }
}
