/*
 * Orders database objects for a grid, first by chapter position and then by a named property read
 * through TypeDescriptor. For links, chapter order comes from the index of each link's child
 * chapter in the parent row's chapter element, then from Level and SortIndex, and property lookup
 * falls back to the link's child row. Sort direction affects only the property step. A missing
 * column or property, or a failed comparison, makes the pair equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Globalization;

using Calculation.Database;

namespace Calculation.Controls
{
    public class ObjectsGridViewComparer : IComparer<DBObject>
    {
		
		#region Private fields
		private ListSortDirection direction;
		private string columnName;
        private bool sortChapters = true;
        private bool enableManualSort = false;
		#endregion
		
		#region Public properties
		public ListSortDirection Direction
		{
			get {return direction;}
		}
		
		public string ColumnName
		{
			get {return columnName;}
        }
        public bool SortChapters
        {
            get { return sortChapters; }
            set { sortChapters = value; }
        }

        public bool EnableManualSort
        {
            get { return enableManualSort; }
            set { enableManualSort = value; }
        }
		#endregion
		
		
		public ObjectsGridViewComparer(ListSortDirection direction, string columnName, bool enableManualSort)
		{
			this.direction = direction;
			this.columnName = columnName;
            this.enableManualSort = enableManualSort;
		}
		 
		public int Compare(DBObject x, DBObject y)
		{
		    DBObject a = x;
		    DBObject b = y;
            
            BaseLink ab = x as BaseLink;
            BaseLink bb = y as BaseLink;
            BaseChapter ac = null;
            BaseChapter bc = null;
            if ((a is ObjectBase) && (b is ObjectBase))
            {
                ac = (a as ObjectBase).Chapter;
                bc = (b as ObjectBase).Chapter;
            }
            // Assumes y is also a BaseLink whenever x is a link with a row. The indexes of the two
            // child chapters decide first, so index 0 sorts before index 2.
            if (ab != null && ab.Row != null && SortChapters)
            {
                ChapterElement cha = (ab.Row.Chapter as Chapter).ChapterElement;
                int indexA = cha.ConsistedChapters.IndexOf(cha.ConsistedChapters.FindByChildChapterId(ab.ChildChapterId, true));
                int indexB = cha.ConsistedChapters.IndexOf(cha.ConsistedChapters.FindByChildChapterId(bb.ChildChapterId, true));
                int retvalChap = indexA.CompareTo(indexB);
                if (retvalChap != 0) return retvalChap;
            }
            if (SortChapters)
            {
                // For two links, the chapters of their child rows replace any ObjectBase chapters
                // taken above.
                if (ab != null && bb != null && ab.ChildRow != null && bb.ChildRow != null)
                {
                    ac = ab.ChildRow.Chapter;
                    bc = bb.ChildRow.Chapter;
                }

                if (ac != null && bc != null)
                {
                    // Lower Level sorts first, then lower SortIndex, always ascending even when
                    // the sort is descending.
                    int retvalChap = ac.Level.CompareTo(bc.Level);
                    if (retvalChap != 0) return retvalChap;

                    retvalChap = ac.SortIndex.CompareTo(bc.SortIndex);
                    if (retvalChap != 0) return retvalChap;
                }
            }
            
		    string colName = columnName;
		    ListSortDirection dir = direction;
        
            // With no column set, the sort name and direction come from x's link template,
            // provided its SortName isn't empty; y's template is not consulted.
            if (ab != null && (ab as Link)!=null && (ab as Link).LinkTemplate.SortName != string.Empty &&  columnName == null)
            {
                colName = (ab as Link).LinkTemplate.SortName;
                dir = (ab as Link).LinkTemplate.Direction;
            }

		    if (colName == null) return 0;
		    
		    PropertyDescriptorCollection pdc = null;
		    
		    pdc = TypeDescriptor.GetProperties(a);

            PropertyDescriptor xpd = pdc[colName];

            // When x itself lacks the property, it is read from the link's child row instead.
            if (xpd==null && ab!=null && ab.ChildRow!=null)
            {
                pdc = TypeDescriptor.GetProperties(ab.ChildRow);
                a = ab.ChildRow;
                xpd = pdc[colName];
            }

            if (xpd == null) return 0;

            object valx = xpd.GetValue(a);
	   
		    pdc = TypeDescriptor.GetProperties(b);

            PropertyDescriptor ypd = pdc[colName];
            if (ypd == null && bb != null && bb.ChildRow != null)
            {
                pdc = TypeDescriptor.GetProperties(bb.ChildRow);
                b = bb.ChildRow;
                ypd = pdc[colName];
            }

            if (ypd == null) return 0;
            
            object valy = ypd.GetValue(b);
	   
            Comparer comparer = new Comparer( CultureInfo.InvariantCulture );
		
		    // A comparison that throws, for instance when neither value implements IComparable,
		    // yields 0.
		    try 
		    {
		    
			    int retval = 0;
                // Two database objects compare by Caption using current-culture string ordering;
                // other values use the invariant-culture Comparer, where null sorts before any
                // value.
                if (valx is DBObject && valy is DBObject)
                    retval = (valx as DBObject).Caption.CompareTo((valy as DBObject).Caption);
                else
			        retval = comparer.Compare(valx, valy);
				    
			    if (dir == ListSortDirection.Descending)
				    retval = - retval;
			    return retval;
		    }
		    catch
		    {
			    return 0;
		    }
	    }

    }
}
