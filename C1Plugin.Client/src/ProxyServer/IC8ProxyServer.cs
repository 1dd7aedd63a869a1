using C1Common;

namespace ProxyServer
{
    /// <summary>
    /// The 1C 8 proxy server published over remoting as "IC8ProxyServer" (C1Connector.GetMyService).
    /// </summary>
    public interface IC8ProxyServer : IC1Connector
    {
    }
}
