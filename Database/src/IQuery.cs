/*
 * Holds the pieces of parsed and composed queries. SelectQuery gathers fields, a table name and
 * Where conditions, and Where filters a Row by exact string match on one field. QueryStatement
 * builds query text step by step: And returns a new statement with a condition and its parameter
 * values appended, and GetQueryNormal hands the text and values to the QueryBuilder for compiling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Interfaces;

namespace Calculation.Database
{
    public class QuerySyntaxException : Exception
    {
        public QuerySyntaxException(String message) : base(message) { }
    }

    class SelectQuery : IQuery
    {
        public List<Where> Wheres { get; set; }
        public List<String> Fields { get; set; }
        public String TableName { get; set; }
        /// <summary>
        /// When true, the select takes every field instead of the names listed in Fields.
        /// </summary>
        public bool SelectAll = false;

        public SelectQuery()
        {
            Wheres = new List<Where>();
            Fields = new List<string>();
        }
    }

    class Where
    {
        public String Field;
        public String Value;

        /// <summary>
        /// Casts the row's field value to String and compares it by value with Value; the row
        /// passes only on an exact match.
        /// </summary>
        public bool Filter(Row r)
        {
            if ((String)r[Field] != Value)
            {
                return false;
            }
            return true;
        }
    }

    class Set
    {
        public String Field { get; set; }
        public String Value { get; set; }
    }

    public class QueryStatement
    {
        private QueryBuilder _builder;
        private String _text;
        private List<object> _values = new List<object>();

        /// <summary>
        /// Copies the values array into a new list, so later changes to the caller's array do not
        /// reach the statement.
        /// </summary>
        public QueryStatement(QueryBuilder builder, String text, Object[] values)
        {
            Text = text;
            Values = new List<object>(values);
            Builder = builder;
        }

        /// <summary>
        /// Компилирует в обычный запрос, т.е. не обращающийся к тем таблицам, к которым стоит impersonate
        /// для этого текущий пользователь в запросе не указан 
        /// </summary>
        /// <returns></returns>
        public Query GetQueryNormal()
        {
            return Builder.CompileNormal(Text, Values.ToArray());
        }

        /// <summary>
        /// Returns a new statement and leaves this one unchanged. WHERE is appended only while the
        /// statement has no values yet, and " AND " is prefixed unless the text already ends with
        /// WHERE or the condition starts with "AND ". Example: "SELECT * FROM T" with And("A = ?",
        /// 1) gives "SELECT * FROM T WHERE A = ?" with values [1]; a further And("B = ?", 2) gives
        /// "... WHERE A = ? AND B = ?" with values [1, 2].
        /// </summary>
        public QueryStatement And(String text, params object[] values)
        {
            string t2 = Text;
            if (Values.Count == 0)
            {
                if (!t2.TrimEnd().EndsWith(" WHERE"))
                {
                    t2 += " WHERE ";
                }
            }
            if (!text.TrimStart().StartsWith("AND "))
            {
                if (!t2.TrimEnd().EndsWith(" WHERE"))
                {
                    text = " AND " + text;
                }
            }
            t2 += text;
            List<object> t7 = new System.Collections.Generic.List<object>(Values);
            t7.AddRange(values);
            return new QueryStatement(Builder, t2, t7.ToArray());
        }

        public String Text
        {
            get => _text;
            set => _text = value;
        }
        public List<object> Values
        {
            get => _values;
            set => _values = value;
        }
        public QueryBuilder Builder
        {
            get => _builder;
            set => _builder = value;
        }
    }
}
