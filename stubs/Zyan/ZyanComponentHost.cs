// Stand-in for Zyan.Communication.ZyanComponentHost (Zyan library): a Remoting TCP channel on the
// port of the protocol setup; each component is published under "<host name>/<component name>".
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using Zyan.Communication.Protocols.Tcp;

namespace Zyan.Communication
{
    public class ZyanComponentHost : IDisposable
    {
        private readonly string name;
        private IChannel channel;
        private readonly Dictionary<string, MarshalByRefObject> components = new Dictionary<string, MarshalByRefObject>();
        // Keeps published components alive as long as the host lives (Remoting leases expire otherwise).
        private readonly ClientSponsor sponsor = new ClientSponsor();

        public ZyanComponentHost(string name, TcpDuplexServerProtocolSetup protocolSetup)
        {
            this.name = name;
            channel = protocolSetup.CreateChannel();
            ChannelServices.RegisterChannel(channel, false);
        }

        // Remoting has no log-on, so the stand-in has no session to report in these events.
        public event EventHandler<LoginEventArgs> ClientLoggedOn;
        public event EventHandler<LoginEventArgs> ClientLoggedOff;

        public void RegisterComponent<I, T>()
        {
            RegisterComponent<I, T>(ActivationType.SingleCall);
        }

        public void RegisterComponent<I, T>(ActivationType activationType)
        {
            string uniqueName = typeof(I).FullName;
            if (activationType == ActivationType.Singleton)
                Publish(uniqueName, Activator.CreateInstance(typeof(T), true), typeof(I));
            else
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(T), ObjectUri(uniqueName), WellKnownObjectMode.SingleCall);
        }

        public void RegisterComponent<I, T>(string uniqueName, T instance)
        {
            Publish(uniqueName, instance, typeof(I));
        }

        private void Publish(string uniqueName, object instance, Type interfaceType)
        {
            var component = (MarshalByRefObject)instance;
            lock (components)
            {
                MarshalByRefObject old;
                if (components.TryGetValue(uniqueName, out old))
                {
                    sponsor.Unregister(old);
                    RemotingServices.Disconnect(old);
                }
                RemotingServices.Marshal(component, ObjectUri(uniqueName), interfaceType);
                sponsor.Register(component);
                components[uniqueName] = component;
            }
        }

        private string ObjectUri(string uniqueName)
        {
            return name + "/" + uniqueName;
        }

        public void Dispose()
        {
            lock (components)
            {
                foreach (var component in components.Values)
                {
                    sponsor.Unregister(component);
                    RemotingServices.Disconnect(component);
                }
                components.Clear();
            }
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }
    }
}
