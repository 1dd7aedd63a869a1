using System.IO;
using Service;

/// <summary>
/// The client with the reports plugin (it searches report scripts for the explorer) on port 36600 and databases velratro_explorer*.
/// </summary>
[Xunit.CollectionDefinition("explorer")]
public class ExplorerCommandsCollection : Xunit.ICollectionFixture<ExplorerCommandsFixture>
{
}

public class ExplorerCommandsFixture : ClientFixture
{
    public ExplorerCommandsFixture() : base(36600, "velratro_explorer")
    {
    }
}
