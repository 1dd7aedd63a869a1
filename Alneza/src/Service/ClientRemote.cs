using System;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using Calculation.Controls;

namespace Calculation.Service
{
    /// <summary>
    /// Server side of IClientRemote: the running client takes the argument of a second start.
    /// </summary>
    class ClientRemote : MarshalByRefObject, IClientRemote
    {
        static TcpChannel channel;

        /// <summary>
        /// Publishes the object as "IClientRemote" on the given port of this machine.
        /// </summary>
        public static void Register(int port)
        {
            if (channel != null)
                return;
            channel = new TcpChannel(port);
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ClientRemote), "IClientRemote", WellKnownObjectMode.Singleton);
        }

        /// <summary>
        /// True when a client already listens on the port.
        /// </summary>
        public static bool IsRunning(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect("localhost", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static void Unregister()
        {
            if (channel == null)
                return;
            ChannelServices.UnregisterChannel(channel);
            channel = null;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void ExecuteArg(string arg)
        {
            LogManager.Add("ExecuteArg " + arg, true);
            Form form = ServiceManager.Instance.MainForm;
            // The call arrives on a remoting thread; the running window is brought forward on its own.
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new MethodInvoker(form.Activate));
        }
    }
}
