using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class PermissionsChapterTests
	{
		[Fact]
		public void NamedPermissionTakesTheUsersEntryThenTheGroupsThenEverybodys()
		{
			FakeConnector fake = new FakeConnector();
			DatabaseHelper.Connector = FakeConnector.Create(fake);
			DataSchema.Instance = new DataSchema();
			PermissionsChapter chapter = new PermissionsChapter();
			Assert.Null(chapter.HasPermission("CanOpenTreeEditor"));

			UsersGroup group = new UsersGroup { Id = 3 };
			fake.User.Group = group;
			TestRow row = new TestRow();
			row.Permissions.Add(new ObjectPermissions { UserId = 0, Commit = true });
			row.Permissions.Add(new ObjectPermissions { User = group, Commit = false });
			fake.Rows.Add(row);
			Assert.False(chapter.HasPermission("CanOpenTreeEditor"));

			row.Permissions.Add(new ObjectPermissions { User = fake.User, Commit = true });
			Assert.True(chapter.HasPermission("CanOpenTreeEditor"));
		}
	}
}
