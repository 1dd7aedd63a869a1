// Stand-in for Zyan.Communication.Protocols.Tcp.TcpDuplexClientProtocolSetup (Zyan library).
using System.Runtime.Remoting.Channels;

namespace Zyan.Communication.Protocols.Tcp
{
    /// <summary>
    /// Client side of the TCP protocol. The channel listens too (on a free loopback port), so the
    /// server can call back into the client (events, marshalled objects).
    /// </summary>
    public class TcpDuplexClientProtocolSetup
    {
        private static readonly object sync = new object();
        private static IChannel channel;

        internal void EnsureChannel()
        {
            lock (sync)
            {
                if (channel == null)
                {
                    channel = TcpChannelFactory.Create("zyan_client", 0);
                    ChannelServices.RegisterChannel(channel, false);
                }
            }
        }
    }
}
