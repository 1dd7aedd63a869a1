/*
 * Holds a parent's links, can attach each link to an owning object, and pushes a connector setting
 * down to every link. Every insertion passes through AddInternal, which may switch on a
 * per-chapter index and binds the link to Parent. The index maps ChildChapterId to a map of
 * ObjectId to link. The query methods return new LinkList or ChapterLinkList results filtered by
 * chapter, property values, ids or substitute group, and FindChapterLinks reads the index when it
 * exists. Group sorts a copy, merges neighbouring equal links into new group links and folds sum
 * items into them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Calculation.Database.Comparers;
using System.ComponentModel;
using System.Linq;

namespace Calculation.Database
{
	public class LinkList : DBObjectList
	{
		/// <summary>
		/// Owning object; links whose RowId equals its Id or is zero get it as their Row.
		/// </summary>
		private ObjectBase parent;

		public new BaseLink this[int index]
		{
			get { return (BaseLink)base[index]; }
			set { base[index] = value; }
		}

		public LinkList()
		{
		}

		protected LinkList(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public LinkList(IEnumerable<DBObject> list)
			: this()
		{
			AddRange( list );
		}

		public LinkList(BaseLink[] list)
			: this()
		{
			AddRange( list );
		}

		public LinkList(LinkList list)
			: this()
		{
			AddRange( list );
		}

		public LinkList(int capacity)
			: base(capacity)
		{
		}

		[XmlIgnore]
		public ObjectBase Parent
		{
			get { return parent; }
			// Only links already in the list are bound here; links added later are bound in
			// AddInternal with the same test.
			set {
				parent = value;
				if(parent != null) {
					foreach(BaseLink l in this) {
						if(l.RowId == Parent.Id || l.RowId == 0)
							l.Row = Parent;
					}
				}
			}
		}

		public LinkList VisibleLinks
		{
			get {
				LinkList stl = new LinkList();
				// The foreach casts each element to Link, and a link counts as visible only when
				// it is not deleted, has no Hidden flag, has a loaded child row and a non-empty
				// ObjectId.
				foreach(Link l in this) {
					if(!l.Deleted && !l.FlagExist( LinkFlags.Hidden) && l.ChildRow != null && l.ObjectId!=Guid.Empty) {
						stl.Add(l);
					}
				}
				return stl;
			}
		}

		public override IDatabaseConnector Connector
		{
			get { return base.Connector; }
			// Only links present now receive the connector; AddInternal does not set it on links
			// added later.
			set {
				base.Connector = value;
				foreach(BaseLink l in this) {
					l.Connector = value;
				}
			}
		}

		public override void AddRange(IEnumerable<DBObject> rows)
		{
			base.AddRange( rows );
		}

		/// <summary>
		/// Index of links: outer key is the link's ChildChapterId, inner key its ObjectId. A later
		/// link with the same pair replaces the earlier entry, so each ObjectId keeps one link per
		/// chapter.
		/// </summary>
		private Dictionary<Guid, Dictionary<Guid, BaseLink>> chapterLinks = null;

		private bool searchableLinks = false;
		protected override void AddInternal(DBObject row)
		{
			BaseLink l = row as BaseLink;
			// Count is read before the base add, so outside server mode the index turns on while
			// the seventh link is added: six links are already present, so Count is 6 and above 5.
			// The setter then indexes those six, and the block below indexes the seventh.
			if(!SearchableLinks && !DataSchema.Instance.Server && Count > 5)
				SearchableLinks = true;
			
			if(SearchableLinks) {
				if(chapterLinks == null)
					chapterLinks = new Dictionary<Guid, Dictionary<Guid, BaseLink>>();
				Dictionary<Guid, BaseLink> dict = null;
				if(!chapterLinks.TryGetValue(l.ChildChapterId, out dict)) {
					dict = new Dictionary<Guid, BaseLink>();
					chapterLinks[l.ChildChapterId] = dict;
				}
				dict[l.ObjectId] = l;
			}
			if(Parent != null) {
				if(l.RowId == Parent.Id || l.RowId == 0)
					l.Row = Parent;
			}
			base.AddInternal( row );
		}

		public override void Add(DBObject l)
		{
			
				base.Add( l );
			
		}

		public ObjectBaseList ToObjectsList()
		{
			ObjectBaseList l = new ObjectBaseList();
			foreach(BaseLink link in this) {
				ObjectBase o = link.ChildRow;
				if(o != null)
					l.Add( o );
			}
			return l;
		}
		public ObjectBaseList ToParentList()
		{
			ObjectBaseList l = new ObjectBaseList();
			foreach(BaseLink link in this) {
				ObjectBase o = link.Row;
				if(o != null)
					l.Add( o );
			}
			return l;
		}

		public override bool Remove(DBObject l)
		{
			BaseLink link = l as BaseLink;
			// The index entry is dropped before the base removal, and only when it holds the link
			// the base removal takes out, so another link with the same ObjectId stays indexed.
			if(chapterLinks != null) {
				Dictionary<Guid, BaseLink> dict = null;
				if(chapterLinks.TryGetValue(link.ChildChapterId, out dict)) {
					BaseLink indexed = null;
					int at = IndexOf(l);
					if(at >= 0 && dict.TryGetValue(link.ObjectId, out indexed) && object.ReferenceEquals(indexed, this[at]))
						dict.Remove(link.ObjectId);
				}
			}
			return base.Remove( l );
		}

		public BaseLink First
		{
			get {
				if(Count > 0)
					return this[0];
				return null;
			}
		}

		public LinkList FindByProperty(string propName, object value)
		{
			return FindByProperty( new string[] { propName }, new object[] { value } );
		}

		public LinkList FindByProperty(string[] propNames, object[] values)
		{
			LinkList stl = new LinkList();
			// Each element is cast to Link, and a link is kept only if every named property
			// matches. With an empty name array every link is kept; values must be at least as
			// long as propNames.
			foreach(Link l in this) {
				bool add = true;
				for(int i = 0; i < propNames.Length; i++) {
					string name = propNames[i];
					object val = values[i];
					// The template and value come from the link first, falling back to its child
					// row when the link has none.
					PropertyTemplate pt = l.PropertiesTemplates[name];
					if(pt == null) pt = (l.ChildRow as Row).PropertiesTemplates[name];
					object lVal = l[name];
					if (lVal==null) lVal = (l.ChildRow as Row)[name];
					if(object.Equals( lVal,val )) {
						continue;
					} else {
						// Unequal values match only for Link and ProductLink properties. Two
						// different Row objects with the same ObjectId match for a Link property,
						// and two with the same ProductId match for a ProductLink property.
						if(lVal == null || val == null) {
							add = false;
							break;
						}
						if(pt.Type != PropertyType.Link && pt.Type != PropertyType.ProductLink) {
							if(!object.Equals(lVal,val)) {
								add = false;
								break;
							}
						} else {
							if(pt.Type == PropertyType.ProductLink) {
								if(lVal != val) {
									if((lVal as Row).ProductId != (val as Row).ProductId) {
										add = false;
										break;
									}
								}
							}
							if(pt.Type == PropertyType.Link) {
								if(lVal != val) {
									if((lVal as Row).ObjectId != (val as Row).ObjectId) {
										add = false;
										break;
									}
								}
							}
						}
					}
				}
				if(add) {
					stl.Add( l );
				}
			}
			return stl;
		}
		public Link FindFirstByProperty(string propName, object value)
		{
			return FindFirstByProperty( new string[] { propName }, new object[] { value } );
		}

		/// <summary>
		/// Same matching rules as FindByProperty, but returns the first matching link in list
		/// order, or null.
		/// </summary>
		public Link FindFirstByProperty(string[] propNames, object[] values)
		{
			foreach(Link l in this) {
				bool add = true;
				for(int i = 0; i < propNames.Length; i++) {
					string name = propNames[i];
					object val = values[i];
					PropertyTemplate pt = l.PropertiesTemplates[name];
					if(pt == null) pt = (l.ChildRow as Row).PropertiesTemplates[name];
					object lVal = l[name];
					if(lVal == null) lVal = ( l.ChildRow as Row )[name];
					if(object.Equals( lVal, val )) {
						continue;
					} else {
						if(lVal == null || val == null) {
							add = false;
							break;
						}
						if(pt.Type != PropertyType.Link && pt.Type != PropertyType.ProductLink) {
							if(!object.Equals( lVal, val )) {
								add = false;
								break;
							}
						} else {
							if(pt.Type == PropertyType.ProductLink) {
								if(lVal != val) {
									if((lVal as Row).ProductId != (val as Row).ProductId) {
										add = false;
										break;
									}
								}
							}
							if(pt.Type == PropertyType.Link) {
								if(lVal != val) {
									if((lVal as Row).ObjectId != (val as Row).ObjectId) {
										add = false;
										break;
									}
								}
							}
						}
					}
				}
				if(add) {
					return l;
				}
			}
			return null;
		}

		public void Sort(string propertyName, ListSortDirection direction, bool compareChapters = false)
		{
			Sort( new PropertyComparer( new ListSortDirection[] { direction }, new string[] { propertyName }, compareChapters) );
		}
		public void Sort(string[] propertyNames, ListSortDirection direction, bool compareChapters = false)
		{
			// A single direction is handed to the comparer as a one-element array alongside
			// several property names.
			Sort( new PropertyComparer(new ListSortDirection[] { direction }, propertyNames, compareChapters) );
		}
		public void Sort(string[] propertyNames, ListSortDirection[] directions, bool compareChapters = false)
		{
			Sort( new PropertyComparer( directions, propertyNames,compareChapters ) );
		}

		public static implicit operator LinkList(Link lnk )
		{
			LinkList ret = new LinkList();
			ret.Add( lnk );
			return ret;
		}

		public LinkList Group(Comparers.GroupStatement statement)
		{
			LinkList ret = new LinkList();
			// Sorting a copy keeps this list's order unchanged.
			LinkList sorted = new LinkList();
			sorted.AddRange( this );
			sorted.Sort( statement.Group );
			Link curGrp = null;
			Link curLink = null;
			List<SumItem> items = new List<SumItem>();
			if(statement.SumItems != null)
				items.AddRange( statement.SumItems );
			BaseConditionItem conItem = statement.Condition;
			BaseSortItem sortItem = statement.SortItem;
			for(int i = 0; i < sorted.Count; i++) {
				bool grpRow = false;
				curLink = sorted[i] as Link;
				if(conItem != null && !conItem.Result( curLink ))
					continue;
				// curGrp is the first link of the current group, copied. A new group starts
				// whenever the sorted link compares unequal to it, so equal keys must be adjacent,
				// which the preceding sort provides.
				if(curGrp == null || statement.Group.Compare( curLink, curGrp ) != 0)
					grpRow = true;
				if(grpRow) {
					// The group link has the same runtime type as the member link. It gets a
					// GroupRow child copied from the first member's child row, and AutoLoad is
					// off.
					curGrp = Activator.CreateInstance( curLink.GetType() ) as Link;
					curGrp.AutoLoad = false;
					GroupRow row = new GroupRow();
					row.CopyDataFields( curLink.ChildRow, CopyFieldsMode.Copy );
					curGrp.ChildRow = row;
					curGrp.CopyDataFields( curLink, CopyFieldsMode.Copy );

					ret.Add( curGrp );
				}
				if(curGrp.ChildRow is GroupRow)
					(curGrp.ChildRow as GroupRow).GroupRows.Add( curLink.ChildRow );
				foreach(SumItem it in items) {
					if(it != null) {
						// The first member of a group starts from StartValue, and later members
						// continue from the value stored on the group link. For three members with
						// StartValue 0, Sum is applied to 0, then to that result, then to the
						// next.
						double val = it.StartValue;
						if(!grpRow)
							val = it.GetValue( curGrp );
						val = it.Sum( curLink, val );
						it.SetValue( curGrp, val );
					}
				}
			}
			if(sortItem != null) {
				ret.Sort( sortItem );
			}
			return ret;
		}

		public LinkList FindSubstituteLinks(SubstitutesGroup sg)
		{
			LinkList ret = new LinkList();
			for(int i = 0; i < Count; i++) {
				if(this[i].SubstituteId == sg.ObjectId)
					ret.Add( this[i] );
			}
			return ret;
		}


		/// <summary>
		/// Turning the index on builds it from the current links. Turning it off leaves the
		/// dictionary in place, and Remove keeps updating it while it exists.
		/// </summary>
		public virtual bool SearchableLinks
		{
			get { return searchableLinks; }
			set {
				searchableLinks = value;
				if(searchableLinks) {
					if(Count > 0 && chapterLinks == null)
						chapterLinks = new Dictionary<Guid, Dictionary<Guid, BaseLink>>();
					for(int i = 0; i < Count; i++) {
						BaseLink l = this[i];
						Dictionary<Guid, BaseLink> dict = null;
						if(!chapterLinks.TryGetValue(l.ChildChapterId, out dict)) {
							dict = new Dictionary<Guid, BaseLink>();
							chapterLinks[l.ChildChapterId] = dict;
						}
						dict[l.ObjectId] = l;
					}
				}
			}
		}
		public override bool Searchable
		{
			get {
				return base.Searchable;
			}
			set {
				// The base setter is reached only when the value actually changes.
				if(!Searchable.Equals( value )) {
					base.Searchable = value;
				}
			}
		}

		public LinkList FindParentChapterLinks(string type)
		{
			LinkList stl = new LinkList();
			if(Count > 0) {
				// The chapter is resolved through the first link's Part, and an empty list returns
				// an empty result.
				BaseChapter chapter = this[0].Part.FindChapter( type );
				stl = FindParentChapterLinks( chapter );
			}
			return stl;
		}
		public LinkList FindParentChapterLinks(BaseChapter chapter)
		{
			ChapterLinkList stl = new ChapterLinkList();
			for(int i = 0; i < Count; i++) {
				Link link = this[i] as Link;
				BaseChapter c = null;
				// For a ChapterElement, or when the link has no Row, the template's parent chapter
				// is used; otherwise the row's own chapter. Only chapters for which IsSubchapterOf
				// is true are kept, and no separate equality check is made.
				if(!(chapter is ChapterElement) && link.Row != null)
					c = link.Row.Chapter;
				else {
					c = link.LinkTemplate.ParentChapter;
				}
				if(c != null) {
					if(c.IsSubchapterOf( chapter )) {
						stl.Add( link );
					}
				}
			}
			return stl;
		}

		public LinkList FindChapterLinks(BaseChapter chapter)
		{
			ChapterLinkList stl = new ChapterLinkList();
			// With the index, only links stored under a ChildChapterId equal to the chapter's
			// ProductId are returned, one per ObjectId. The scan below also accepts subchapters
			// via IsSubchapterOf.
			if(SearchableLinks && chapter is ChapterElement && chapterLinks != null) {
				Dictionary<Guid, BaseLink> dict = null;
				if(chapterLinks != null && chapterLinks.TryGetValue(chapter.ProductId, out dict)) {
					foreach(var item in dict) {
						stl.Add( item.Value );
					}
				}
				return stl;
			} else {
				for(int i = 0; i < Count; i++) {
					Link link = this[i] as Link;
					BaseChapter c = null;
					// For a ChapterElement, or when the child row is missing, the template's child
					// chapter is used; otherwise the child row's chapter.
					if(!( chapter is ChapterElement ) && link.ChildRow != null)
						c = link.ChildRow.Chapter;
					else {
						c = link.LinkTemplate.ChildChapter;
					}
					if(c != null) {
						if(c == chapter || c.IsSubchapterOf( chapter )) {
							stl.Add( link );
						}
					}
				}
				return stl;
			}
		}

		public LinkList FindChapterLinks(string type)
		{
			LinkList stl = new LinkList();
			if(Count > 0) {
				BaseChapter chapter = this[0].Part.FindChapter( type );
				stl = FindChapterLinks( chapter );
			}
			return stl;
		}

		/// <summary>
		/// Linear scan that returns the first match; the chapter index is not consulted.
		/// </summary>
		public BaseLink FindByObjectId(Guid id)
		{
			for(int i = 0; i < Count; i++) {
				if(this[i].ObjectId == id)
					return this[i];
			}
			return null;
		}

		public LinkList FindByChildRowId(Guid id)
		{
			LinkList ret = new LinkList();
			for(int i = 0; i < Count; i++) {
				if(this[i].ChildRowId == id)
					ret.Add( this[i] );
			}
			return ret;
		}
		public LinkList FindByParentRowId(int id)
		{
			LinkList ret = new LinkList();
			for(int i = 0; i < Count; i++) {
				if(this[i].RowId == id)
					ret.Add( this[i] );
			}
			return ret;
		}

	}
}
