using System;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class QueryParserTests
	{
		readonly IDatabaseConnector connector;

		public QueryParserTests()
		{
			DataSchema.Instance = new DataSchema();
			connector = FakeConnector.Create(new FakeConnector());
		}

		[Fact]
		public void WhereClauseBecomesConditions()
		{
			Query q = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND (Id > ? OR Version <> ?) ORDER BY CreationTime DESC",
				ObjectType.Normal, connector, 5, 10, 2);

			FieldCondition[] conds = q.FieldConditions;
			Assert.Equal(3, conds.Length);
			Assert.Equal(Fields.ParentObjId, conds[0].Field);
			Assert.Equal(RelationalOperators.Equal, conds[0].RelationalOperator);
			Assert.Equal(5, conds[0].Value);
			// The condition type names the table in the SQL text.
			Assert.Equal("Objects", conds[0].Type.ToString());
			Assert.Equal(Fields.Id, conds[1].Field);
			Assert.Equal(LogicalOperators.AND, conds[1].LogicalOperator);
			Assert.Equal(RelationalOperators.Greater, conds[1].RelationalOperator);
			Assert.Equal(1, conds[1].BeginGroupCount);
			Assert.Equal(LogicalOperators.OR, conds[2].LogicalOperator);
			Assert.Equal(RelationalOperators.NotEqual, conds[2].RelationalOperator);
			Assert.Equal(1, conds[2].EndGroupCount);
			Assert.Equal("CreationTime DESC", q.GetOrderString());
			Assert.Contains("ParentObjId = '5' AND (Id > '10' OR Version <> '2')", q.QueryText);
		}

		[Fact]
		public void QueryWithoutSelectIsRejected()
		{
			var e = Assert.Throws<QuerySyntaxException>(() => Query.Create("DELETE FROM Izdelie", ObjectType.Normal, connector));
			Assert.Contains("select", e.Message);
		}

		[Fact]
		public void MissingParameterIsRejected()
		{
			var e = Assert.Throws<QuerySyntaxException>(() => Query.Create("SELECT * FROM Izdelie WHERE Id = ? AND ParentObjId = ?", ObjectType.Normal, connector, 1));
			Assert.Equal("Недостаточно параметров", e.Message);
		}
	}
}
