using System.Collections.Generic;
using Calculation.Database.Filters;
using Xunit;

namespace Database.Tests
{
	public class ColumnFilterTests
	{
		[Fact]
		public void ColumnSettingsSurviveTheStoredForm()
		{
			LinkGridColumnFilter filter = new LinkGridColumnFilter();
			filter.VisibleFields.Add(new Prop("Group0", "Группа 0", false) { IsGroup = true, Frozen = FrozenType.Left });
			filter.VisibleFields.Add(new Prop("Price", "Цена", true) { Level = 1, Visible = false, Bold = true, EnableEdit = false, GroupIndex = 0,
				SumType = SumType.Both, SummaryItemType = SummaryFunction.Average, SummaryDisplayFormat = "{0:N2}" });
			filter.ColumnsWidths["Price.L"] = 120;

			BaseObjectLinkColumnFilter copy = new LinkGridColumnFilter().GetObject(filter.GetString());

			Assert.IsType<LinkGridColumnFilter>(copy);
			Assert.Equal(2, copy.VisibleFields.Count);
			Prop group = copy.VisibleFields[0];
			Assert.True(group.IsGroup);
			Assert.Equal(FrozenType.Left, group.Frozen);
			Assert.Null(group.Bold);
			Prop price = copy.VisibleFields[1];
			Assert.Equal("Price.L", price.Key);
			Assert.Equal(1, price.Level);
			Assert.False(price.Visible);
			Assert.True(price.Bold);
			Assert.False(price.EnableEdit);
			Assert.Equal(0, price.GroupIndex);
			Assert.Equal(SumType.Both, price.SumType);
			Assert.Equal(SummaryFunction.Average, price.SummaryItemType);
			Assert.Equal("{0:N2}", price.SummaryDisplayFormat);
			Assert.Equal(120, copy.ColumnsWidths["Price.L"]);
			Assert.True(copy.HasGroups);
			Assert.Equal(2, copy.LevelsCount);
		}

		[Fact]
		public void EditingACloneLeavesTheFilterAsItWas()
		{
			ObjectColumnFilter filter = new ObjectColumnFilter();
			filter.VisibleFields.Add(new Prop("Caption", "Заголовок", false));
			filter.ColumnsWidths["Caption.O"] = 1.0;

			BaseObjectLinkColumnFilter clone = filter.Clone();
			clone.VisibleFields[0].Visible = false;
			clone.VisibleFields.Add(new Prop("Name", false));
			clone.ColumnsWidths["Caption.O"] = 200;

			Assert.IsType<ObjectColumnFilter>(clone);
			Assert.Single(filter.VisibleFields);
			Assert.True(filter.VisibleFields[0].Visible);
			Assert.Equal(1.0, filter.ColumnsWidths["Caption.O"]);
			Assert.False(filter.HasGroups);
		}

		[Fact]
		public void PropsMatchByNameAndKind()
		{
			List<Prop> list = new List<Prop> { new Prop("Mat", false), new Prop("Mat.Price", false), new Prop("Mat", true) };

			Assert.Equal(2, new Prop("Mat", "Материал", true).IndexOf(list));
			Assert.Equal(1, new Prop("Mat.Price", false).IndexOf(list));
			Assert.False(new Prop("Price", false).Contains(list));
			Assert.Equal("Mat.L", list[2].KeyFirst);
			Assert.Equal("Price.O", list[1].KeySecond);
			Assert.Equal(".O", list[0].KeySecond);
		}
	}
}
