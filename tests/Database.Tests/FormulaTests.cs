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

		[Fact]
		public void CalculatedPropertyReadAgainInTheSamePassKeepsItsValue()
		{
			DataSchema.Instance = new DataSchema();
			ChapterElement chapter = new ChapterElement();
			chapter.Properties.Add(new PropertyTemplate("Price", "Цена") { Type = PropertyType.Double });
			PropertyTemplate total = new PropertyTemplate("Total", "Сумма") { Type = PropertyType.Double };
			total.Calculated = true;
			total.ScriptString = "sh.Result = Price * 2;";
			chapter.Properties.Add(total);
			TestRow row = new TestRow();
			row.Chapter = chapter;
			row["Price"] = 2.5;
			row.RecalcId = 1;
			row.RowPropertyHelper.RecalculateValue(total, "Total", 1);

			Assert.Equal(5.0, row.RowPropertyHelper.GetValue("Total", PropertyType.Double, 0, row["Total"], true, false));
		}

		[Fact]
		public void MultiValueEnumTakesASingleNumber()
		{
			TestRow row = new TestRow();
			MultiValueInteger value = Assert.IsType<MultiValueInteger>(row.RowPropertyHelper.SetMultiValue(PropertyType.Enum, true, 0, 3, null, "State"));
			Assert.Equal(3, value.Value);
		}

		[Fact]
		public void NullLongPropertyGivesALong()
		{
			TestRow row = new TestRow();
			Assert.IsType<long>(row.RowPropertyHelper.GetNullValue(null, PropertyType.Long));
		}

		[Fact]
		public void CopiedAdditionalPropertyLeavesTheSourceRowsOwn()
		{
			DataSchema.Instance = new DataSchema();
			TestRow source = new TestRow();
			source.Chapter = new ChapterElement();
			AdditionalProperty prop = new AdditionalProperty();
			prop.PropertyTemplate = new PropertyTemplate("Color", "Цвет") { Type = PropertyType.String };
			prop.Value = "red";
			prop.Parent = source;
			source.RowPropertyHelper.AddAdditionalProperty(prop);
			TestRow row = new TestRow();

			row.RowPropertyHelper.CopyAdditionalProperties(source.RowPropertyHelper, null);

			AdditionalProperty copy = Assert.IsType<AdditionalProperty>(row.RowPropertyHelper.GetAdditionalProperty("Color"));
			Assert.Same(source, prop.Parent);
			Assert.Same(row, copy.Parent);
			Assert.Equal("red", copy.Value);
		}
	}
}
