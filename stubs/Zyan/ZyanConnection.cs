// Stand-in for Zyan.Communication.ZyanConnection (Zyan library): the url "tcpex://host:port/HostName"
// is mapped to the Remoting url "tcp://host:port/HostName"; a proxy is Activator.GetObject of
// "<url>/<component name>".
using System;
using Zyan.Communication.Protocols.Tcp;

namespace Zyan.Communication
{
    public class ZyanConnection : IDisposable
    {
        private readonly string serverUrl;

        public ZyanConnection(string serverUrl, TcpDuplexClientProtocolSetup protocolSetup)
        {
            protocolSetup.EnsureChannel();
            this.serverUrl = "tcp://" + serverUrl.Substring(serverUrl.IndexOf("://") + 3).TrimEnd('/');
        }

        public T CreateProxy<T>()
        {
            return CreateProxy<T>(typeof(T).FullName, false);
        }

        public T CreateProxy<T>(string uniqueName, bool implicitTransactionTransfer)
        {
            return (T)Activator.GetObject(typeof(T), serverUrl + "/" + uniqueName);
        }

        /// <summary>
        /// The stand-in keeps no list of the server's components on the client: proxies are made by name.
        /// </summary>
        public void RefreshRegisteredComponents()
        {
        }

        /// <summary>
        /// Proxies hold no session; the client channel stays for the other connections of the process.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
