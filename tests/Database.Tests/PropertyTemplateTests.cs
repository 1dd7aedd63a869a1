using System;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class PropertyTemplateTests
	{
		public PropertyTemplateTests()
		{
			DataSchema.Instance = new DataSchema();
		}

		[Fact]
		public void ANewRowTakesTheDefaultOfADoublePropertyWithoutDigits()
		{
			ChapterElement chapter = new ChapterElement();
			chapter.Properties.Add(new PropertyTemplate("Qty", "Количество") { Type = PropertyType.Double, DigitsCount = 0, DefaultValue = "5" });
			TestRow row = new TestRow();
			row.Chapter = chapter;

			row.LoadDefaultValues();

			Assert.Equal(5.0, row["Qty"]);
		}

	}
}
