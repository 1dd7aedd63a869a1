using System;
using System.Text;

namespace Calculation.Database
{
    /// <summary>
    /// Warunki zapytania
    /// </summary>
    [Serializable]
    public class BaseCondition
	{
		/// <summary>
		/// Warunek logiczny
		/// </summary>
		public object Value;
		/// <summary>
		/// Warunek logiczny
		/// </summary>
		public object Value2;
		/// <summary>
		/// Internal so derived constructors can assign it directly; the public setter writes the
		/// same field.
		/// </summary>
		internal LogicalOperators lo;
        /// <summary>
        /// Operator łączący warunek logiczny z wartością
        /// </summary>
        public LogicalOperators LogicalOperator
        {
            get { return lo; }
            set { lo = value; }
        }
		
		protected RelationalOperators ro;
        /// <summary>
        /// Operator łączący warunek logiczny z wartością
        /// </summary>
        public RelationalOperators RelationalOperator
        {
            get { return ro; }
            // Only this assembly can change the operator after construction.
            internal set { ro = value; }
        }

        internal Query q;

        /// <summary>
        /// Sprawdza czy warunek zapytania może być użyty
        /// </summary>
        /// <returns></returns>
        public virtual bool CanUse()
        {
            // Only an In condition whose value is an empty array is rejected. A null value, or any
            // value that is not an array, still counts as usable.
            if (RelationalOperator == RelationalOperators.In)
            {
                if (Value is Array)
                {
                    Array array = Value as Array;
                    // A zero-length array would give an empty In list, so the condition is
                    // reported as unusable.
                    return array.Length > 0;
                }
                else return true;
            }
            return true;
        }

