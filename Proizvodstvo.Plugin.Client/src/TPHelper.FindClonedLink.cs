/*
 * Supplies the clone helper's way of mapping an old link to its counterpart under a newly cloned
 * parent row. In update mode it does not defer to the base lookup: it picks the child's chapter
 * type, searches the new parent's own links of that chapter for one whose child row is the new
 * child, and marks any hit with the TempOwner flag. Outside update mode the base class decides.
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
            /// <summary>
            /// Returns null in update mode when the child's chapter type is none of the listed ones
            /// or no matching link exists under the new parent.
            /// </summary>
            protected override Link FindClonedLink(Row mainRow, Link oldLink, Row newParentRow, Row newChild, object tag)
            {
                if (updateMode)
                {
                    Link cloned = null;
                    // Only this branch guards against a missing parent; the branches after it read
                    // newParentRow's links directly.
                    if (((BaseChapter)newChild.ChapterElement).Type == "Izdelie" && newParentRow != null)
                    {
                        // Under an operation parent, the child row alone identifies the link.
                        if (((BaseChapter)newParentRow.ChapterElement).Type == "Oper")
                        {
                            cloned = newParentRow.OwnLinks.FindChapterLinks("Izdelie").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                        }
                        else
                        {
                            // Elsewhere the same child can hang under the parent more than once,
                            // so Position must also match. With links at positions 1 and 2 and
                            // oldLink at 2, only the second matches. Position is read through
                            // dynamic, so it is bound at run time.
                            cloned = newParentRow.OwnLinks.FindChapterLinks("Izdelie").Find(x => (((x as Link).ChildRow == newChild && ((dynamic)x).Position == ((dynamic)oldLink).Position))) as Link;
                        }
                    }

                    // The chapter type is a single value, so at most one of these branches assigns
                    // a result.
                    if (((BaseChapter)newChild.ChapterElement).Type == "Oper")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("Oper").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "RabMestoNorma")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("RabMestoNorma").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "Perehod")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("Perehod").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "Tool")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("Tool").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "TechProcess")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("TechProcess").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "Zagotovka")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("Zagotovka").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "AllPocup")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("AllPocup").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    if (((BaseChapter)newChild.ChapterElement).Type == "Waste")
                    {
                        cloned = newParentRow.OwnLinks.FindChapterLinks("Waste").Find(x => ((x as Link).ChildRow == newChild)) as Link;
                    }

                    // The flag is set only on a link that was found.
                    if (cloned != null) cloned.SetFlag(LinkFlagsTemp.TempOwner);

                    return cloned;
                }
                else
                    return base.FindClonedLink(mainRow, oldLink, newParentRow, newChild, tag);
            }

        }

    }

}
