/*
 * Represents a chapter that holds rows (its data type is Row) and finds those rows by building
 * Query objects from field and property conditions and passing them to Connector. Every lookup
 * takes its property types, item type and chapter id from ChapterElement, the nearest
 * ChapterElement found by walking up ParentChapter links and cached in ce after the first hit.
 * That same enclosing element also supplies the edit mode of nested chapters. The lookups differ
 * in which version, parent and time filters they add, and in whether they return the first or the
 * newest match.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class Chapter : BaseChapter
	{
		public Chapter():
			base()
		{
		}
		
		public Chapter(BaseChapter parent):
			base(parent)
		{
		}
		
  		protected Chapter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{}
		
		public Chapter(BaseChapter parent, string type, string caption):
			base(parent, type, caption)
		{}
		
		/// <summary>
		/// Cache for the ChapterElement property; it stays null until a walk finds an element, so a
		/// chapter with no enclosing element repeats the walk on every access.
		/// </summary>
		private ChapterElement ce;

		public override Type GetDataType()
		{
			return typeof(Row);
		}
		
		[Browsable(false)]
                [XmlIgnore]
		public ChapterElement ChapterElement
		{
			get
			{
				if (ce != null)
					return ce;
				
				BaseChapter bc = this;
				// Starts at this, so a chapter that is itself a ChapterElement resolves to itself;
				// the walk stops at the first ChapterElement ancestor, or at null when the chain
				// ends without one.
				while (!(bc is ChapterElement) && bc != null)
				{
					bc = bc.ParentChapter;
				}
				ce = bc as ChapterElement;
				return ce;
			}
		}

		public override Calculation.Database.EditMode ChapterEditMode
		{
			get 
			{
				// Chapters nested under an element report that element's mode, so an element and
				// everything below it share one mode; the element itself and chapters with no
				// element use their own stored value.
				if (!(this is ChapterElement) && ChapterElement != null)
				{
					return ChapterElement.ChapterEditMode;
				}
				return base.ChapterEditMode;
			}
			set 
			{
				// Writes only this chapter's own value; for a nested chapter with an enclosing
				// element the getter keeps returning the element's mode instead.
				base.ChapterEditMode = value;
			}
		}
		
		[Browsable(false)]
                [XmlIgnore]
        public ChapterElement TopChapterElement
		{
			get
			{
				BaseChapter bc = this;
				// Climbs until the parent is a MainChapter, so the result is the chapter directly
				// below it; for Main > Element > Sub, calling on Sub stops at Element. The chain
				// must reach a MainChapter, and the result is null when that top chapter is not a
				// ChapterElement.
				while ((!(bc.ParentChapter is MainChapter)))
					bc = bc.ParentChapter;
				return bc as ChapterElement;
			}
		}
		
                [XmlIgnore]
        public override BaseChapter this[int i]
		{
			get
			{
				return Chapters[i];
			}
			set
			{
				// Only SubChapter values are stored; any other value is ignored without an error.
				if (value is SubChapter)
					Chapters[i] = value;
			}
		}
		
		/// <summary>
		/// Looks for rows of this part with Version 1 and ParentObjId 0 whose named property equals
		/// the value, limited to the enclosing element's type and product id.
		/// </summary>
		public ObjectBase GetBaseRow(string propertyName, object propertyValue)
		{
			List<FieldCondition> fc = new List<FieldCondition>();
			fc.Add(new FieldCondition(Fields.Version, LogicalOperators.NONE, RelationalOperators.Equal, 1));
			
			fc.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, PartId));
			fc.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));
			List<PropertyCondition> pc = new List<PropertyCondition>();
			// An unknown property name throws here, while GetRow and GetLastRow return null for
			// one.
			if (this.ChapterElement.Properties[propertyName] == null)
				throw new Exception("propertyName "+ propertyName);
			PropertyType pt = this.ChapterElement.Properties[propertyName].Type;
			pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.NONE, RelationalOperators.Equal, pt, propertyValue));
			
			List <SortCondition> sc = new List<SortCondition>();
			sc.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));
			
			Query q = new Query(fc.ToArray(), pc.ToArray(), null, ObjectType.Normal);
			q.ChapterGuid = this.ChapterElement.ProductId;
			q.PartId = PartId;
			
			ObjectBaseList obl = Connector.LoadRows(q);
			if (obl.Count > 0)
			{
				// Prefers the first match whose chapter IsSubchapterOf reports as under this one;
				// if none qualifies, it falls back to the first row loaded, so a row from another
				// chapter of the same part can still be returned.
				foreach (ObjectBase ob in obl)
				{
					if (ob.Chapter.IsSubchapterOf(this))
					{
						return ob;
					}
				}
				return obl[0];
			}
			else
				return null;
		}

                /// <summary>
                /// Returns every row of this part whose named properties all equal the given
                /// values, with no version or parent filter. Names and values are paired by index,
                /// so propertyValues needs at least as many entries as propertyNames, and each name
                /// must exist in ChapterElement.Properties.
                /// </summary>
                public ObjectBaseList GetRows(string[] propertyNames, object[] propertyValues)
                {

                        List<FieldCondition> fc = new List<FieldCondition>();
                        fc.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));

                        List<PropertyCondition> pc = new List<PropertyCondition>();
			for (int i = 0; i < propertyNames.Length; i++)
			{
				string propertyName = propertyNames[i];
				object propertyValue = propertyValues[i];
				PropertyType pt = this.ChapterElement.Properties[propertyName].Type;
	                        // The first property condition carries LogicalOperators.NONE and each
	                        // later one AND; names {A, B} with values {a, b} give A = a AND B = b.
	                        if (i == 0)
        	                        pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.NONE, RelationalOperators.Equal, pt, propertyValue));
				else
	                                pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.AND, RelationalOperators.Equal, pt, propertyValue));
			}

                        List <SortCondition> sc = new List<SortCondition>();
                        sc.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));

                        Query q = new Query(fc.ToArray(), pc.ToArray(), null, ObjectType.Normal);
                        q.ChapterGuid = this.ChapterElement.ProductId;
                        q.PartId = PartId;

                        return Connector.LoadRows(q);
		}

		/// <summary>
		/// Matches Version 1 rows of this part on all the given properties and returns the first
		/// row loaded, or null when none match. Unlike the single-property overload, it adds no
		/// ParentObjId filter and no chapter check.
		/// </summary>
		public ObjectBase GetBaseRow(string[] propertyNames, object[] propertyValues)
		{
			List<FieldCondition> fc = new List<FieldCondition>();
			fc.Add(new FieldCondition(Fields.Version, LogicalOperators.NONE, RelationalOperators.Equal, 1));
			
			fc.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, PartId));
			List<PropertyCondition> pc = new List<PropertyCondition>();
			for (int i = 0; i < propertyNames.Length; i++)
			{
				string propertyName = propertyNames[i];
				object propertyValue = propertyValues[i];
				PropertyType pt = this.ChapterElement.Properties[propertyName].Type;
				if (i == 0)
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.NONE, RelationalOperators.Equal, pt, propertyValue));
				else
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.AND, RelationalOperators.Equal, pt, propertyValue));
			}
			
			List <SortCondition> sc = new List<SortCondition>();
			sc.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));
			
			Query q = new Query(fc.ToArray(), pc.ToArray(), null, ObjectType.Normal);
			q.ChapterGuid = this.ChapterElement.ProductId;
			q.PartId = PartId;
			
			ObjectBaseList obl = Connector.LoadRows(q);
			if (obl.Count > 0)
			return obl[0];
			else
			return null;
		}
		
		/// <summary>
		/// Wraps the single pair in one-element arrays for the array overload, so an unknown name
		/// yields null here too.
		/// </summary>
		public ObjectBase GetLastRow(string propertyName, object propertyValue, DateTime time)
		{
			return GetLastRow(new []{propertyName}, new []{propertyValue}, time);
		}
		
		/// <summary>
		/// Asks Connector for the state of obj's product and part as of time; the as cast gives
		/// null when the loaded object is not a Row.
		/// </summary>
		public ObjectBase GetLastRow(ObjectBase obj, DateTime time)
		{
			return Connector.LoadObject(obj.ProductId, obj.PartId, time, true, obj.ObjectType, obj.Chapter) as Row;
		}
		
		/// <summary>
		/// Loads the rows stored under obj's product id and part id, of obj's object type, in obj's
		/// chapter.
		/// </summary>
		public ObjectBaseList GetVersions(ObjectBase obj)
		{
			return Connector.LoadRows(obj.ProductId, Guid.Empty, obj.PartId, 0, obj.ObjectType, obj.Chapter);
		}
		
		/// <summary>
		/// Finds the newest top-level row (empty ParentId, ParentObjId 0) of this part that was
		/// created at or before time and whose properties all match. Sorting by CreationTime
		/// descending with Count 1 leaves at most one row: for matches created at 9:00, 10:00 and
		/// 11:00 and a time of 10:30, the 10:00 row is returned.
		/// </summary>
		public ObjectBase GetLastRow(string[] propertyNames, object[] propertyValues, DateTime time)
		{
			List<FieldCondition> fc = new List<FieldCondition>();
			fc.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));
			fc.Add(new FieldCondition(Fields.ParentId, LogicalOperators.AND, RelationalOperators.Equal, Guid.Empty));
			fc.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));
			fc.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, time));
			List<PropertyCondition> pc = new List<PropertyCondition>();
			for (int i = 0; i < propertyNames.Length; i++)
			{
				string propertyName = propertyNames[i];
				object propertyValue = propertyValues[i];
				// A name the enclosing element does not define makes the whole lookup return null
				// instead of throwing.
				if (this.ChapterElement.Properties[propertyName] == null)
					return null;
				PropertyType pt = this.ChapterElement.Properties[propertyName].Type;
				if (i == 0)
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.NONE, RelationalOperators.Equal, pt, propertyValue));
				else
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.AND, RelationalOperators.Equal, pt, propertyValue));
			}
			
			List <SortCondition> sc = new List<SortCondition>();
			sc.Add(new SortCondition(Fields.CreationTime, SortOrders.DESC));
			
			Query q = new Query(fc.ToArray(), pc.ToArray(), sc.ToArray(), ObjectType.Normal);
			q.ChapterGuid = this.ChapterElement.ProductId;
			q.PartId = PartId;
			q.Count = 1;
			q.Update();
			
			ObjectBaseList obl = Connector.LoadRows(q);
			if (obl.Count > 0)
				return obl[0];
			else
				return null;
		}
		
		public ObjectBase GetRow(string propertyName, object propertyValue)
		{
			return GetRow(new []{propertyName}, new []{propertyValue});
		}
		
		/// <summary>
		/// Runs the same query as GetLastRow without the time bound, so it returns the most
		/// recently created matching top-level row of this part, or null.
		/// </summary>
		public ObjectBase GetRow(string[] propertyNames, object[] propertyValues)
		{
			List<FieldCondition> fc = new List<FieldCondition>();
			fc.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));
			fc.Add(new FieldCondition(Fields.ParentId, LogicalOperators.AND, RelationalOperators.Equal, Guid.Empty));
			fc.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));
			
			List<PropertyCondition> pc = new List<PropertyCondition>();
			for (int i = 0; i < propertyNames.Length; i++)
			{
				string propertyName = propertyNames[i];
				object propertyValue = propertyValues[i];
				if (this.ChapterElement.Properties[propertyName] == null)
					return null;
				PropertyType pt = this.ChapterElement.Properties[propertyName].Type;
				if (i == 0)
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.NONE, RelationalOperators.Equal, pt, propertyValue));
				else
					pc.Add(new PropertyCondition(propertyName, PartId, new[]{this.ChapterElement.Type}, LogicalOperators.AND, RelationalOperators.Equal, pt, propertyValue));
			}
			
			List <SortCondition> sc = new List<SortCondition>();
			sc.Add(new SortCondition(Fields.CreationTime, SortOrders.DESC));
			
			Query q = new Query(fc.ToArray(), pc.ToArray(), sc.ToArray(), ObjectType.Normal);
			q.ChapterGuid = this.ChapterElement.ProductId;
			q.PartId = PartId;
			q.Count = 1;
			q.Update();
			
			ObjectBaseList obl = Connector.LoadRows(q);
			if (obl.Count > 0)
				return obl[0];
			else
				return null;
		}
	}
}
