using C1.Plugin;
using Calculation;
using Calculation.Database.Interfaces;
using Calculation.Service;
using Service;
using Xunit;

/// <summary>
/// The ways to 1C outside test mode: the web service and the COM bridge.
/// </summary>
[Collection("c1")]
public class ConnectionTests
{
    private readonly IERPConnector connector;

    public ConnectionTests(C1Fixture fixture)
    {
        fixture.LoggedIn();
        C1Plugin.Instance.Options.TestMode = false;
        connector = (IERPConnector)ServiceProvider.GetService(typeof(IERPConnector));
    }

    [Fact]
    public void WebServiceIsRefusedWhileTheServerIsUnlicensed()
    {
        C1Plugin.Instance.Options.ConnectType = C1ConnectType.Web;
        C1Plugin.Instance.Options.WebServicePath = "http://127.0.0.1:1/ws?wsdl";
        var error = Assert.Throws<NotifyException>(() => connector.ExecuteMethod("Normi", new DObject(), true));
        Assert.Contains("Не активирована лицензия", error.Message);
    }

    [Fact]
    public void ComBridgeIsNotFoundWithoutCom()
    {
        C1Plugin.Instance.Options.ConnectType = C1ConnectType.Ole;
        Assert.Null(connector.ExecuteMethod("Normi", new DObject(), true));
    }
}
