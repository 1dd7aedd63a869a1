using System.Text;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class UserTests
	{
		public UserTests()
		{
			DataSchema.Instance = new DataSchema();
			DatabaseHelper.Connector = FakeConnector.Create(new FakeConnector());
		}

		[Fact]
		public void SavingAUserWhosePasswordWasNotRetypedKeepsTheMaskOutOfItsProperties()
		{
			// a user as the server sends it: its password hash, shown as a mask
			User user = new User { Id = 12, UserCaption = "Кладовщик" };
			user.Password = "hash";
			Assert.Equal("***", user.VisualPassword);

			Assert.True(user.Save());
			Assert.Equal("hash", user.Password);
			Assert.DoesNotContain("***", Encoding.UTF8.GetString(user.SaveProperties()));
		}
	}
}
