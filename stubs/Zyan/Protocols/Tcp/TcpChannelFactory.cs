// Part of the stand-in for the Zyan library: builds the Remoting TCP channels of the protocol setups.
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace Zyan.Communication.Protocols.Tcp
{
    internal static class TcpChannelFactory
    {
        /// <summary>
        /// A TCP channel with the binary formatter (full type filter), bound to 127.0.0.1.
        /// </summary>
        public static IChannel Create(string name, int port)
        {
            IDictionary properties = new Hashtable();
            properties["name"] = name;
            properties["port"] = port;
            properties["bindTo"] = "127.0.0.1";
            properties["machineName"] = "127.0.0.1";

            var serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            var clientProvider = new BinaryClientFormatterSinkProvider();

            return new TcpChannel(properties, clientProvider, serverProvider);
        }
    }
}
