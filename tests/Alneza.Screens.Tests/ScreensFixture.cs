using Calculation;
using Calculation.Database;
using Service;

[Xunit.CollectionDefinition("screens")]
public class ScreensCollection : Xunit.ICollectionFixture<ScreensFixture>
{
}

public class ScreensFixture : ClientFixture
{
    public ScreensFixture() : base(36400, "velratro_screens") { }

    // The production part, open as the active one.
    public MainForm Opened()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        return Form;
    }
}
