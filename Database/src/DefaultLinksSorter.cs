/*
 * Orders Link objects by the position of each child row's chapter in the consisted-chapters list
 * of the first link's row chapter, then by child chapter id. Links lacking a child row sort first.
 * Both arguments are cast to Link, so every compared object is expected to be one.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Database
{
    public class DefaultLinksSorter : IComparer<DBObject>
    {
        public int Compare(DBObject x, DBObject y)
        {
            Link a = x as Link;
            Link b = y as Link; 
            // Links without a child row sort before links that have one and compare equal
            // to each other.
            if (a.ChildRow != null && b.ChildRow != null)
            {
                IElementWithProperties ox = a.ChildRow as IElementWithProperties;
                IElementWithProperties oy = b.ChildRow as IElementWithProperties;
                // Stays 0 when the first link has no row, so ordering then falls straight through
                // to the chapter id comparison.
                int index = 0;
                if (a.Row != null)
                {
                    ChapterElement ch = ((a.Row.Chapter as Chapter).ChapterElement);
                    // Both positions are looked up in the chapter of the first link's row only, so
                    // the second link's own row is not consulted; e.g. positions 2 and 5 give -1.
                    int ax = ch.ConsistedChapters.IndexOf(ch.ConsistedChapters.FindByChildChapterId(a.ChildRow.ChapterId, true));
                    int axy = ch.ConsistedChapters.IndexOf(ch.ConsistedChapters.FindByChildChapterId(b.ChildRow.ChapterId, true));
                    index = ax.CompareTo(axy);
                }
                if (index == 0)
                {
                    // Tie-break for equal or unknown positions: compares the child chapters' Guid
                    // ids, which gives a stable but arbitrary order.
                    index = a.ChildRow.ChapterId.CompareTo(b.ChildRow.ChapterId);
                    if (index == 0)
                    {
                        if (a.LinkTemplate.SortName != string.Empty)
                        {
                        }
                    }
                }
                return index;
            }
            else if (a.ChildRow != null) return 1;
            else if (b.ChildRow != null) return -1;
            else return 0;
        }

        
    }
}
