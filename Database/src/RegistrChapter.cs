/*
 * Stores register rows that carry dimension and value properties, and totals them. Each Sum
 * overload takes its filter as a Query, a PropertyCondition array or name/value pairs and passes
 * it to a GetRows overload. GetRows adds part, top-level and CreationTime filters plus group-by
 * and select fields, then loads through Connector. Sum(rows, measurements) sorts those rows with
 * RegistrRowsComparer and merges runs of equal dimensions. After a row is saved or deleted,
 * UpdateOstatok sums every dated row with the same dimension values and writes the result into the
 * matching row of the "_Ostatok" chapter found through GetSumRow. Measurents and Values are
 * rebuilt from Properties on each access and leave out the three Item* properties that
 * LoadDefaultProperties adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// Register chapter whose rows carry dimension and value properties. Saving or deleting a row
	/// refreshes the matching total in the chapter named Type + "_Ostatok", if that chapter exists.
	/// </summary>
	public class RegistrChapter : ChapterElement, global::Calculation.Interfaces.IType, ICustomTableChapter
	{
		#region IType Members

		/// <summary>
		/// A fixed id, different from the 4015 returned by the root register chapter.
		/// </summary>
		int global::Calculation.Interfaces.IType.TypeId
		{
            get { return 4016; }
		}

		#endregion

		/// <summary>
		/// Other members cast created rows to RegistrRow, so rows of this chapter are expected to
		/// be of that type.
		/// </summary>
		public override Type GetDataType()
		{
			return typeof(RegistrRow);
		}

        /// <summary>
        /// The total is recomputed after base handling, so the saved row is already included.
        /// </summary>
        protected internal override void AfterObjectSave(ObjectBase obj)
        {
            base.AfterObjectSave(obj);
            this.UpdateOstatok(obj as RegistrRow);
        }
        /// <summary>
        /// The deleted row still supplies its dimension values, so the total for that combination
        /// is found and recomputed; if no rows remain for it, the total row is removed.
        /// </summary>
        protected internal override void AfterObjectDeleted(ObjectBase obj)
        {
            base.AfterObjectDeleted(obj);
            this.UpdateOstatok(obj as RegistrRow);
        }

		public override byte[] ImageSource
		{
			get
			{
				// Loads the same embedded icon as InitNew when nothing has been set yet.
				if (base.ImageSource == null)
				{
					base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.box.png");
				}
				return base.ImageSource;
			}
			set
			{
				base.ImageSource = value;
			}
		}

		/// <summary>
		/// A new DocumentHelper is created for every call.
		/// </summary>
		public ObjectBaseList GetRowsByDocumentRow(Row documentRow)
		{
			DocumentHelper dh = new DocumentHelper();
			return dh.GetRowsByDocumentRow(documentRow, this);
		}
		public ObjectBaseList GetRows(Row document)
		{
			DocumentHelper dh = new DocumentHelper();
			return dh.GetDocumentRows(document, this);
		}
		/// <summary>
		/// A null measurements list means grouping by all dimensions.
		/// </summary>
		public ObjectBaseList Sum(DateTime from, DateTime to, Query q, string[] measurements)
		{
            // Replacing null with every dimension name makes the following Sum group by all
            // dimensions.
            if (measurements == null)
                measurements = MeasurentsNames;
			ObjectBaseList obl = GetRows(q, from, to, measurements);
			return Sum(obl, measurements);
		}

		/// <summary>
		/// Rows are sorted by the chosen dimensions, and each run of equal rows is collapsed into
		/// one clone whose numeric values are summed. For example, rows (A,2), (A,3), (B,1) give
		/// (A,5), (B,1). An input whose first row has an empty ObjectId is returned unchanged.
		/// </summary>
		public ObjectBaseList Sum(ObjectBaseList rows, string[] measurements)
		{
			if (rows.Count > 0 && rows[0].ObjectId == Guid.Empty)
			{
				return rows;
			}
			ObjectBaseList obl = new ObjectBaseList();
			PropertyTemplateList measureList = new PropertyTemplateList();
			foreach (PropertyTemplate pt in this.Measurents)
			{
				// measureList keeps the order of Measurents, not of the measurements array, so the
				// sort key follows property order.
				if (measurements == null || measurements.Contains(pt.Name))
					measureList.Add(pt);
			}

			RegistrRowsComparer rrc = new RegistrRowsComparer(this, measureList);
			// The sort is done in place, so the caller's list is reordered.
			rows.Sort(rrc);
			Row row = null;
			PropertyTemplateList valuelst = Values;
			for (int i = 0; i < rows.Count; i++)
			{
				if (row != null)
				{
					// Each row is compared with the running clone, which holds summed values but
					// the same dimensions as the first row of its run. For (A,2), (A,3), (B,1):
					// i=0 clones (A,2), i=1 matches and gives (A,5), i=2 differs, so row is reset
					// and (B,1) is cloned.
					if (rrc.Compare(row, rows[i]) == 0)
					{
						foreach (PropertyTemplate pt in valuelst)
						{
							// Values are added as doubles, so Integer properties hold a double
							// after merging, and a null value counts as 0.
							row[pt.Name] = (Convert.ToDouble(row[pt.Name]) + Convert.ToDouble((rows[i] as Row)[pt.Name]));
						}
					}
					else
					{
						row = null;
					}
				}
				if (row == null)
				{
					// A clone is made so the source rows keep their own values.
					row = rows[i].Clone(true, false) as Row;
					obl.Add(row);
				}
			}
			return obl;
		}

		public ObjectBaseList Sum(DateTime from, DateTime to, PropertyCondition[] conditions, string[] measurements)
		{
            if (measurements == null)
                measurements = MeasurentsNames;
			ObjectBaseList obl = GetRows(conditions, from, to, measurements);
			return Sum(obl, measurements);
		}

        /// <summary>
        /// Total chapters themselves are skipped. The sum over all dates for the row's dimension
        /// values is written to the total row; when no rows remain, an existing total row is
        /// deleted.
        /// </summary>
        internal void UpdateOstatok(Row row)
        {
            // Total chapters skip this step, so the Save of a total row, which runs
            // AfterObjectSave on the total chapter, does not start another update.
            if (!this.Type.EndsWith("_Ostatok"))
            {
                RegistrChapter ch = Part.FindChapter(Type + "_Ostatok") as RegistrChapter;
                if (ch != null)
                {
                    // Builds alternating name and value pairs, in the form that the object[] Sum
                    // overload reads.
                    List<object> targs = new List<object>();
                    foreach (PropertyTemplate pt in Measurents)
                    {
                        targs.Add(pt.Name);
                        targs.Add(row[pt.Name]);
                    }
                    // The date range covers every row, and each dimension is filtered by equality,
                    // so the first result is the single total for this combination; a null result
                    // means no rows remain.
                    Row r = Sum(IxsafenDateTime.MinValue, IxsafenDateTime.MaxTime, targs.ToArray()).First as Row;

                    // The total row is looked up or created before r is checked. A new row that
                    // was never stored is therefore only discarded, and the IsNew test keeps
                    // Delete from running on it.
                    RegistrRow rr = GetSumRow(ch, row);
                    if (r != null)
                    {
                        foreach (PropertyTemplate pt in Values)
                        {
                            rr[pt.Name] = r[pt.Name];
                        }
                        rr.Save(false);
                    }
                    else
                    {
                        if (!rr.IsNew)
                            rr.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the total row with the same dimension values, or creates one marked as a Result
        /// row.
        /// </summary>
        private RegistrRow GetSumRow(RegistrChapter ch, Row row)
        {
            List<string> prnames = new List<string>();
            List<object> prvalues = new List<object>();
            foreach (PropertyTemplate pt in Measurents)
            {
                prnames.Add(pt.Name);
                prvalues.Add(row[pt.Name]);
            }
            // The lookup uses this chapter's dimension names against ch, so the total chapter is
            // expected to have properties with the same names.
            RegistrRow rr = ch.GetBaseRow(prnames.ToArray(), prvalues.ToArray()) as RegistrRow;
            if (rr == null)
            {
                rr = ch.CreateObject() as RegistrRow;
                foreach (PropertyTemplate pt in Measurents)
                {
                    rr[pt.Name] = row[pt.Name];
                }
                // Result marks totals, unlike the Added rows made by CreateObject(document).
                rr.Type = RegistrRowType.Result;
            }
            return rr;
        }

		/// <summary>
		/// conditions alternates name and value, e.g. {"Store", s, "Item", i}. The array length
		/// must be even.
		/// </summary>
		public ObjectBaseList Sum(DateTime from, DateTime to, object[] conditions, string[] measurements)
		{
            if (measurements == null)
                measurements = MeasurentsNames;
            List<string> targNames = new List<string>();
            List<object> targValues = new List<object>();
			for (int i = 0; i < conditions.Length; i += 2)
			{
				// Names are taken through ToString; values pass through unchanged, so an empty
				// list value is later skipped by GetRows.
				targNames.Add(conditions[i].ToString());
                targValues.Add(conditions[i + 1]); 
			}
			
			ObjectBaseList obl = GetRows(targNames.ToArray(), targValues.ToArray(), from, to, measurements);
			return Sum(obl, measurements);
		}

		/// <summary>
		/// Passes null measurements, so results are grouped by every dimension.
		/// </summary>
		public ObjectBaseList Sum(DateTime from, DateTime to, params object[] values)
		{
			return Sum( from,  to,  values, null);
		}

		/// <summary>
		/// Dimension properties, excluding the built-in Item* properties.
		/// </summary>
		public PropertyTemplateList Measurents
		{
			get
			{
				// A new list is built on each access, so changes to Properties show up at once.
				PropertyTemplateList ptl = new PropertyTemplateList();
				foreach (PropertyTemplate pt in Properties)
				{
					if (IsDefaultProperty(pt))
						continue;
					if (pt.RegistrType == RegistrType.Dimension)
					{
						ptl.Add(pt);
					}
				}						
				return ptl;
			}
		}
		public string[] MeasurentsNames
		{
			get
			{
				return (from x in Measurents
						select x.Name).ToArray();
			}
		}
		/// <summary>
		/// Only Double and Integer value properties are summed.
		/// </summary>
		public PropertyTemplateList Values
		{
			get
			{
				PropertyTemplateList ptl = new PropertyTemplateList();
				foreach (PropertyTemplate pt in Properties)
				{
					if (IsDefaultProperty(pt))
						continue;
					// Value properties of other types are neither summed here nor selected in
					// GetRows.
					if (pt.RegistrType == RegistrType.Value && (pt.Type == PropertyType.Double || pt.Type == PropertyType.Integer))
					{
						ptl.Add(pt);
					}
				}							
				return ptl;
			}
		}

		/// <summary>
		/// Adds the built-in date, applied and type properties when they are missing.
		/// </summary>
		public override bool LoadDefaultProperties()
		{
			if (Properties["ItemDate"] == null)
			{
				PropertyTemplate pt = new PropertyTemplate("ItemDate", "Дата");
				pt.Type = PropertyType.Date;
				Properties.Add(pt);
			}
			if (Properties["ItemApplied"] == null)
			{
				PropertyTemplate pt = new PropertyTemplate("ItemApplied", "Элемент применен");
				pt.Type = PropertyType.Boolean;
				Properties.Add(pt);
			}
			if (Properties["ItemType"] == null)
			{
				PropertyTemplate pt = new PropertyTemplate("ItemType", "Тип элемента");
                pt.Type = PropertyType.Integer;
				Properties.Add(pt);
			}
			// The base method runs after the three properties exist, and its result is returned.
			return base.LoadDefaultProperties();
		}

		/// <summary>
		/// These are the names that LoadDefaultProperties adds; Measurents and Values skip them.
		/// </summary>
		private bool IsDefaultProperty(PropertyTemplate pt)
		{
			switch (pt.Name)
			{
				case "ItemDate":
				case "ItemApplied":
				case "ItemType":
					return true;
				default:
					return false;
			}
		}

		public RegistrRow CreateObject(Row document)
		{
			// Rows created for a document are linked to it and marked Added.
			RegistrRow rr = CreateObject() as RegistrRow;
			rr.Document = document;
			rr.Type = RegistrRowType.Added;
			return rr;
		}

		public override void InitNew()
		{
			base.InitNew();
			ChapterEditMode = EditMode.InBase;
			this.ChapterType = ChapterType.NonVersionable;
			this.OptimizationOptions.CheckExistance = false;
			// CustomTable here matches ICustomTableChapter.IsCustom returning true.
			this.OptimizationOptions.CustomTable = true;
			this.OptimizationOptions.SaveFlags = false;
			ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.box.png");
			// UpdateOstatok looks up its total chapter by this Type with "_Ostatok" appended.
			Type = "Reg_";
		}

		/// <summary>
		/// Adds part, top-level (empty ParentId) and CreationTime range filters. With measurements,
		/// it groups by them, takes Max for dimensions filtered by equality, and sums the values.
		/// Ungrouped results are sorted newest first.
		/// </summary>
		public ObjectBaseList GetRows(Query q, DateTime start, DateTime end, string[] measurements = null)
		{
			// The PartId and ParentId filters are added only when missing, but both CreationTime
			// bounds are added on every call, so q is changed in place and grows if it is reused.
			if (q.FieldConditions == null || q.FieldConditions.FirstOrDefault(x => x.Field == Fields.PartId) == null)
				q.AddFieldCondition(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));
			if (q.FieldConditions == null || q.FieldConditions.FirstOrDefault(x => x.Field == Fields.ParentId) == null)
				q.AddFieldCondition(new FieldCondition(Fields.ParentId, LogicalOperators.AND, RelationalOperators.Equal, Guid.Empty));
			q.AddFieldCondition(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.GreaterOrEqual, start));
			q.AddFieldCondition(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, end));

			if (measurements != null)
			{
				foreach (string name in measurements)
				{
					// Each requested dimension becomes a group-by field.
					q.AddGroupBy(new GroupField(name, ConditionType.Objects));
				}
				foreach (PropertyTemplate measurement in Measurents)
				{
					if (measurements.Contains(measurement.Name))
						continue;
					PropertyCondition cond = q.propConditions.FirstOrDefault(x => x.PropName == measurement.Name);
					// A dimension that is not grouped but is filtered by equality has one value
					// per group, so Max returns that value; any other dimension gets
					// FieldType.None.
					if (cond != null && cond.RelationalOperator == RelationalOperators.Equal)
						q.AddSelectField(new SelectField(measurement.Name, FieldType.Max, ConditionType.Objects));
					else
						q.AddSelectField(new SelectField(measurement.Name, FieldType.None, ConditionType.Objects));
				}
				foreach (PropertyTemplate pt in Values)
				{
					q.AddSelectField(new SelectField(pt.Name, FieldType.Sum, ConditionType.Objects));
				}
			}

			// Newest-first order is added only if no CreationTime sort is already present.
			if (!q.HasGroups)
			{
				if (q.SortConditions == null || q.SortConditions.FirstOrDefault(x => x.Field == Fields.CreationTime) == null)
					q.AddSortCondition(new SortCondition(Fields.CreationTime, SortOrders.DESC));
			}

			ObjectBaseList result;
			try
			{
				ObjectBaseList rows = Connector.LoadRows(q);
				foreach (DBObject obj in rows)
				{
					// Grouped rows are given fresh ids so that Sum does not treat them as already
					// summed.
					obj.ObjectId = Guid.NewGuid();
				}
				result = rows;
			}
			catch (Exception ex)
			{
				// On failure, the load is tried once more without new ids and the first exception
				// is logged; an exception from the second load propagates.
				ObjectBaseList rows = Connector.LoadRows(q);
				Calculation.Service.LogManager.Add(ex);
				result = rows;
			}
			return result;
		}

		public ObjectBaseList GetRows(PropertyCondition[] propConditions, DateTime start, DateTime end, string[] measurements = null)
		{
			List<FieldCondition> fieldConditions = new List<FieldCondition>();
			// These filters are the ones the Query overload checks for, so PartId and ParentId are
			// not added again, while the CreationTime bounds appear twice with the same values.
			fieldConditions.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));
			fieldConditions.Add(new FieldCondition(Fields.ParentId, LogicalOperators.AND, RelationalOperators.Equal, Guid.Empty));
			fieldConditions.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.GreaterOrEqual, start));
			fieldConditions.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, end));
			SortCondition[] sortConditions = null;
			Query q = new Query(fieldConditions.ToArray(), propConditions, sortConditions, Calculation.Database.ObjectType.Normal);
			q.ChapterGuid = ProductId;
			q.PartId = PartId;
			return GetRows(q, start, end, measurements);
		}

		public ObjectBaseList GetRows(string[] propertyNames, object[] propertyValues, DateTime start, DateTime end, string[] measurements = null)
		{
			List<FieldCondition> fieldConditions = new List<FieldCondition>();
			fieldConditions.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, PartId));
			fieldConditions.Add(new FieldCondition(Fields.ParentId, LogicalOperators.AND, RelationalOperators.Equal, Guid.Empty));
			fieldConditions.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.GreaterOrEqual, start));
			fieldConditions.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, end));
			List<PropertyCondition> propConditions = new List<PropertyCondition>();
			if (propertyNames != null)
			{
				for (int i = 0; i < propertyNames.Length; i++)
				{
					string name = propertyNames[i];
					object value = propertyValues[i];
					// Empty list values add no condition.
					if (value is IList && (value as IList).Count == 0)
						continue;
					PropertyType propType = this.ChapterElement.Properties[name].Type;
					// The first pair gets no logical operator; each later pair is ANDed.
					LogicalOperators logical = i == 0 ? LogicalOperators.NONE : LogicalOperators.AND;
					propConditions.Add(new PropertyCondition(name, PartId, new string[] { this.ChapterElement.Type }, logical, RelationalOperators.Equal, propType, value));
				}
			}
			SortCondition[] sortConditions = null;
			Query q = new Query(fieldConditions.ToArray(), propConditions.ToArray(), sortConditions, Calculation.Database.ObjectType.Normal);
			q.ChapterGuid = ProductId;
			q.PartId = PartId;
			return GetRows(q, start, end, measurements);
		}

		/// <summary>
		/// Matches OptimizationOptions.SaveFlags being set to false in InitNew.
		/// </summary>
		bool ICustomTableChapter.SaveFlags
		{
			get { return false; }
		}

		bool ICustomTableChapter.IsCustom
		{
			get { return true; }
		}

		public RegistrChapter()
		{
		}

		/// <summary>
		/// Orders rows by dimensions in list order. Link dimensions compare by their link value.
		/// </summary>
		private class RegistrRowsComparer : IComparer<DBObject>
		{
			private RegistrChapter ch;
			private PropertyTemplateList Measurents;

			/// <summary>
			/// Without an explicit list, every dimension of the chapter is compared.
			/// </summary>
			public RegistrRowsComparer(RegistrChapter ch)
			{
				this.ch = ch;
				Measurents = ch.Measurents;
			}

			public RegistrRowsComparer(RegistrChapter ch, PropertyTemplateList measurents)
			{
				this.ch = ch;
				Measurents = measurents;
			}

			/// <summary>
			/// The first dimension that differs decides the result, and 0 means the rows are equal
			/// on every listed dimension. For dimensions Store and Item, (S1,I2) against (S1,I1)
			/// ties on Store, so the Item comparison decides. Comparer.Default orders null before
			/// any value and throws if the values are not comparable.
			/// </summary>
			public int Compare(DBObject x, DBObject y)
			{
				int res = 0;
				IElementWithProperties left = x as IElementWithProperties;
				IElementWithProperties right = y as IElementWithProperties;
				foreach (PropertyTemplate pt in Measurents)
				{
					if (pt.Type == PropertyType.Link || pt.Type == PropertyType.ProductLink)
						res = Comparer.Default.Compare(left.GetLinkValue(pt.Name), right.GetLinkValue(pt.Name));
					else
						res = Comparer.Default.Compare(left[pt.Name], right[pt.Name]);
					if (res != 0)
						break;
				}
				return res;
			}
		}

	}
}
