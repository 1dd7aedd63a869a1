/*
 * A DBObjectList of ObjectBase items that ties each item to a parent chapter and adds property
 * search, grouping and sorting. Adding an index makes the list Searchable; its ObjectBaseListCache
 * then keeps, for each indexed property, a map from key value to the objects that hold it. Add and
 * Remove keep that map in step, and the FindByProperty methods answer from it instead of scanning.
 * Link and product-link values are keyed by the linked object's ObjectId or ProductId, so distinct
 * objects with equal ids match.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Serialization;

namespace Calculation.Database
{
	[Serializable]
	public class ObjectBaseList: DBObjectList
	{
		/// <summary>
		/// Chapter assigned to items in Add and to all current items when Parent is set.
		/// </summary>
		private BaseChapter pChapter;

		/// <summary>
		/// Обращение по индексу
		/// </summary>
		new public ObjectBase this [int index] 
		{
			get
			{
				// Elements that are not ObjectBase read as null.
				return base[index] as ObjectBase;
			}
			set
			{
				base[index] = value;
			}
		}

		public ObjectBaseList()
		{
		}

		public ObjectBaseList(DBObjectList list)
		{
			this.AddRange(list);
		}

		public ObjectBaseList(System.Collections.Generic.IEnumerable<DBObject> list)
		{
			this.AddRange(list);
		}

		protected override void CreateCache()
		{
			// Makes the base list use the property-indexing cache.
			this.cache = new ObjectBaseListCache();
		}

		public ObjectBaseList(ObjectBase[] list)
		{
			this.AddRange(list);
		}

		public ObjectBaseList(ObjectBase obj)
		{
			this.Add(obj);
		}

		protected ObjectBaseList(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}

		public ObjectBaseList(int capacity) : base(capacity)
		{
		}

		public ObjectBaseList Clone()
		{
			// Each element is copied with Clone(false, false); the copy has no Parent and no
			// indexes.
			ObjectBaseList list = new ObjectBaseList();

			foreach(DBObject po in this)
			{
				DBObject obj = po.Clone(false, false) as DBObject;
				list.Add(obj);
			}
			
			return list;
		}

		[XmlIgnore]
		public virtual BaseChapter Parent
		{
			get
			{
				return pChapter;
			}
			set
			{
				this.pChapter = value;
				// Moves every current item into the new chapter.
				for(int i = 0; i < this.Count; i++ )
				{
					this[i].Chapter = value;
				}
			}
		}
		
		public ObjectBase FindByVersion( VersionType version )
		{
			for(int i = 0; i < Count; i++)
			{
				// Deleted objects are skipped; the first live match wins, or null.
				if(this[i].Version == version && !this[i].Deleted)
					return this[i];
			}
			return null;
		}

		public ObjectBase First
		{
			get
			{
				if(Count > 0)
					return this[0];
				else
					return null;
			}
		}

		public ObjectBase Last
		{
			get
			{
				if(Count > 0)
					return this[Count - 1];
				else
					return null;
			}
		}

		public ObjectBaseList NotNullObjects()
		{
			ObjectBaseList list = new ObjectBaseList();

			foreach(DBObject po in this)
			{
				if(po != null)
				{
					list.Add(po);
				}
			}
			
			return list;
		}

		public ObjectBase FindFirstByProperty( string propName, object value )
		{
			return FindFirstByProperty( new string[] { propName }, new object[] { value } );
		}

		public ObjectBase FindFirstByProperty( string[] propNames, object[] values )
		{
			// On a searchable list the answer comes from the cache alone, and each name needs an
			// index there; an empty result gives null through First.
			if(this.Searchable)
				return (this.cache as ObjectBaseListCache).FindByProperty(propNames, values).First;

			// Linear scan: non-Row elements are skipped, and a row matches only when every
			// name/value pair matches.
			foreach(ObjectBase obb in this)
			{
				Row r = obb as Row;
				if(r == null) continue;
				bool sv = true;
				for(int i = 0; i < propNames.Length; i++)
				{
					string propName = propNames[i];
					object value = values[i];
					PropertyTemplate prop = r.PropertiesTemplates[propName];
					// Equal values, including two nulls, match at once; a null on only one side
					// fails the row.
					if(object.Equals(r[propName], value)) continue;
					if(r[propName] == null || value == null)
					{
						sv = false;
						break;
					}
					PropertyType keyType = prop.Type;
					// Links compare by identity, then by id: two distinct rows with the same
					// ObjectId match for Link, the same ProductId for ProductLink.
					if(keyType != PropertyType.Link && keyType != PropertyType.ProductLink)
					{
						if(!object.Equals(r[propName], value))
						{
							sv = false;
							break;
						}
					}
					else
					{
						if(keyType == PropertyType.ProductLink)
						{
							if(r[propName] != value && (r[propName] as Row).ProductId != (value as Row).ProductId)
							{
								sv = false;
								break;
							}
						}
						if(keyType == PropertyType.Link)
						{
							if(r[propName] != value && (r[propName] as Row).ObjectId != (value as Row).ObjectId)
							{
								sv = false;
								break;
							}
						}
					}
				}
				if(sv)
				{
					return r;
				}
			}
			return null;
		}

		public ObjectBaseList FindByProperty( string propName, object value )
		{
			return FindByProperty( new string[] { propName }, new object[] { value } );
		}

		public ObjectBaseList FindByProperty( string[] propNames, object[] values )
		{
			ObjectBaseList lst = new ObjectBaseList();

			if(this.Searchable)
				return (this.cache as ObjectBaseListCache).FindByProperty(propNames, values);

			foreach(ObjectBase obb in this)
			{
				Row r = obb as Row;
				if(r == null) continue;
				bool sv = true;
				for(int i = 0; i < propNames.Length; i++)
				{
					string propName = propNames[i];
					object value = values[i];
					PropertyTemplate prop = r.PropertiesTemplates[propName];
					// Unlike FindFirstByProperty, a name with no template here is ignored and does
					// not narrow the result.
					if(prop == null) continue;
					PropertyType keyType = prop.Type;
					if(object.Equals(r[propName], value)) continue;
					if(r[propName] == null || value == null)
					{
						sv = false;
						break;
					}
					if(keyType != PropertyType.Link && keyType != PropertyType.ProductLink)
					{
						if(!object.Equals(r[propName], value))
						{
							sv = false;
							break;
						}
					}
					else
					{
						if(keyType == PropertyType.ProductLink)
						{
							if(r[propName] != value && (r[propName] as Row).ProductId != (value as Row).ProductId)
							{
								sv = false;
								break;
							}
						}
						if(keyType == PropertyType.Link)
						{
							if(r[propName] != value && (r[propName] as Row).ObjectId != (value as Row).ObjectId)
							{
								sv = false;
								break;
							}
						}
					}
				}
				if(sv)
				{
					lst.Add(r);
				}
			}
			return lst;
		}

		public ObjectBaseList FindByChapter(BaseChapter chap)
		{
			ObjectBaseList lst = new ObjectBaseList();
			for(int i = 0; i < Count; i++)
			{
				// The result keeps this list's order, and since it has no Parent the items keep
				// their chapter.
				if( this[i].Chapter.IsSubchapterOf(chap) )
					lst.Add(this[i]);
			}
			return lst;
		}

		public ObjectBaseList FindByChapter(string chapType)
		{
			ObjectBaseList lst = new ObjectBaseList();
			for(int i = 0; i < Count; i++)
			{
				if( this[i].Chapter.IsSubchapterOf(chapType) )
					lst.Add(this[i]);
			}
			return lst;
		}

		public override bool Remove(DBObject row)
		{
			// The object is dropped from the value index before the base list removes it.
			if(cache != null)
			{
				(cache as ObjectBaseListCache).Remove(row);
			}
			return base.Remove(row);
		}

		public override void Add(DBObject row)
		{
			// An item joining a list that has a Parent is moved into that chapter.
			if(Parent != null)
				(row as ObjectBase).Chapter = Parent;
			base.Add(row);
		}

		protected override void AddInternal(DBObject row)
		{
			// With a cache present, each item is filed under every indexed property.
			if(cache != null)
			{
				(cache as ObjectBaseListCache).Add(row);
			}
			base.AddInternal(row);
		}

		#region Group
		public new ObjectBaseList Group( Calculation.Database.Comparers.GroupStatement statement )
		{
			ObjectBaseList outList = new ObjectBaseList();
			ObjectBaseList workList = new ObjectBaseList();
			// Sorting a copy by the Group comparer leaves this list's order alone and puts equal
			// rows next to each other, which the single pass below relies on.
			workList.AddRange(this);
			workList.Sort(statement.Group);
			
			GroupRow gr = null;
			ObjectBase ob = null;
			System.Collections.Generic.List<Calculation.Database.Comparers.SumItem> items = new System.Collections.Generic.List<Calculation.Database.Comparers.SumItem>();
			if( statement.SumItems != null )
				items.AddRange(statement.SumItems);
			
			Calculation.Database.Comparers.BaseConditionItem condItem = statement.Condition;
			Calculation.Database.Comparers.BaseSortItem sortItem = statement.SortItem;

			for(int i = 0; i < workList.Count; i++ )
			{
				bool canGroup = false;
				ob = workList[i];
				// Rows failing the condition join no group and add to no sum.
				if( condItem != null && !condItem.Result(ob) )
					continue;

				// A new group starts when the row differs from the current GroupRow, which holds
				// the data fields copied from its first row.
				if( gr == null || statement.Group.Compare(ob, gr) != 0 )
					canGroup = true;
				if(canGroup)
				{
					gr = new GroupRow();
					gr.CopyDataFields(ob, CopyFieldsMode.Copy);
					outList.Add(gr);
				}
				if(gr != null)
					gr.GroupRows.Add(ob);
				foreach(Calculation.Database.Comparers.SumItem item in items)
				{
					if(item != null)
					{
						// The first row of a group starts from StartValue, later rows continue
						// from the value stored in the group: with StartValue 0 and a Sum that
						// adds 2 then 3, the group holds 2, then 5.
						double sumValue = item.StartValue;
						if(!canGroup)
							sumValue = item.GetValue(gr);
						sumValue = item.Sum(ob, sumValue);
						item.SetValue(gr, sumValue);
					}
				}
			}
			if(sortItem != null)
			{
				// Orders the finished groups, not the source rows.
				outList.Sort(sortItem);
			}
			
			return outList;
		}
		#endregion

		#region Индексация
		public new void AddIndex(string name, PropertyType type)
		{
			// Turning Searchable on before touching the cache; the rebuild files existing items
			// under the new index.
			if(!Searchable)
				Searchable = true;
			if(cache != null)
			{
				(cache as ObjectBaseListCache).AddIndex(name, type);
				UpdateCache();
			}
		}

		public new void AddIndex(params string[] names)
		{
			// Indexes made this way use String type, so link values are keyed by ObjectId, not
			// ProductId.
			if(!Searchable)
				Searchable = true;
			if(cache != null)
			{
				foreach(string str in names)
				{
					(cache as ObjectBaseListCache).AddIndex(str, PropertyType.String);
				}
				UpdateCache();
			}
		}

		private void UpdateCache()
		{
			(cache as ObjectBaseListCache).Clear1();
			foreach(DBObject dob in this)
			{
				(cache as ObjectBaseListCache).Add(dob);
			}
		}

		public void Sort(string propertyName, System.ComponentModel.ListSortDirection direction, bool compareChapters = false)
		{
			this.Sort(new PropertyComparer(new System.ComponentModel.ListSortDirection[]{direction}, new string[]{propertyName}, compareChapters));
		}

		public void Sort(string[] propertyNames, System.ComponentModel.ListSortDirection direction, bool compareChapters = false)
		{
			this.Sort(new PropertyComparer(new System.ComponentModel.ListSortDirection[]{direction}, propertyNames, compareChapters));
		}
		public void Sort(string[] propertyNames, System.ComponentModel.ListSortDirection[] directions, bool compareChapters = false)
		{
			this.Sort(new PropertyComparer(directions, propertyNames, compareChapters));
		}
		#endregion
	}

	public class ObjectBaseListCache: DBObjectListCache
	{
		#region PropertyIndex Class
		/// <summary>
		/// One indexed property: Items maps a key value to the objects that carry it.
		/// </summary>
		private class PropertyIndex
		{
			private string name;
			private PropertyType type = PropertyType.String;
			private ConcurrentDictionary<object, DBObjectList> items = new ConcurrentDictionary<object, DBObjectList>();

			#region Properties
			public string Name {
				get { return name; }
				set { name = value; }
			}

			public PropertyType Type {
				get { return type; }
				set { type = value; }
			}

			public ConcurrentDictionary<object, DBObjectList> Items {
				get { return items; }
				set { items = value; }
			}
			#endregion
		}
		#endregion

		private System.Collections.Generic.Dictionary<string, PropertyIndex> propertyDict = new System.Collections.Generic.Dictionary<string, PropertyIndex>();

		public virtual void Add(DBObject obj)
		{
			if(propertyDict == null)
				propertyDict = new System.Collections.Generic.Dictionary<string, PropertyIndex>();
			foreach(string propName in propertyDict.Keys)
			{
				// A null property value falls back to the link value, and ObjectBase values are
				// reduced to ProductId for product-link indexes or ObjectId otherwise.
				object pVal = (obj as IElementWithProperties)[ propName ];
				if( pVal == null)
					pVal = (obj as IElementWithProperties).GetLinkValue(propName);
				if( pVal is ObjectBase )
				{
					if(propertyDict[ propName ].Type == PropertyType.ProductLink)
						pVal = (pVal as ObjectBase).ProductId;
					else
						pVal = (pVal as ObjectBase).ObjectId;
				}
				DBObjectList lst;
				if(!propertyDict[ propName ].Items.TryGetValue(pVal, out lst))
				{
					// Each key value gets its own searchable bucket, made on first use.
					lst = new DBObjectList();
					lst.Searchable = true;
					propertyDict[ propName ].Items[ pVal ] = lst;
				}
				lst.Add(obj);
			}
		}

		public virtual void Remove(DBObject obj)
		{
			if(propertyDict == null)
				return;
			foreach(string propName in propertyDict.Keys)
			{
				object pVal = (obj as IElementWithProperties)[ propName ];
				// A null value is keyed by its link value, the same key Add used.
				if( pVal == null)
					pVal = (obj as IElementWithProperties).GetLinkValue(propName);
				if( pVal is ObjectBase )
				{
					if(propertyDict[ propName ].Type == PropertyType.ProductLink)
						pVal = (pVal as ObjectBase).ProductId;
					else
						pVal = (pVal as ObjectBase).ObjectId;
				}
				DBObjectList lst;
				// Objects not filed under this value are left alone.
				if(propertyDict[ propName ].Items.TryGetValue(pVal, out lst))
				{
					lst.Remove(obj);
				}
			}
		}

		internal void Clear1()
		{
			if(propertyDict != null)
			{
				// Index definitions survive; only their buckets are emptied.
				foreach(PropertyIndex lst in propertyDict.Values)
				{
					lst.Items.Clear();
				}
			}
		}

		public override void Clear()
		{
			Clear1();
			base.Clear();
		}


		public void AddIndex(string name, PropertyType type = PropertyType.String)
		{
			if(propertyDict == null)
				propertyDict = new System.Collections.Generic.Dictionary<string, PropertyIndex>();
			// Re-adding a name replaces its index with an empty one, so items must be filed again,
			// as UpdateCache does.
			propertyDict[ name ] = new PropertyIndex() { Name = name, Type = type };
		}

		public ObjectBaseList FindByProperty( string[] propNames, object[] values )
		{
			ObjectBaseList lst = new ObjectBaseList();

			if(propertyDict == null)
				return lst;
			
			// Null means no property has been processed yet; with no names the loop does not run
			// and null is returned.
			lst = null;
          
			for(int i = 0; i < propNames.Length; i++)
			{
				string propName = propNames[i];
				PropertyIndex index = propertyDict[ propName ];
				object value = values[i];
				// A null search value is looked up under Guid.Empty, and objects are reduced to
				// ids as in Add.
				if(value == null)
					value = Guid.Empty;
				if(value is ObjectBase )
				{
					if(index.Type == PropertyType.ProductLink)
						value = (value as ObjectBase).ProductId;
					else
						value = (value as ObjectBase).ObjectId;
				}
				DBObjectList dblst;
				if(index.Items.TryGetValue(value, out dblst) )
				{
					if(lst != null)
					{
						// Intersects with this property's bucket, walking backwards so RemoveAt
						// does not shift unvisited items: {A,B,C} against bucket {B,C,D} leaves
						// {B,C}.
						for(int j = lst.Count - 1; j >= 0; j--)
						{
							if(dblst.FindByObjectId(lst[j].ObjectId) == null)
								lst.RemoveAt(j);
						}
					}
					else
					{
						lst = new ObjectBaseList(dblst);
					}
				}
				else
				{
					//если по ключу нет строк, то удаляем все строки
					return new ObjectBaseList();
				}
			}
			return lst;
		}
	}
}
