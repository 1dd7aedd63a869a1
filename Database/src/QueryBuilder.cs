/*
 * Turns query text and parameter values into executable Query objects against a database
 * connector. The default constructor picks the connector from DataSchema's server flag, and
 * CreateStatement starts a QueryStatement bound to this builder. Compile parses the text with a
 * new QueryParser on each call and attaches the builder's connector to the result.
 */
using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
    public class QueryBuilder
    {
        private static QueryBuilder instance;
        private static QueryBuilder Instance
        {
            get
            {
                if (instance == null)
                    instance = new QueryBuilder();
                return instance;
            }
        }

        IDatabaseConnector connector;

        public QueryStatement CreateStatement(String text, params object[] values)
        {
            return new QueryStatement(this, text, values);
        }

        /// <summary>
        /// Uses DatabaseHelper.Connector outside server mode, and DataSchema.Instance.Connector
        /// when DataSchema reports server mode.
        /// </summary>
        public QueryBuilder()
        {
            if (!DataSchema.Instance.Server)
                Connector = DatabaseHelper.Connector;
            else
                Connector = DataSchema.Instance.Connector;
        }

        public QueryBuilder(IDatabaseConnector connector)
        {
            Connector = connector;
        }

        public IDatabaseConnector Connector
        {
            get => connector;
            set => connector = value;
        }

        /// <summary>
        /// A null values array is replaced with a one-element array holding null before parsing.
        /// The parsed query gets this builder's connector, the same one the parser was created
        /// with.
        /// </summary>
        public Query Compile(String command, ObjectType objType, params object[] values)
        {
            if (values == null)
                values = new object[1];
            QueryParser parser = new QueryParser(Connector);
            Query query = parser.Parse(command, objType, values);
            query.Connector = Connector;
            return query;
        }

        public Query CompileNormal(String command, params object[] values)
        {
            return Compile(command, ObjectType.Normal, values);
        }
    }
}
