using System.Collections.Generic;
using System.Text;
using Calculation.Interfaces;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class UserTests
	{
		private readonly FakeConnector fake = new FakeConnector();

		public UserTests()
		{
			DataSchema.Instance = new DataSchema();
			DatabaseHelper.Connector = FakeConnector.Create(fake);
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

		[Fact]
		public void SavingAUserWithANewPasswordKeepsTheClearTextOutOfItsProperties()
		{
			fake.Service = new UserProperties();
			User user = new User { Id = 12, UserCaption = "Кладовщик" };
			user.VisualPassword = "secret";

			Assert.True(user.Save());
			Assert.Equal(Password.MD5Crypt("secret"), user.Password);
			Assert.DoesNotContain("secret", Encoding.UTF8.GetString(user.SaveProperties()));
			Assert.NotEqual("secret", user.DebugPassword);
		}

		private class UserProperties : IUserPropertiesService
		{
			public void SetProperty(int userId, string name, string value) { }
			public string GetProperty(int userId, string name) { return null; }
			public Dictionary<string, string> GetProperties(int userId) { return null; }
		}
	}
}
