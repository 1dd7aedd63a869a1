namespace Proizvodstvo.Plugin.Server
{
    public class PluginStub
    {

    }
}
