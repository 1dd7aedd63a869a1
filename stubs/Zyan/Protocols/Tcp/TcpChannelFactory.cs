// Part of the stand-in for the Zyan library: builds the Remoting TCP channels of the protocol setups.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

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
            LatestTypeHolder.Install(serverProvider);
            var clientProvider = new BinaryClientFormatterSinkProvider();

            return new TcpChannel(properties, clientProvider, serverProvider);
        }
    }

    /// <summary>
    /// A type sent in a call, as its UnitySerializationHolder reads it. Mono binds an assembly name to the first assembly of
    /// that name loaded from bytes, without raising AssemblyResolve (the product reloads its generated Part_&lt;id&gt;.dll when a
    /// part's configuration changes); a type not found there is taken from the latest assembly of the name that has it.
    /// </summary>
    [Serializable]
    internal class LatestTypeHolder : ISerializable, IObjectReference
    {
        private readonly SerializationInfo info;
        private readonly IObjectReference holder;

        private LatestTypeHolder(SerializationInfo info, StreamingContext context)
        {
            this.info = info;
            holder = (IObjectReference)Activator.CreateInstance(typeof(object).Assembly.GetType("System.UnitySerializationHolder"),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { info, context }, null);
        }

        public object GetRealObject(StreamingContext context)
        {
            try
            {
                return holder.GetRealObject(context);
            }
            catch (TypeLoadException)
            {
                string name = new AssemblyName(info.GetString("AssemblyName")).Name;
                Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == name)
                    .Select(a => a.GetType(info.GetString("Data"), false)).LastOrDefault(t => t != null);
                if (type == null)
                    throw;
                return type;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotSupportedException();
        }

        // The server formatter's deserializer (Mono's BinaryCore) reads the holders as this class.
        public static void Install(BinaryServerFormatterSinkProvider provider)
        {
            object core = typeof(BinaryServerFormatterSinkProvider).GetField("_binaryCore", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(provider);
            var formatter = core?.GetType().GetProperty("Deserializer")?.GetValue(core) as BinaryFormatter;
            if (formatter != null)
                formatter.Binder = new Binder { Next = formatter.Binder };
        }

        private class Binder : SerializationBinder
        {
            public SerializationBinder Next;

            public override Type BindToType(string assemblyName, string typeName)
            {
                return typeName == "System.UnitySerializationHolder" ? typeof(LatestTypeHolder) : Next?.BindToType(assemblyName, typeName);
            }
        }
    }
}
