using System.Threading;
using Calculation.Interfaces;
using Calculation.Service;
using System.Net.Sockets;
using Proizvodstvo.MobileServer.Interfaces;
using Zyan.Communication.Protocols.Tcp;
using Zyan.Communication;
using Zyan.Communication.Protocols;

namespace Proizvodstvo.Plugin.Server
{
    /// <summary>
    /// Plugin entry points: the mobile server starts with the plugin and stops with it.
    /// </summary>
    public class ProizvodstvoPluginServer : IServerPlugin, IClosePlugin
    {
        private Thread MSThr;

        void IServerPlugin.InitPlugin()
        {
            MobileServer.Init();
        }

        void IClosePlugin.ClosePlugin()
        {
            MobileServer.Stop();
        }
    }
}
