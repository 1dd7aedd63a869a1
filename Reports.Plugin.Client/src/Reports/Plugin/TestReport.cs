/*
 * Builds a table with Name and Description columns and five rows of i and 34, stores it as "Body",
 * then calls CreateReport(true).
 */
using Calculation.Database;


namespace Reports.Plugin
{
    class TestReport:BaseReport
    {
        public override void Execute()
        {
            Table table = new Table();

            table.AddColumns(new string[] { "Name", "Description" });

            for (int i = 0; i < 5; i++)
            {
                table.AddRow(new object[] { i, 34 });
            }
            Tables.Add("Body", table);
            CreateReport(true);
        }
    }
}
