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

		[Fact]
		public void APropertyTakenOffItsParentKeepsWhatItInherited()
		{
			PropertyTemplate parent = new PropertyTemplate("Unit", "Единица") { DefaultValues = "шт" + Environment.NewLine + "кг" };
			PropertyTemplate pt = new PropertyTemplate("Unit", "Единица");
			pt.AssignParent(parent, true);
			pt.SaveFlags = true;

			pt.AssignParent(null, false);

			Assert.Null(pt.Parent);
			Assert.Equal("шт" + Environment.NewLine + "кг", pt.DefaultValues);
			Assert.True(pt.SaveFlags);
		}

		[Fact]
		public void TwoPropertiesWithTheSameUnsetNumberAreTheSame()
		{
			CustomProperty a = new CustomProperty { StringValue = "шт" };
			CustomProperty b = new CustomProperty { StringValue = "шт" };

			Assert.True(a.Same(b));
		}
	}
}
