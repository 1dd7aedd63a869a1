using System;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class FormulaTests
	{
		[Fact]
		public void ScriptPropertyIsComputedFromOtherValues()
		{
			DataSchema.Instance = new DataSchema();
			ChapterElement chapter = new ChapterElement();
			chapter.Properties.Add(new PropertyTemplate("Price", "Цена") { Type = PropertyType.Double });
			chapter.Properties.Add(new PropertyTemplate("Qty", "Количество") { Type = PropertyType.Double });
			PropertyTemplate total = new PropertyTemplate("Total", "Сумма") { Type = PropertyType.Double };
			total.Calculated = true;
			total.ScriptString = "sh.Result = Price * Qty;";
			chapter.Properties.Add(total);
			TestRow row = new TestRow();
			row.Chapter = chapter;
			row["Price"] = 2.5;
			row["Qty"] = 4.0;

			row.RowPropertyHelper.RecalculateValue(total, "Total", 1);

			Assert.Equal(10.0, row["Total"]);
		}
	}
}
