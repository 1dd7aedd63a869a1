using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Setting;
using Calculation.Database;
using Xunit;

/// <summary>
/// A user made in the users window logs in without a command the options hide from him.
/// </summary>
[Collection("screens")]
public class UserCommandTests
{
    private readonly MainForm form;

    public UserCommandTests(ScreensFixture fixture)
    {
        form = fixture.Opened();
    }

    private static void Execute(BaseForm window, string command)
    {
        window.Execute(window.FindCommand(command));
    }

    [Fact]
    public void CommandHiddenFromANewUserIsHiddenWhenHeLogsIn()
    {
        Dialogs.Answer<UsersConfig>(DialogResult.OK, d =>
        {
            Execute(d, "Users_AddGroup");
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Кассиры";
            Execute(d, "Users_AddUser");
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Кассир";
        });
        Dialogs.Run(() => form.Execute(form.FindCommand("Users")));
        User user = DataSchema.Instance.AllUsers.Cast<User>().Single(u => u.UserCaption == "Кассир");

        // as the options' command visibility dialog leaves it: the user may not see "Briefcase"
        var hidden = new ObjectPermissionsList(User.CurrentUser) { new ObjectPermissions(null, user, false) { View = false } };
        CommandsOptions.Instance.InVisibleCommandsDict["Briefcase"] = hidden;
        CommandsOptions.Instance.Save();
        try
        {
            Assert.True(form.OpenProject("Кассир", "", false));
            Assert.Equal("Кассир", User.CurrentUser.UserCaption);
            form.UpdateSystemStatus();
            Assert.False(form.FindCommand("Briefcase").Visible);
        }
        finally
        {
            Assert.True(form.OpenProject("Admin", ClientFixture.AdminPassword, true));
        }
        form.UpdateSystemStatus();
        Assert.True(form.FindCommand("Briefcase").Visible);
    }
}
