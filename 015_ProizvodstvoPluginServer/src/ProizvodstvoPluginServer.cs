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
    /// Plugin entry points; both hooks are currently empty.
    /// </summary>
    public class ProizvodstvoPluginServer : IServerPlugin, IClosePlugin
    {
        private Thread MSThr;

        void IServerPlugin.InitPlugin()
        {
        }

        void IClosePlugin.ClosePlugin()
        {
        }
    }
}
