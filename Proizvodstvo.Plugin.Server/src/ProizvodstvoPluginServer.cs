using System.Threading;
using Calculation.Interfaces;
using Calculation.Service;
using Calculation.Database;
using Service;
using System.Net.Sockets;
using Proizvodstvo.MobileServer.Interfaces;
using Zyan.Communication.Protocols.Tcp;
using Zyan.Communication;
using Zyan.Communication.Protocols;

namespace Proizvodstvo.Plugin.Server
{
    /// <summary>
    /// Plugin entry points: the production part is configured and the mobile server started with the plugin; the
    /// mobile server stops with it.
    /// </summary>
    public class ProizvodstvoPluginServer : IServerPlugin, IServerPlugin1, IClosePlugin
    {
        private Thread MSThr;

        void IServerPlugin.InitPlugin()
        {
            MobileServer.Init();
        }

        void IServerPlugin1.AfterLoadServer()
        {
            // In the server, the production part gets what it lacks of the plugin's configuration, once every plugin has
            // registered its data types (the part's chapters load with them).
            if (DataSchema.Instance != null && DataSchema.Instance.Server && DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart) is Part part)
                PartConfiguration.Apply(part, DataSchema.Instance.Connector);
        }

        void IClosePlugin.ClosePlugin()
        {
            MobileServer.Stop();
        }
    }
}
