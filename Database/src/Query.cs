/*
 * Holds the conditions, sort order, select fields and group fields of a query over the objects of
 * a schema Part, and turns them into SQL text for a database connector. Conditions come in through
 * the constructors or the Add methods. Update then ties each condition to this query and adjusts
 * the operator of the first one. For property conditions, Update also finds the property template
 * in the child chapter, the parent chapter or the link template, which fixes the condition's type
 * and turns its value into a database value. GetWhereString filters the field conditions against
 * the fields the connector can load, then writes custom, property and field conditions in that
 * order, collecting DbParameters in the same order. The Load methods pass the query to Connector,
 * which uses DatabaseHelper.Connector when the query has none of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// Class represents request
	/// </summary>
	[Serializable]
    public class Query
    {
		/// <summary>
		/// Parameterless internal constructor. Unlike the public constructors it does not call
		/// Update, so DateTime keeps DateTime.MinValue and every condition array stays null until
		/// an Add method or setter fills it.
		/// </summary>
		internal Query(){ }

    	/// <summary>
    	/// Backing text that ToString returns and that each Load method writes to the debug log
    	/// next to the elapsed time; it is null until QueryText is set.
    	/// </summary>
    	private string queryText;

    	/// <summary>
		/// Querry text
		/// </summary>
		public string QueryText { get { return queryText; } set { queryText = value; } }
    
		/// <summary>
		/// Returns QueryText
		/// </summary>
		public override string ToString()
		{
			return QueryText;
		}

        /// <summary>
        /// This field is not serialized, so a deserialized query has no connector of its own and
        /// Connector uses DatabaseHelper.Connector. When this field is set, every object or link
        /// loaded by this query is given it as its Connector.
        /// </summary>
        [NonSerialized]
        private IDatabaseConnector connector;
        /// <summary>
        /// GetWhereString filters this array in place, dropping conditions whose field the
        /// connector helper cannot load, so the array can shrink after the first WHERE string is
        /// built.
        /// </summary>
        internal FieldCondition[] fieldConditions; //attributes of terms, on which is conducted selection
        public ObjectType ObjectType;
        /// <summary>
        /// Id of the schema Part in DataSchema.Instance.Parts. Update, Chapter and GetWhereString
        /// each look it up to find the chapters named by ChapterGuid and ParentChapterGuid.
        /// </summary>
        public int PartId;
        /// <summary>
        /// Update resolves the property type of each entry and rewrites its Value into a database
        /// value. GetWhereString writes the entries once for each chapter type of the first entry.
        /// </summary>
        internal PropertyCondition[] propConditions; //properties of terms, on which is conducted selection
        /// <summary>
        /// GetWhereString writes these as one subquery on the Properties table; Update only ties
        /// them to this query.
        /// </summary>
        internal CustomPropertyCondition[] customPropConditions;
        /// <summary>
        /// AddSortCondition appends to this array and GetOrderString reads it. SortConditions
        /// exposes it read-only.
        /// </summary>
        internal SortCondition[] sortConditions; //order, in which the selection is conducted	
		private bool loadDeleted = false;
		/// <summary>
		/// Null until the first AddSelectField call. GetFields iterates it without a null check, so
		/// at least one select field must be added first.
		/// </summary>
		private SelectField[] fields = null;
		/// <summary>
		/// While this is null, HasGroups is false. AddSelectField sets it to an empty array for any
		/// field whose FieldType is not Value, and AddGroupBy appends to it.
		/// </summary>
		private GroupField[] groupBy = null;

		/// <summary>
		/// Load deleted objects
		/// </summary>
		public bool LoadDeleted
        {
			get { return loadDeleted; }
        	set { loadDeleted = value; }
        }

        /// <summary>
        /// Stores the arrays as given and runs Update at once. At that moment PartId is 0 and both
        /// chapter Guids are Guid.Empty, so the chapter lookups use those defaults. A caller that
        /// sets PartId or the Guids afterwards must call Update again, or assign FieldConditions,
        /// before property types are resolved against them.
        /// </summary>
        public Query(FieldCondition[] fieldConditions, PropertyCondition[] propConditions, SortCondition[] sortConditions, ObjectType objType)
        { 
            this.propConditions = propConditions;
            this.fieldConditions = fieldConditions;
            this.sortConditions = sortConditions;
            ObjectType = objType;
        	Update();
        }

        /// <summary>
        /// Same as the other constructor but for custom property conditions. propConditions stays
        /// null here, so Update gives the first field condition NONE.
        /// </summary>
        public Query(ObjectType objType,FieldCondition[] fieldConditions, CustomPropertyCondition[] customPropConditions, SortCondition[] sortConditions)
        {
            this.customPropConditions = customPropConditions;
            this.fieldConditions = fieldConditions;
            this.sortConditions = sortConditions;
            ObjectType = objType;
        	Update();
        }

		/// <summary>
		/// Updates request
		/// </summary>
		public void Update()
		{
			// Finds the Part, the child chapter by ChapterGuid and the parent chapter by
			// ParentChapterGuid. Any of them that is not found stays null; a missing child turns
			// off the property lookup below.
			var ch = DataSchema.Instance.Parts.FindById(PartId) as Part;
			ChapterElement child = ch == null ? null : (ch.FindChapter(ChapterGuid) as ChapterElement);
			ChapterElement parent = ch == null ? null : (ch.FindChapter(ParentChapterGuid) as ChapterElement);
			LinkTemplate lt = null;
			// The link template between parent and child is needed only for conditions of type
			// Links. It is looked up in the parent's ConsistedChapters by the child's ProductId.
			if (parent != null && child != null)
			{
				lt = parent.ConsistedChapters.FindByChildChapterId(child.ProductId, true);
			}

            // Only the first field condition's lo is adjusted. With no property conditions it
            // becomes NONE; otherwise a NONE becomes AND, because GetWhereString writes property
            // text ahead of field text. Later entries keep whatever lo they already have.
            if (fieldConditions != null)
            {
                int i = 0;
                foreach (var fieldCondition in fieldConditions)
                {
                    fieldCondition.q = this;
                    if (i == 0)
                    {
                        if (propConditions == null)
                        {
                            fieldCondition.lo = LogicalOperators.NONE;
                        }
                        else
                        {
                            if (fieldCondition.lo == LogicalOperators.NONE) fieldCondition.lo = LogicalOperators.AND;
                        }
                    }
                    i++;
                }
            }

			if (propConditions != null)
			{
				var index = 0;
				foreach (var cond in propConditions)
				{
					cond.q = this;
					// The first property condition gets NONE only when there are no field
					// conditions; otherwise its lo is left as it is.
					if(index==0 && fieldConditions==null)
					{
						cond.lo = LogicalOperators.NONE;
					}
					// Resolution runs only when the child chapter was found, and only for
					// conditions whose propertyType is not yet set or whose PropType is LinkValue.
					// Every other condition keeps its Value unconverted.
					if ((!cond.propertyType.HasValue || cond.PropType == QueryPropertyType.LinkValue) && child!=null)
					{
						cond.PartId = PartId;
						PropertyTemplate prop = null;
						string propChap = null;
                        // Normal and Parent conditions look in the child chapter first and then in
                        // the parent chapter. propChap records the Type of the chapter where the
                        // property was found.
                        if (cond.Type == ConditionType.Normal || cond.Type == ConditionType.Parent)
                        {
                            if (child != null)
                            {
                                prop = child.Properties[cond.PropName];
                                propChap = child.Type;
                            }
                            if (prop==null && parent!=null)
                            {
                                prop = parent.Properties[cond.PropName];
                                propChap = parent.Type;
                            }
                        }
                        // Links conditions look only in the link template and use an empty chapter
                        // type.
                        if (cond.Type == ConditionType.Links)
                        {
                            if (lt != null)
                            {
                                prop = lt.Properties[cond.PropName];
                                propChap = "";
                            }
                        }
						// If the property is found in none of the searched sources, Update throws
						// an exception with the property name in its message. Building a query
						// with an unknown property name therefore fails as soon as the child
						// chapter resolves.
						if(prop!=null)
						{
                            if(propChap!=null) cond.chapterType = new string[]{propChap};
							cond.propertyType=prop.Type;
							// A null value for a Link or ProductLink property is compared as
							// Guid.Empty.
							if (cond.Value == null)
							{
								if (cond.propertyType == PropertyType.Link || cond.propertyType == PropertyType.ProductLink)
								{
									cond.Value = Guid.Empty;
								}
							}
							// Unwraps collection values in order: an IMultiValue or a DBObjectList
							// becomes an array, and then any ICollection, arrays included, is
							// copied into an object[]. A string is not an ICollection, so it stays
							// a single value.
							object val = cond.Value;
							object nval = val;
							if (val is IMultiValue)
							{
								val = (val as IMultiValue).Values.ToArray();
							}
							if (val is DBObjectList)
							{
								val = (val as DBObjectList).ToArray();
							}
							if (val is ICollection)
							{
								var arr = new object[(val as ICollection).Count];
								(val as ICollection).CopyTo(arr, 0);
								val = arr;
							}
							// An array value makes this an In condition, and each element is
							// converted with GetValue. For example, a List<int> {3, 5} becomes
							// object[] {3, 5} and the condition reads In (3, 5). An empty
							// collection marks the condition Ignore, so GetWhereString skips it
							// instead of writing an empty IN list.
							if (val is Array)
							{
								if ((val as Array).Length == 0) cond.Ignore = true;

								// Setting In here replaces the operator the caller chose; for
								// example, an Equal with a list value becomes In.
								cond.RelationalOperator = RelationalOperators.In;
								var res = new object[(val as Array).Length];
								for (int i = 0; i < (val as Array).Length; i++)
								{
									res[i] = GetValue(cond, (val as Array).GetValue(i));
								}
								nval = res;
							}
							else
							{
								// A single value is converted with GetValue; for example, true
								// becomes 1, and an ObjectBase on a Link property becomes its
								// ObjectId.
								nval = GetValue(cond, val);
							}
							cond.Value = nval;
							if (cond.Value is DBObjectList)
							{
								if (cond.propertyType.Value == PropertyType.ProductLink)
								{
									cond.Value = (cond.Value as ObjectBase).ProductId;
								}
								if (cond.propertyType.Value == PropertyType.Link)
								{
									cond.Value = (cond.Value as ObjectBase).ObjectId;
								}
							}

							if (cond.Value is ObjectBase)
							{
								if (cond.propertyType.Value == PropertyType.ProductLink)
								{
									cond.Value = (cond.Value as ObjectBase).ProductId;
								}
								if (cond.propertyType.Value == PropertyType.Link)
								{
									cond.Value = (cond.Value as ObjectBase).ObjectId;
								}
							}
							// These steps act on the stored Value: bools become 1 or 0, a TimeSpan
							// of 90 minutes becomes 5400 seconds, and an enum is unboxed to int,
							// which requires an int underlying type.
							if (cond.Value is bool) cond.Value = ((bool)cond.Value)?1:0;
							if (cond.Value is TimeSpan) cond.Value = ((TimeSpan)cond.Value).TotalSeconds;
							if (cond.Value is Enum) cond.Value = (int)cond.Value;
							// cond.Update runs last, so it sees the resolved chapter type,
							// property type and converted Value.
							cond.Update();
						}else throw new Exception(string.Format("Не найдено поле '{0}'",cond.PropName));
					}
					index++;
				}
			}

            // Custom conditions are only tied to this query; their values are not converted here.
            if (customPropConditions != null)
            {
                foreach (var cpc in customPropConditions)
                {
                    cpc.q = this;
                }
            }

			// Clamps the cut date: any value below IxsafenDateTime.MinDataBaseValue, including the
			// default DateTime.MinValue, is raised to it. LoadLinks() later treats that value as
			// "no cut date".
			if (DateTime < IxsafenDateTime.MinDataBaseValue)
			{
				DateTime = IxsafenDateTime.MinDataBaseValue;
			}
		}

    	/// <summary>
    	/// Gets db value of value
    	/// </summary>
    	/// <param name="fc">Property condition</param>
    	/// <param name="val">Value of property</param>
    	/// <returns>Db value of value</returns>
		public object GetValue(PropertyCondition fc, object val)
		{
			// Handles single values only; Update handles arrays and calls this once per element.
			// An ObjectBase becomes its ProductId for a ProductLink property and its ObjectId for
			// a Link property. Reading propertyType.Value throws when the type is unset, so the
			// condition's property type must be resolved before an ObjectBase is passed in.
			object newVal = val;
			if (val is ObjectBase)
			{
				if (fc.propertyType.Value == PropertyType.ProductLink)
				{
					newVal = (val as ObjectBase).ProductId;
				}
				if (fc.propertyType.Value == PropertyType.Link)
				{
					newVal = (val as ObjectBase).ObjectId;
				}
			}
			// A bool becomes 1 or 0, a TimeSpan becomes its TotalSeconds as a double, and an enum
			// becomes its int value. Any other value, including an ObjectBase on a property of
			// another type, passes through unchanged.
			if (val is bool) newVal = ((bool)val) ? 1 : 0;
			if (val is TimeSpan) newVal = ((TimeSpan)val).TotalSeconds;
			if (val is Enum) newVal = (int)val;
			return newVal;
		}

		/// <summary>
		/// Executes in DBMS and returns list of objects, which corresponds to selection 
		/// </summary>
		/// <returns ></returns>
		public ObjectBaseList LoadRows()
		{
            // The measured span runs from before the connector call to after the stamping loop.
            DateTime start=DateTime.Now;
			// Uses Connector, so a query without its own connector runs on
			// DatabaseHelper.Connector. The loaded objects are given a connector only when this
			// query has one of its own.
			ObjectBaseList objList = Connector.LoadRows(this);
            if (connector != null)
            {
                foreach (var dbObject in objList)
                {
                    dbObject.Connector = connector;
                }
            }
            DateTime end=DateTime.Now;
			// Logs only in debug mode and outside a server process, writing the query text
			// followed by the elapsed TimeSpan.
			if (ApplicationOptions.DebugMode && !ApplicationOptions.ServerProcess)
            {
                LogManager.Add(QueryText + "   "+(end-start).ToString(), false);
            }
			return objList;
		}

        /// <summary>
        /// Executes in DBMS and returns list of links, which corresponds to selection 
        /// </summary>
        public LinkList LoadLinks(DateTime datetime)
        {
            DateTime start = DateTime.Now;
            // Overwrites the query's cut date, so later calls also see datetime, and then passes
            // it to the connector.
            DateTime = datetime;
            LinkList objList = Connector.LoadLinks(this, DateTime);
            if (connector != null)
            {
                foreach (var dbObject in objList)
                {
                    dbObject.Connector = connector;
                }
            }
            DateTime end = DateTime.Now;
            if (ApplicationOptions.DebugMode && !ApplicationOptions.ServerProcess)
            {
                LogManager.Add(QueryText + "   " + (end - start).ToString(), false);
            }
            return objList;
        }


        /// <summary>
        /// Sets LoadParents to false and LoadChilds to true on the query itself before loading. The
        /// flags keep those values for any later load of this query.
        /// </summary>
        public LinkList LoadChildsLinks()
        {
            LoadParents = false;
            LoadChilds = true;
            return LoadLinks();
        }

        /// <summary>
        /// Executes in DBMS and returns list of links, which corresponds to selection 
        /// </summary>
        public LinkList LoadLinks()
        {
            DateTime start = DateTime.Now;
            // Both DateTime.MinValue and IxsafenDateTime.MinDataBaseValue count as no cut date,
            // because Update raises MinValue to MinDataBaseValue. In that case the current time is
            // stored in DateTime and used, so a later call reuses the first call's time.
            if (DateTime == DateTime.MinValue || DateTime == IxsafenDateTime.MinDataBaseValue) DateTime = IxsafenDateTime.CurrentTime;
            LinkList objList = Connector.LoadLinks(this, DateTime);
            if (connector != null)
            {
                foreach (var dbObject in objList)
                {
                    dbObject.Connector = connector;
                }
            }
            DateTime end = DateTime.Now;
            if (ApplicationOptions.DebugMode && !ApplicationOptions.ServerProcess)
            {
                LogManager.Add(QueryText + "   " + (end - start).ToString(), false);
            }
            return objList;
        }

        /// <summary>
        /// Returns only the query's own connector, which is null when none is set; Connector, by
        /// contrast, falls back to DatabaseHelper.Connector.
        /// </summary>
        internal IDatabaseConnector ConnectorInternal { get { return connector; } }

	    /// <summary>
		/// Database Connector
		/// </summary>
		public IDatabaseConnector Connector
		{
			get
			{
				// The fallback is read on every access and not stored, so a query without its own
				// connector follows any change to DatabaseHelper.Connector.
				if (connector != null) return connector;
				else return DatabaseHelper.Connector;
			}
			set
			{
				connector = value;
			}
		}

    	/// <summary>
    	/// Starts at DateTime.MinValue; the Update call in the public constructors raises it to
    	/// IxsafenDateTime.MinDataBaseValue.
    	/// </summary>
    	private DateTime dateTime = DateTime.MinValue;
		/// <summary>
		/// cutting date
		/// </summary>
		public DateTime DateTime
		{
			get { return dateTime; }
			set { dateTime = value; }
		}

        /// <summary>
        /// Add sort condition
        /// </summary>
        /// <param name="condition"></param>
        public void AddSortCondition(SortCondition condition)
        {
            // Sort conditions keep the order in which they are added, and GetOrderString writes
            // them in that order. Each add grows the array by one element with Array.Resize.
            if (sortConditions == null)
                sortConditions = new SortCondition[] { condition };
            else
            {
                Array.Resize(ref sortConditions, sortConditions.Length + 1);
                sortConditions[sortConditions.Length - 1] = condition;
            }
        }

        /// <summary>
        /// Add object condition
        /// </summary>
        /// <param name="condition"></param>
        public void AddFieldCondition(FieldCondition condition)
        {
            // The first condition added to an empty list gets NONE, so no leading operator is
            // written for it; later ones keep the lo the caller set. Unlike the FieldConditions
            // setter, adding a condition does not call Update.
            if (fieldConditions == null || fieldConditions.Length == 0)
            {
                condition.lo = LogicalOperators.NONE;
            }
            if (fieldConditions == null)
                fieldConditions = new FieldCondition[] { condition };
            else
            {
                Array.Resize(ref fieldConditions, fieldConditions.Length + 1);
                fieldConditions[fieldConditions.Length - 1] = condition;
            }
        }

        /// <summary>
        /// Add field to select
        /// </summary>
        /// <param name="field"></param>
        public void AddSelectField(SelectField field)
        {
            // Any select field whose FieldType is not Value creates an empty GroupBy array. This
            // makes HasGroups true even before any group field is added.
            if (field.FieldType != FieldType.Value)
            {
                if (GroupBy == null) GroupBy = new GroupField[0];
            }

            if (Fields == null) Fields = new SelectField[] { field };
            else
            {
                // Fields reads and writes the same fields member, so resizing fields and then
                // writing through Fields change one array.
                Array.Resize(ref fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = field;
            }
        }

        /// <summary>
        /// Add field to group by
        /// </summary>
        /// <param name="group"></param>
        public void AddGroupBy(GroupField group)
        {
            // Each group field is also added as a Value select field with the same Name and
            // ConditionType, so grouped columns appear in the select list. Because it is a Value
            // field, adding it does not touch GroupBy again.
            if (groupBy == null)
                groupBy = new GroupField[] { group };
            else
            {
                Array.Resize(ref groupBy, groupBy.Length + 1);
                groupBy[groupBy.Length - 1] = group;
            }
            AddSelectField(new SelectField(group.Name, FieldType.Value,group.ConditionType));
        }

		/// <summary>
		/// Adds condition of property
		/// </summary>
		/// <param name="condition"></param>
		public void AddPropertyCondition(PropertyCondition condition)
        {
            // The first property condition added to an empty list gets NONE. Update may change it
            // again when there are field conditions.
            if (propConditions == null || propConditions.Length == 0)
            {
                condition.lo = LogicalOperators.NONE;
            }
            if (propConditions == null)
				propConditions = new PropertyCondition[] { condition };
			else
			{
				Array.Resize(ref propConditions, propConditions.Length + 1);
				propConditions[propConditions.Length - 1] = condition;
			}
		}

		/// <summary>
		/// Adds custom condition of property
		/// </summary>
		/// <param name="condition"></param>
		public void AddCustomPropertyCondition(CustomPropertyCondition condition)
		{
            // The NONE matters here because the writer for custom conditions emits the operator of
            // every condition, the first included, without looking at its position.
            if (customPropConditions == null || customPropConditions.Length == 0)
            {
                condition.lo = LogicalOperators.NONE;
            }
            if (customPropConditions == null)
				customPropConditions = new CustomPropertyCondition[] { condition };
			else
			{
				Array.Resize(ref customPropConditions, customPropConditions.Length + 1);
				customPropConditions[customPropConditions.Length - 1] = condition;
			}
		}

		/// <summary>
		/// Condition of attrubutes in table
		/// </summary>
		public FieldCondition[] FieldConditions
        {
			get { return fieldConditions; }
        	// Assigning the array reruns Update for every condition, including property value
        	// conversion and the operator adjustment of the first field condition.
        	set
        	{
        		fieldConditions = value;
				Update();
			}
		}

		/// <summary>
		/// Returns sort conditions of request
		/// </summary>
		public SortCondition[] SortConditions
        {
			get { return sortConditions; }
		}

        /// <summary>
        /// ChildChapter and ParentChapter are not serialized. Chapter rebuilds ChildChapter from
        /// PartId and ChapterGuid whenever it is null.
        /// </summary>
        [NonSerialized]
        public BaseChapter ChildChapter;

        [NonSerialized]
        public BaseChapter ParentChapter;
        /// <summary>
        /// These Guids identify the child and parent chapters within the Part. Update and
        /// GetWhereString look the chapters up from them on each call instead of reading
        /// ChildChapter or ParentChapter.
        /// </summary>
        public Guid ChapterGuid = Guid.Empty;
        public Guid ParentChapterGuid = Guid.Empty;
		/// <summary>
		/// These flags are read by the connector when links are loaded; LoadChildsLinks sets them
		/// to load child links only.
		/// </summary>
		public bool LoadChilds = true;
		public bool LoadParents = true;
		/// <summary>
		/// Возвращает раздел, по которому выполняется запрос
		/// </summary>
		public BaseChapter Chapter
        {
            get
            {
                // Resolved lazily and cached. When the Part or the chapter is not found, the
                // result is null and the lookup is tried again on the next access. A cached value
                // is kept even if PartId or ChapterGuid change later.
                if (ChildChapter == null)
                {
                    var ch = DataSchema.Instance.Parts.FindById(PartId) as Part;
                    if (ch != null) ChildChapter = ch.FindChapter(ChapterGuid) as ChapterElement;
                }
                return ChildChapter;
            }
        }

        [NonSerialized]
        internal LinkTemplate LinkTemplate;

    	/// <summary>
    	/// Создает экземпляр класса <see cref="Query"/>
    	/// </summary>
    	/// <param name="command">Команда</param>
    	/// <param name="objType">Тип объекта</param>
    	/// <param name="values">Значения констант</param>
    	/// <returns>Экземпляр класса <see cref="Query"/></returns>
    	public static Query Create(string command, ObjectType objType, params object[] values)
        {
            // Parsing the command and binding the values are done by QueryBuilder.Compile; this
            // overload uses a builder created without a connector.
            var qb = new QueryBuilder();
            return qb.Compile(command, objType, values);
        }
        
		/// <summary>
		/// Создает экземпляр класса <see cref="Query"/>
		/// </summary>
		/// <param name="command">Команда</param>
    	/// <param name="connector">Источник бд</param>
		/// <param name="objType">Тип объекта</param>
		/// <param name="values">Значения констант</param>
		/// <returns>Экземпляр класса <see cref="Query"/></returns>
		public static Query Create(string command, ObjectType objType, IDatabaseConnector connector, params object[] values)
		{
			// Same as the overload above, but the builder is given the connector.
			var qb = new QueryBuilder(connector);
			return qb.Compile(command, objType, values);
		}

        /// <summary>
        /// Shorthand for Create with ObjectType.Normal; values is passed on as a single object[],
        /// so it binds to the ObjectType overload.
        /// </summary>
        public static Query CreateNormal(string command, params object[] values)
        {
            return Create(command, ObjectType.Normal, values);
        }

        /// <summary>
        /// Create without an ObjectType behaves the same as CreateNormal.
        /// </summary>
        public static Query Create(string command, params object[] values)
        {
            return CreateNormal(command, values);
        }

    	/// <summary>
		/// Данный метод возвращает строку order by в запросе SQL
		/// </summary>
		public string GetOrderString()
		{
			// Writes each sort condition as its Field text, a space and its SortOrder text, with "
			// , " between conditions. Two conditions give "Field1 Order1 , Field2 Order2". With no
			// conditions the result is an empty string, and the ORDER BY keyword itself is never
			// written here.
			var res = new StringBuilder();
			if (sortConditions != null && sortConditions.Length != 0)
			{
				for (int i = 0; i < sortConditions.Length; i++)
				{
					var cond = sortConditions[i];
					res.Append((cond.Field).ToString());
					res.Append(" ");
					res.Append(cond.SortOrder.ToString());
					if (i != sortConditions.Length - 1)
						res.Append(" , ");
				}
			}
			return res.ToString();
		}

		private string GetTableName(BaseChapter chapter)
		{
			// Example: PartId 3 and a chapter Type of "Items" give CH_3_Items.
			return string.Format("CH_{0}_{1}", chapter.PartId, chapter.Type);
		}

    	/// <summary>
		/// Данный метод возвращает строку where в запросе SQL
		/// </summary>
        public string GetWhereString(out List<DbParameter> parametrs)
        {
			// The chapter lookups follow Update, except that the child must be a Chapter and the
			// link template is looked up by ChapterGuid rather than by the child's ProductId.
			var ch = DataSchema.Instance.Parts.FindById(PartId) as Part;
			Chapter chapter = null;
			ChapterElement parent = null;
			if (ch != null)
			{
				chapter = ch.FindChapter(ChapterGuid) as Chapter;
				parent = ch.FindChapter(ParentChapterGuid) as ChapterElement;
			}
            // cusChild is null when the child chapter is missing or is not an ICustomTableChapter;
            // it is passed to GetObjectLoadFields either way.
            ICustomTableChapter cusChild=chapter as ICustomTableChapter;
			LinkTemplate childLink = null;
			if (parent != null)
			{
				childLink = parent.ConsistedChapters.FindByChildChapterId(ChapterGuid, true);
			}

			// parametrs collects DbParameters in the order their text is written: custom
			// conditions first, then property conditions, then field conditions.
			parametrs = new List<DbParameter>();
        	List<DbParameter> fieldParams = new List<DbParameter>();
            // malFields gathers the field conditions that pass the load-field checks below.
            var malFields = new List<FieldCondition>();
            List<DbParameter> attrCondParams = new List<DbParameter>();
			var whereBuilder = new StringBuilder();

            // Keeps only the field conditions whose field the connector helper can load for the
            // table concerned: link fields for Links, parent object fields for Parent, and child
            // object fields otherwise.
            if (fieldConditions != null)
            {
                var fconds = new List<FieldCondition>(fieldConditions);
                foreach (FieldCondition fieldCondition in fconds)
                {
                	ILocalConnectorHelper lch = LCHelper;
                    if (fieldCondition.Type == ConditionType.Links)
                    {
                        LinkLoadFields fields = lch.GetLinkLoadFields(childLink);
                        if (!fields.Fields.ContainsKey(fieldCondition.LinkField.ToString()))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        ObjectLoadFields fields = lch.GetObjectLoadFields(cusChild);
                        if (fieldCondition.Type == ConditionType.Parent) fields = lch.GetObjectLoadFields(parent);
						// A condition on ProductId or ObjectId is changed to ObjectId when the
						// table has no ProductId. This changes the stored condition itself, not a
						// copy.
						if ((fieldCondition.Field == Calculation.Database.Fields.ProductId || fieldCondition.Field==Calculation.Database.Fields.ObjectId) )
						{
							if (!fields.ProductId)
							{
								fieldCondition.Field = Calculation.Database.Fields.ObjectId;
							}
						}
                        if (!fields.Fields.ContainsKey(fieldCondition.Field.ToString()))
                        {
                            continue;
                        }
                    }

                    malFields.Add(fieldCondition);
                }
            }
            // The filtered list replaces fieldConditions, so the dropped conditions are gone for
            // later calls, and the emptiness checks below see the filtered count.
            fieldConditions = malFields.ToArray();

            // Custom conditions become one subquery: it selects the parent IDs whose property rows
            // match the conditions, grouped per parent, and keeps a parent only when its row count
            // equals the number of conditions. With two conditions this gives (ID IN (SELECT
            // ParentObjId FROM Properties WHERE (c1 c2) GROUP BY ParentObjId HAVING
            // COUNT(ParentObjId)=2)), where c2 carries its own AND or OR.
            if ( customPropConditions!=null && customPropConditions.Length!=0)
            {
            	whereBuilder.Append("(");
                whereBuilder.Append("ID IN (SELECT ParentObjId FROM Properties WHERE (");
				int t = customPropConditions.Length;
                for (var index = 0; index < customPropConditions.Length; index++)
                {
                    var cpc = customPropConditions[index];
                    string attCondText = GetString(cpc, out fieldParams, index, t);
                    parametrs.AddRange(fieldParams);
                    whereBuilder.Append(attCondText);
                }
				// The HAVING count is inserted as CreateParam value text, not as a DbParameter.
				whereBuilder.AppendFormat(") GROUP BY ParentObjId HAVING COUNT(ParentObjId)={0})", CreateParam(t));
				whereBuilder.Append(")");
            }

            // An AND joins the subquery to the rest only when something follows it, judged by the
            // filtered field conditions.
            if (customPropConditions != null && customPropConditions.Length != 0 && ((propConditions!=null && propConditions.Length!=0) || (fieldConditions!=null && fieldConditions.Length!=0)))
                whereBuilder.Append(" AND ");

            // One outer pair of parentheses wraps the property and field conditions together; the
            // closing parenthesis is written after the field loop.
            if ((propConditions != null && propConditions.Length != 0) || (fieldConditions != null && fieldConditions.Length != 0))
            {
                whereBuilder.Append("(");
            }
            var attParams = new List<DbParameter>();
            // propWritten tells the field loop whether any property text has been written before
            // it.
            var propWritten = false;
        	// Property conditions are written only when the first one has a ChapterType, and the
        	// whole list is written once for each of its chapter types.
        	if(propConditions!=null && propConditions.Length!=0 && propConditions[0].ChapterType!=null)
        	{
				for (var pci = 0; pci < propConditions[0].ChapterType.Length ; pci++)
				{
					var propertyTable = "Objects";
					if (!(cusChild!=null && cusChild.IsCustom)) propertyTable = "ObjectsProp";
					var written = 0;
					for (var index = 0; index < propConditions.Length; index++)
					{
						var cond = propConditions[index];
						// A later condition with no operator is given AND in place, which changes
						// the stored condition.
						if (index != 0 && cond.LogicalOperator == LogicalOperators.NONE) cond.LogicalOperator = LogicalOperators.AND;

						// Ignored conditions, such as those Update found with an empty value list,
						// are skipped and do not add to written.
						if (cond.Ignore)
						{
							continue;
						}

						// The table prefix in the SQL is the name of the condition's Type.
						propertyTable = cond.Type.ToString();
						// pci goes into the parameter names, so each chapter-type pass gets
						// distinct names. written decides whether a leading operator is written.
						var attCondText = GetString(cond, propertyTable, out fieldParams, pci, written);
						attParams.AddRange(fieldParams);
						whereBuilder.Append(attCondText);
						written++;
						propWritten = true;
					}
				}
        	}

			// Property parameters are added after all passes, so they come after the custom ones.
			parametrs.AddRange(attParams);

            if (fieldConditions != null && fieldConditions.Length != 0)
            {
                int index = 0;
                foreach (FieldCondition cond in fieldConditions)
                {
                    // A field condition that has something before it, whether an earlier field
                    // condition or a written property condition, gets AND when no operator was set.
                    // The first one with nothing written before it gets no operator.
                    if (index == 0 && !propWritten) cond.LogicalOperator = LogicalOperators.NONE;
                    else if (cond.LogicalOperator == LogicalOperators.NONE) cond.LogicalOperator = LogicalOperators.AND;
                    string attCondText = GetString(cond, out attrCondParams, index, chapter);
                    parametrs.AddRange(attrCondParams);
                    whereBuilder.Append(attCondText);
                    index++;
                }
            }

            // Closes the outer parentheses opened before the property conditions.
            if ((propConditions != null && propConditions.Length != 0) || (fieldConditions!=null && fieldConditions.Length!=0))
            {
                whereBuilder.Append(")");
            }
            return whereBuilder.ToString();
        }

		private string GetString(PropertyCondition pc, string propertyTable, out List<DbParameter> parametrs, int index, int paramIndex)
		{
			// This flag is always true here, so the Access and SQL Server branches inline the value
			// text from CreateParam(value); only the MariaDB branch fills the parameter list.
			bool linkAsString = true;
			parametrs = new List<DbParameter>();
			var result = new StringBuilder();
			var pcStr = pc.PropName.ToString();
			var paramStr = "@" + pcStr + index.ToString();
			var paramAlias = pcStr + index.ToString();
			if (pc.Index != -1)
			{
				paramStr = paramStr + "_" + pc.Index.ToString();
				paramAlias = paramAlias + "_" + pc.Index.ToString();
			}

			// An operator of NONE writes nothing, even for a condition that is not the first.
			if (paramIndex != 0)
			{
				switch (pc.LogicalOperator)
				{
					case LogicalOperators.AND:
						result.Append(" AND ");
						break;

					case LogicalOperators.OR:
						result.Append(" OR ");
						break;
				}
			}
			result.Append(pc.GetStartBracket());
			result.Append("(");
			result.Append(string.Format("{0}.{1}", propertyTable, pcStr));
			// For Access, each operator writes the value text from CreateParam. In lists every
			// array element, or the single value when Value is not an array.
			if (DatabaseHelper.DBType == DBType.Access)
			{
				switch (pc.RelationalOperator)
				{
					case RelationalOperators.Equal:
						if (linkAsString)
                        {
                            result.AppendFormat(" = {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" = @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr,pc.Value));
						}
						break;

					case RelationalOperators.NotEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" <> {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" <> @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Less:
						if (linkAsString)
                        {
                            result.AppendFormat(" < {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" < @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.LessOrEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" <= {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" <= @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Greater:
						if (linkAsString)
                        {
                            result.AppendFormat(" > {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" > @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.GreaterOrEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" >= {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" >= @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Between:
						if (linkAsString)
                        {
                            result.AppendFormat(" BETWEEN {0} AND {1}", CreateParam(pc.Value), CreateParam(pc.Value2));
                        }
						else
						{
							string paramStr1 = paramStr + "_b1";
							string paramStr2 = paramStr + "_b2";
							result.Append(" BETWEEN ");
							result.Append(paramStr1);
							result.Append(" AND ");
							result.Append(paramStr2);
							parametrs.Add(CreateParam(paramStr1, pc.Value));
							parametrs.Add(CreateParam(paramStr2, pc.Value2));
						}
						break;

					case RelationalOperators.In:
						result.Append(" IN ( ");
						if (pc.Value is Array)
						{
							var ia = pc.Value as Array;
							for (var i = 0; i < ia.Length; i++)
							{
								if (i != 0) result.Append(" , ");
								result.Append(CreateParam(ia.GetValue(i)));
							}
						}
						else
						{
							result.Append(CreateParam(pc.Value));
						}
						result.Append(" ) ");
						break;
                        
                    case RelationalOperators.StartString:
						if (linkAsString)
						{
							// StartString takes the CreateParam text, strips single quotes from
							// both ends, and wraps it as one quoted literal with a trailing %.
							result.AppendFormat(" LIKE '{0}%'", CreateParam(pc.Value).Trim('\''));
						}
						else
						{
							result.Append(" <= @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;
				}
			}
			// For SQL Server, the comparisons are the same inline ones as for Access, plus the
			// end, substring and negated LIKE forms. Each LIKE form strips the quotes from the
			// CreateParam text and adds % on the side it needs.
			if (DatabaseHelper.DBType == DBType.MSSQL)
			{
				switch (pc.RelationalOperator)
				{
					case RelationalOperators.Equal:
						if (linkAsString)
                        {
                            result.AppendFormat(" = {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" = @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.NotEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" <> {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" <> @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Less:
						if (linkAsString)
                        {
                            result.AppendFormat(" < {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" < @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.LessOrEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" <= {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" <= @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Greater:
						if (linkAsString)
                        {
                            result.AppendFormat(" > {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" > @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.GreaterOrEqual:
						if (linkAsString)
                        {
                            result.AppendFormat(" >= {0}", CreateParam(pc.Value));
                        }
						else
                        {
                            result.Append(" >= @");
							result.Append(paramAlias);
							parametrs.Add(CreateParam(paramStr, pc.Value));
						}
						break;

					case RelationalOperators.Between:
						if (linkAsString)
                        {
                            result.AppendFormat(" BETWEEN {0} AND {1}", CreateParam(pc.Value), CreateParam(pc.Value2));
                        }
						else
						{
							string paramStr1 = paramStr + "_b1";
							string paramStr2 = paramStr + "_b2";
							result.Append(" BETWEEN ");
							result.Append(paramStr1);
							result.Append(" AND ");
							result.Append(paramStr2);
							parametrs.Add(CreateParam(paramStr1, pc.Value));
							parametrs.Add(CreateParam(paramStr2, pc.Value2));
						}
						break;

					case RelationalOperators.In:
						result.Append(" IN ( ");
						if (pc.Value is Array)
						{
							var ia = pc.Value as Array;
							for (var i = 0; i < ia.Length; i++)
							{
								if (i != 0) result.Append(" , ");
								result.Append(CreateParam(ia.GetValue(i)));
							}
						}
						else
						{
							result.Append(CreateParam(pc.Value));
						}
						result.Append(" ) ");
						break;

					case RelationalOperators.StartString:
						result.AppendFormat(" LIKE '{0}%'", CreateParam(pc.Value).Trim('\''));
						break;

					case RelationalOperators.EndString:
						result.AppendFormat(" LIKE '%{0}'", CreateParam(pc.Value).Trim('\''));
						break;

					case RelationalOperators.Substring:
						result.AppendFormat(" LIKE '%{0}%'", CreateParam(pc.Value).Trim('\''));
						break;

					case RelationalOperators.NotStartString:
						result.AppendFormat(" NOT LIKE '{0}%'", CreateParam(pc.Value).Trim('\''));
						break;

					case RelationalOperators.NotEndString:
                        result.AppendFormat(" NOT LIKE '%{0}'", CreateParam(pc.Value).Trim('\''));
                        break;

					case RelationalOperators.NotSubstring:
						result.AppendFormat(" NOT LIKE '%{0}%'", CreateParam(pc.Value).Trim('\''));
						break;

				}
			}
			if (DatabaseHelper.DBType == DBType.MySql)
			{
				// MariaDB gets every value as a parameter.
				string op = null;
				// Single-value operators pick a format in which {0} stands for the parameter name,
				// and share the code after the switch; Between and In add their own names. For
				// example, @Price0 with In over {3, 5} writes IN ( @Price0_in0 , @Price0_in1 ) and
				// adds two parameters. A value that is not an array becomes a one-element list.
				switch (pc.RelationalOperator)
				{
					case RelationalOperators.Equal: op = " = {0}"; break;
					case RelationalOperators.NotEqual: op = " <> {0}"; break;
					case RelationalOperators.Less: op = " < {0}"; break;
					case RelationalOperators.LessOrEqual: op = " <= {0}"; break;
					case RelationalOperators.Greater: op = " > {0}"; break;
					case RelationalOperators.GreaterOrEqual: op = " >= {0}"; break;
					case RelationalOperators.StartString: op = " LIKE CONCAT({0}, '%')"; break;
					case RelationalOperators.EndString: op = " LIKE CONCAT('%', {0})"; break;
					case RelationalOperators.Substring: op = " LIKE CONCAT('%', {0}, '%')"; break;
					case RelationalOperators.NotStartString: op = " NOT LIKE CONCAT({0}, '%')"; break;
					case RelationalOperators.NotEndString: op = " NOT LIKE CONCAT('%', {0})"; break;
					case RelationalOperators.NotSubstring: op = " NOT LIKE CONCAT('%', {0}, '%')"; break;

					case RelationalOperators.Between:
						// Between uses @name_b1 for Value and @name_b2 for Value2.
						result.AppendFormat(" BETWEEN {0}_b1 AND {0}_b2", paramStr);
						parametrs.Add(CreateParam(paramStr + "_b1", pc.Value));
						parametrs.Add(CreateParam(paramStr + "_b2", pc.Value2));
						break;

					case RelationalOperators.In:
						Array values = pc.Value as Array ?? new object[] { pc.Value };
						result.Append(" IN ( ");
						for (var i = 0; i < values.Length; i++)
						{
							if (i != 0) result.Append(" , ");
							result.AppendFormat("{0}_in{1}", paramStr, i);
							parametrs.Add(CreateParam(paramStr + "_in" + i, values.GetValue(i)));
						}
						result.Append(" ) ");
						break;
				}
				if (op != null)
				{
					result.AppendFormat(op, paramStr);
					parametrs.Add(CreateParam(paramStr, pc.Value));
				}
			}
			// Closes the comparison's parentheses before the condition's own end bracket.
			result.Append(")");
			result.Append(pc.GetEndBracket());
			return result.ToString();
		}

		/// <summary>
		/// Writes one custom condition as (Properties.PropName = name AND column op value),
		/// choosing the column by PropType: PropDoubleValue, PropStringValue or PropLinkValue.
		/// Values are inlined as CreateParam text, so parametrs stays empty. The leading operator
		/// is written whenever it is AND or OR, whatever the condition's position.
		/// </summary>
		private string GetString(CustomPropertyCondition pc, out List<DbParameter> parametrs,int index, int count)
		{
			parametrs = new List<DbParameter>();
			var result = new StringBuilder();
			var pcStr = pc.PropName.ToString();

			switch (pc.LogicalOperator)
			{
				case LogicalOperators.AND:
					result.Append(" AND ");
					break;

				case LogicalOperators.OR:
					result.Append(" OR ");
					break;
			}
			result.Append("(");
			// The property name is matched as value text produced by CreateParam.
			result.AppendFormat("Properties.PropName = {0}",CreateParam(pcStr));
			result.Append(" AND ");
			switch (pc.PropType)
			{
				case QueryPropertyType.DoubleValue:
					result.Append("PropDoubleValue ");
					break;
				case QueryPropertyType.StringValue:
					result.Append("PropStringValue ");
					break;
				case QueryPropertyType.LinkValue:
					result.Append("PropLinkValue ");
					break;
			}
			switch (pc.RelationalOperator)
			{
				case RelationalOperators.Equal:
					result.AppendFormat(" = {0}", CreateParam( pc.Value));
					break;

				case RelationalOperators.NotEqual:
					result.AppendFormat(" <> {0}", CreateParam(pc.Value));
					break;

				case RelationalOperators.Less:
					result.AppendFormat(" < {0}", CreateParam(pc.Value));
					break;

				case RelationalOperators.LessOrEqual:
					result.AppendFormat(" <= {0}", CreateParam(pc.Value));
					break;

				case RelationalOperators.Greater:
					result.AppendFormat(" > {0}", CreateParam(pc.Value));
					break;

				case RelationalOperators.GreaterOrEqual:
					result.AppendFormat(" >= {0}", CreateParam(pc.Value));
					break;

				case RelationalOperators.Between:
                        result.AppendFormat(" BETWEEN {0} AND {1}", CreateParam(pc.Value), CreateParam(pc.Value2));
                        break;
			}
			result.Append(")");
			return result.ToString();
		}

        private string GetString(FieldCondition fc, out List<DbParameter> parametrs,int index, BaseChapter chap)
        {
            parametrs = new List<DbParameter>();

            var result = new StringBuilder();
            string fieldStr = null;
            string param = null;
            if (fc.Type == ConditionType.Links)
            {
                // Links conditions compare a link field; all other conditions compare an object
                // field under the table alias named by their Type.
                fieldStr=string.Format("{0}.{1}",fc.Type.ToString(),fc.LinkField.ToString());
            	param = string.Format("@{0}_{1}", fc.Type.ToString(), fc.LinkField.ToString());
            }
            else
            {
				var t = fc.Type.ToString();
				fieldStr=string.Format("{0}.{1}",t,fc.Field.ToString());
            	param = string.Format("@{0}_{1}",t, fc.Field.ToString());
            }

        	// Appending index keeps names distinct for conditions on the same field. pc.Index
        	// follows with no separator; for example, index 1 and Index 3 add "13".
        	param += index.ToString();
			if (fc.Index != -1)
				param += fc.Index.ToString();

			// An operator is written for every field condition after the first, and also for the
			// first when property conditions exist. GetWhereString has already set the first to
			// NONE when no property text was written, so in that case nothing is written.
			if (index != 0 || (propConditions!=null && propConditions.Length!=0))
            {
                switch (fc.LogicalOperator)
                {
                    case LogicalOperators.AND:
                        result.Append(" AND ");
                        break;

                    case LogicalOperators.OR:
                        result.Append(" OR ");
                        break;
                }
            }
            result.Append(fc.GetStartBracket());

			// With linkAsString set to true, every branch here writes the CreateParam text inline
			// for every DBType, so this method returns an empty parametrs list.
			bool linkAsString = true;

			// The Access branch and the branch for every other database type write the same text:
			// Equal through GreaterOrEqual, Between and In.
			if (DatabaseHelper.DBType == DBType.Access)
            {
                switch (fc.RelationalOperator)
                {
                    case RelationalOperators.Equal:
						if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" = {0}", CreateParam(fc.Value));
                        }
						else
                        {
                            result.Append(fieldStr);
                            result.Append(" = ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param,fc.Value));
                        }
                        break;

                    case RelationalOperators.NotEqual:
						if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" <> {0}", CreateParam(fc.Value));
                        }
						else
						{
							result.Append(fieldStr);
							result.Append(" <> ");
							result.Append(param);
							parametrs.Add(CreateParam(param, fc.Value));
						}
						break;

					case RelationalOperators.Less:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" < {0}", CreateParam(fc.Value));
                        }
						else
						{
							result.Append(fieldStr);
							result.Append(" < ");
							result.Append(param);
							parametrs.Add(CreateParam(param, fc.Value));
						}
						break;

                    case RelationalOperators.LessOrEqual:
						if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" <= {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" <= ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

					case RelationalOperators.Greater:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" > {0}", CreateParam(fc.Value));
                        }
						else
                        {
                            result.Append(fieldStr);
                            result.Append(" > ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

					case RelationalOperators.GreaterOrEqual:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" >= {0}", CreateParam(fc.Value));
                        }
						else
                        {
                            result.Append(fieldStr);
                            result.Append(" >= ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
						break;

					case RelationalOperators.Between:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" BETWEEN {0} AND {1}", CreateParam(fc.Value), CreateParam(fc.Value2));
                        }
						else
						{
							string paramStr1 = param + "1";
							string paramStr2 = param + "2";
							result.Append(fieldStr);
							result.Append(" BETWEEN ");
							result.Append(paramStr1);
							result.Append(" AND ");
							result.Append(paramStr2);
							parametrs.Add(CreateParam(paramStr1, fc.Value));
							parametrs.Add(CreateParam(paramStr2, fc.Value2));
						}
						break;

					case RelationalOperators.In:
						result.Append(fieldStr);
						result.Append(" IN ( ");
						if (fc.Value is Array)
						{
							var ia = fc.Value as Array;
							for (var i = 0; i < ia.Length; i++)
							{
								if (i != 0) result.Append(" , ");
								result.Append(CreateParam(ia.GetValue(i)));
							}
						}
						else
						{
							result.Append(CreateParam(fc.Value));
						}
						result.Append(" ) ");
						break;
                }
            }else
			{
				switch (fc.RelationalOperator)
				{
					case RelationalOperators.Equal:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" = {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" = ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
						break;

					case RelationalOperators.NotEqual:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" <> {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" <> ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
						break;

					case RelationalOperators.Less:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" < {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" < ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

					case RelationalOperators.LessOrEqual:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" <= {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" <= ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

					case RelationalOperators.Greater:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" > {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" > ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

                    case RelationalOperators.GreaterOrEqual:
                        if (linkAsString)
                        {
                            result.Append(fieldStr);
                            result.AppendFormat(" >= {0}", CreateParam(fc.Value));
                        }
                        else
                        {
                            result.Append(fieldStr);
                            result.Append(" >= ");
                            result.Append(param);
                            parametrs.Add(CreateParam(param, fc.Value));
                        }
                        break;

					case RelationalOperators.Between:
					if (linkAsString)
					{
						result.Append(fieldStr);
						result.AppendFormat(" BETWEEN {0} AND {1}", CreateParam(fc.Value), CreateParam(fc.Value2));
					}
					else
					{
						string paramStr1 = param + "1";
						string paramStr2 = param + "2";
						result.Append(fieldStr);
						result.Append(" BETWEEN ");
						result.Append(paramStr1);
						result.Append(" AND ");
						result.Append(paramStr2);
						parametrs.Add(CreateParam(paramStr1, fc.Value));
						parametrs.Add(CreateParam(paramStr2, fc.Value2));
					}
					break;

					case RelationalOperators.In:
						result.Append(fieldStr);
						result.Append(" IN ( ");
						if (fc.Value is Array)
						{
							var ia = fc.Value as Array;
							for (var i = 0; i < ia.Length; i++)
							{
								if (i != 0) result.Append(" , ");
								result.Append(CreateParam(ia.GetValue(i)));
							}
						}
						else
						{
							result.Append(CreateParam(fc.Value));
						}
						result.Append(" ) ");
						break;

				}
			}
            result.Append(fc.GetEndBracket());
            return result.ToString();
        }

		/// <summary>
		/// Gets the ILocalConnectorBuilder from the service provider on every access and asks it
		/// for the helper of the current Connector. Each CreateParam call and each load-field check
		/// therefore uses the connector in effect at that moment.
		/// </summary>
		private Calculation.Database.Interfaces.ILocalConnectorHelper LCHelper
        {
            get
            {
                var lcb = global::Service.ServiceProvider.GetService<ILocalConnectorBuilder>();
                return lcb.GetHelper(Connector);
            }
        }

    	/// <summary>
    	/// Maps the names of select fields of one ConditionType to the fields; when a name repeats,
    	/// the last field wins. Fields must be set before this is called.
    	/// </summary>
    	public Dictionary<string, SelectField> GetFields(ConditionType type)
    	{
            var res = new Dictionary<string, SelectField>();
            foreach (var field in Fields)
            {
                if (field.ConditionType==type)
                {
                    res[field.Name] = field;
                }
            }
            return res;
    	}

		public SelectField[] Fields { get => fields; set => fields = value; }

		public GroupField[] GroupBy { get => groupBy; set => groupBy = value; }

    	/// <summary>
    	/// True as soon as GroupBy exists, even when it is empty, which AddSelectField causes for
    	/// any non-Value field.
    	/// </summary>
    	public bool HasGroups { get { return GroupBy != null; } }

		public int Count = 0;
		public bool CaptionMode = false;

        public bool LoadData = true;

        /// <summary>
        /// Returns true for every name when LoadAllProperties is set; otherwise only for an exact,
        /// case-sensitive match in AutoLoadProperties. For example, with {"Price"} the name "price"
        /// gives false. A null or empty list gives false.
        /// </summary>
        public bool AutoLoadProperty(string propName)
        {
            if (LoadAllProperties) return true;
            if (AutoLoadProperties!=null && AutoLoadProperties.Length>0)
            {
                foreach(var st in AutoLoadProperties)
                {
                    if (st == propName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		private bool loadAllProperties = false;

		public bool LoadAllProperties { get => loadAllProperties; set => loadAllProperties = value; }

		public string[] AutoLoadProperties { get => autoLoadProperties; set => autoLoadProperties = value; }

		/// <summary>
		/// The string overloads return text that GetString places into the SQL; the DbParameter
		/// overloads return named parameters for the parameter list. Every overload passes the call
		/// to the helper for the current Connector.
		/// </summary>
		public string CreateParam(object value)
		{
			return LCHelper.CreateParam(value);
		}

		public string CreateParam(DbType type, object value)
		{
			return LCHelper.CreateParam(type,value);
		}

		public DbParameter CreateParam(string name, object value)
		{
			return LCHelper.CreateParam(name, value);
		}

		public DbParameter CreateParam(DbType type, string name, object value)
		{
			return LCHelper.CreateParam(type, name, value);
		}

        /// <summary>
        /// Starts empty, so AutoLoadProperty returns false for every name until names are listed or
        /// LoadAllProperties is set.
        /// </summary>
        private string[] autoLoadProperties = new string[0];
    }
}
