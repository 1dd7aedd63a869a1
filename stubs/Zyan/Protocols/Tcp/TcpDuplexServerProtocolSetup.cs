// Stand-in for Zyan.Communication.Protocols.Tcp.TcpDuplexServerProtocolSetup (Zyan library).
using System.Runtime.Remoting.Channels;

namespace Zyan.Communication.Protocols.Tcp
{
    /// <summary>
    /// Server side of the TCP protocol: a Remoting TCP channel on the given port, loopback only.
    /// </summary>
    public class TcpDuplexServerProtocolSetup
    {
        public TcpDuplexServerProtocolSetup(int port)
        {
            TcpPort = port;
        }

        public int TcpPort { get; private set; }

        internal IChannel CreateChannel()
        {
            return TcpChannelFactory.Create("zyan_host_" + TcpPort, TcpPort);
        }
    }
}