        internal string GetStartBracket()
        {
            // A count above zero takes precedence over the flag. BeginGroup alone gives one
            // bracket, and a count of 3 gives "(((".
            if (BeginGroup || BeginGroupCount > 0)
            {
                // The flag with a zero count means exactly one opening bracket.
                if (BeginGroupCount == 0) return "(";
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < BeginGroupCount; i++)
                    {
                        sb.Append("(");
                    }
                    return sb.ToString();
                }
            }
            else return "";
        }

        internal string GetEndBracket()
        {
            // Mirrors GetStartBracket: EndGroupCount of 2 gives "))", and EndGroup alone gives
            // ")".
            if (EndGroup || EndGroupCount > 0)
            {
                if (EndGroupCount == 0) return ")";
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < EndGroupCount; i++)
                    {
                        sb.Append(")");
                    }
                    return sb.ToString();
                }
            }
            else return "";
        }

        /// <summary>
        /// Link constructors switch this to Links; every other constructor keeps Objects.
        /// </summary>
        public ConditionType Type = ConditionType.Objects;

        /// <summary>
        /// -1 means no position was given; only the grouping constructors set it.
        /// </summary>
        public int Index = -1;
        /// <summary>
        /// Czy zaczyna się grupa wyrażeń?
        /// </summary>
        public bool BeginGroup = false;
        /// <summary>
        /// Czy kończy się grupa wyrażeń?
        /// </summary>
        public bool EndGroup = false;

        /// <summary>
        /// Counts allow several nested groups to open or close on one condition; zero falls back to
        /// the boolean flags.
        /// </summary>
        public int BeginGroupCount = 0;
        public int EndGroupCount = 0;
    }

    [Serializable]
    public class FieldCondition : BaseCondition
    {
        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="field">Nazwa pola</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="value">Wartość porównywana</param>
        public FieldCondition(Fields field, LogicalOperators lo, RelationalOperators ro, object value):
            this(field, lo, ro)
        {
            Value = value;
        }

		/// <summary>
		/// Określa warunki zapytania 
		/// </summary>
		/// <param name="field">Nazwa pola</param>
		/// <param name="lo">Operator łączący warunek logiczny z wartością</param>
		/// <param name="ro">Operator logiczny</param>
		/// <param name="value">Wartość porównywana</param>
		/// <param name="value2">Druga wartość porównywana</param>
		public FieldCondition(Fields field, LogicalOperators lo, RelationalOperators ro, object value, object value2)
            : this(field, lo, ro, value)
		{
			Value2 = value2;
		}

        /// <summary>
        /// Określa warunki zapytania 
        /// </summary>
        /// <param name="field">Nazwa pola</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="value">Wartość porównywana</param>
        /// <param name="value2">Druga wartość porównywana</param>
        /// <param name="beginGroup">Czy zaczyna się grupa wyrażeń?</param>
        /// <param name="endGroup">Czy kończy się grupa wyrażeń?</param>
        public FieldCondition(Fields field, LogicalOperators lo, RelationalOperators ro, object value, object value2, bool beginGroup, bool endGroup, int index)
            : this(field, lo, ro, value, value2)
        {
            BeginGroup = beginGroup;
            EndGroup = endGroup;
            Index = index;
        }

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="field">Nazwa pola</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        public FieldCondition(LinkFields field, LogicalOperators lo, RelationalOperators ro)
        {
            // Marks the condition as a link condition, so Field keeps its default value and
            // LinkField is what applies.
            Type = ConditionType.Links;
            LinkField = field;
            this.lo = lo;
            this.ro = ro;
        }

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="field">Nazwa pola</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="value">Wartość porównywana</param>
        public FieldCondition(LinkFields field, LogicalOperators lo, RelationalOperators ro, object value) :
            this(field, lo, ro)
        {
            Value = value;
        }

		/// <summary>
		/// Określa warunki zapytania 
		/// </summary>
		/// <param name="field">Nazwa pola</param>
		/// <param name="lo">Operator łączący warunek logiczny z wartością</param>
		/// <param name="ro">Operator logiczny</param>
		/// <param name="value">Wartość porównywana</param>
		/// <param name="value2">Druga wartość porównywana</param>
		public FieldCondition(LinkFields field, LogicalOperators lo, RelationalOperators ro, object value, object value2)
            : this(field, lo, ro, value)
		{
			Value2 = value2;
		}

        /// <summary>
        /// Określa warunki zapytania 
        /// </summary>
        /// <param name="field">Nazwa pola</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="value">Wartość porównywana</param>
        /// <param name="value2">Druga wartość porównywana</param>
        /// <param name="beginGroup">Czy zaczyna się grupa wyrażeń?</param>
        /// <param name="endGroup">Czy kończy się grupa wyrażeń?</param>
        public FieldCondition(LinkFields field, LogicalOperators lo, RelationalOperators ro, object value, object value2, bool beginGroup, bool endGroup, int index)
            : this(field, lo, ro, value, value2)
        {
            BeginGroup = beginGroup;
            EndGroup = endGroup;
            Index = index;
        }

        private Fields field;
        /// <summary>
        /// Nazwa warunku
        /// </summary>
        public Fields Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Sets the operators only; Type stays Objects, so this condition targets an object field.
        /// </summary>
        public FieldCondition(Fields field, LogicalOperators lo, RelationalOperators ro)
        {
            this.field = field;
            this.lo = lo;
            this.ro = ro;
        }

        private LinkFields linkField;
        public LinkFields LinkField
        {
            get { return linkField; }
            set { linkField = value; }
        }
    }

    /// <summary>
    /// Warunek zapytania dotyczący własności
    /// </summary>
    [Serializable]
    public class PropertyCondition : BaseCondition
    {
        private QueryPropertyType qPropType;
        private string propName;
        private bool ignore = false;

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="partId">Index części</param>
        /// <param name="chapterType">Typ rozdziału</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="propType">Typ własności</param>
        /// <param name="value">Wartość porównywana</param>
        public PropertyCondition(string propName, int partId, string[] chapterType, LogicalOperators lo, RelationalOperators ro, PropertyType propType, object value) :
            this(propName, partId, chapterType, lo, ro, propType)
        {
            Value = value;
        }

        /// <summary>
        /// Określa warunki zapytania 
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="partId">Index części</param>
        /// <param name="chapterType">Typ rozdziału</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="propType">Typ własności</param>
        /// <param name="value">Wartość porównywana</param>
        /// <param name="value2">Druga wartość porównywana</param>
        public PropertyCondition(string propName, int partId, string[] chapterType, LogicalOperators lo, RelationalOperators ro, PropertyType propType, object value, object value2):
            this(propName, partId, chapterType, lo, ro, propType, value)
        {
            Value2 = value2;
        }

        internal PropertyType? propertyType = null;
        internal string[] chapterType = null;
        private int partId = -1;

        public PropertyCondition(string propName, int partId, string[] chapterType, LogicalOperators lo, RelationalOperators ro, PropertyType propType)
        {
            this.propName = propName;
            this.propertyType = propType;
            this.lo = lo;
            this.ro = ro;
            this.chapterType = chapterType;
            // PartId stays -1 only when the other constructor, which never sets it, is used.
            PartId = partId;
            // Update must run after propertyType is assigned, because it reads propertyType.Value.
            Update();
        }

        internal void Update()
        {
            // propertyType.Value throws if propertyType is null. A type not listed leaves
            // qPropType at its default.
            switch (propertyType.Value)
            {
                // Numeric and boolean types share the double value column kind.
                case PropertyType.Integer:
                case PropertyType.Double:
                case PropertyType.Boolean:
                case PropertyType.Long:
                    qPropType = QueryPropertyType.DoubleValue;
                    break;
                // Both link kinds map to the link value column kind.
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    qPropType = QueryPropertyType.LinkValue;
                    break;
                case PropertyType.String:
                    qPropType = QueryPropertyType.StringValue;
                    break;
            }
        }

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="value">Wartość porównywana</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        public PropertyCondition(string propName, object value, LogicalOperators lo, RelationalOperators ro)
        {
            this.propName = propName;
            this.lo = lo;
            this.ro = ro;
            Value = value;
        }

        /// <summary>
        /// Określa rodzaj własności dla zapytania
        /// </summary>
        public QueryPropertyType PropType
        {
            get
            {
                return qPropType;
            }
        }
        /// <summary>
        /// Nazwa określonej właściowości
        /// </summary>
        public string PropName
        {
            get
            {
                return propName;
            }
        }

        /// <summary>
        /// Index części zawierającej daną własność
        /// </summary>
        public int PartId
        {
            get { return partId; }
            set { partId = value; }
        }

        public string[] ChapterType
		{
			get { return chapterType; }
		}

        /// <summary>
        /// A flag for the query builder; nothing in this class reads it.
        /// </summary>
        public bool Ignore
        {
            get => ignore;
            set => ignore = value;
        }
    }

    /// <summary>
    /// Warunek zapytania dotyczący własności użytkownika
    /// </summary>
    [Serializable]
    public class CustomPropertyCondition : BaseCondition
    {
        private QueryPropertyType qPropType;
        private string propName;

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="propType">Typ własności</param>
        /// <param name="value">Wartość porównywana</param>
        public CustomPropertyCondition(string propName, LogicalOperators lo, RelationalOperators ro, PropertyType propType, object value) :
            this(propName, lo, ro, propType)
        {
            Value = value;
        }

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="propType">Typ własności</param>
        /// <param name="value">Wartość porównywana</param>
        /// <param name="value2">Druga wartość porównywana</param>
        public CustomPropertyCondition(string propName, LogicalOperators lo, RelationalOperators ro, PropertyType propType, object value, object value2) :
            this(propName, lo, ro, propType, value)
        {
            Value2 = value2;
        }

        /// <summary>
        /// Określa warunki zapytania
        /// </summary>
        /// <param name="propName">Nazwa własności</param>
        /// <param name="lo">Operator łączący warunek logiczny z wartością</param>
        /// <param name="ro">Operator logiczny</param>
        /// <param name="propType">Typ własności</param>
        public CustomPropertyCondition(string propName, LogicalOperators lo, RelationalOperators ro, PropertyType propType)
        {
            this.propName = propName;
            this.lo = lo;
            this.ro = ro;
            // Same mapping as PropertyCondition.Update. Any type not listed leaves qPropType at
            // its enum default.
            switch (propType)
            {
                case PropertyType.Integer:
                case PropertyType.Double:
                case PropertyType.Boolean:
                case PropertyType.Long:
                    qPropType = QueryPropertyType.DoubleValue;
                    break;
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    qPropType = QueryPropertyType.LinkValue;
                    break;
                case PropertyType.String:
                    qPropType = QueryPropertyType.StringValue;
                    break;
            }
        }

        /// <summary>
        /// Określa rodzaj własności dla zapytania
        /// </summary>
        public QueryPropertyType PropType
        {
            get
            {
                return qPropType;
            }
        }
        /// <summary>
        /// Nazwa określonej własności użytkownika
        /// </summary>
        public string PropName
        {
            get
            {
                return propName;
            }
        }
    }
}
