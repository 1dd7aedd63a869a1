/*
 * Hosts a Zyan TCP duplex component host on the port read from the options file, and also serves
 * raw sockets through a framed request loop backed by a shared connection registry. Init builds
 * the host and registers ProizvodstvoZyanConnection under IZyanConnection. AcceptingSockets reads
 * requests from one socket, passes each to ProizvodstvoZyanConnection.SendData or Disconnect, and
 * writes a RESULT frame back. UpdateConnections keeps the registry under a lock, and
 * CheckConnections calls it every 100 ms until StopServer is set. Stop sets that flag and releases
 * the listener and host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Proizvodstvo.MobileServer.Interfaces;
using Zyan.Communication.Protocols.Tcp;
using Zyan.Communication;
using Zyan.Communication.Protocols;
using Calculation.Service;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Threading;

namespace Proizvodstvo.Plugin.Server
{
    class MobileServer
    {
        /// <summary>
        /// Passed as the second argument to every LogManager.Add call in this class.
        /// </summary>
        internal static bool m_bLogForce = true;
        internal static string pathToFile = @"C:\documents\visual studio 2015\Projects\App3\App3\bin\Release\AlnezaMobile.App-Signed.apk";
        private static bool stopServer = false;
        /// <summary>
        /// Within this class the list changes only inside UpdateConnections, while its lock is
        /// held.
        /// </summary>
        public static List<Connection> connections = new List<Connection>();
        private static TcpListener listener;
        private static ZyanComponentHost host;

        /// <summary>
        /// Pairs a socket with its thread, so pruning can abort the thread once the socket drops.
        /// </summary>
        public class Connection
        {
            private Thread thread;
            private Socket socket;

            public Thread Thread
            {
                get
                {
                    return thread;
                }

                set
                {
                    thread = value;
                }
            }

            public Socket Socket
            {
                get
                {
                    return socket;
                }

                set
                {
                    socket = value;
                }
            }
        }

        /// <summary>
        /// Skips IPv6 entries and returns the first IPv4 address; it throws if there is none.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("Local IP Address Not Found!");

        }

        public static void Init()
        {
            try
            {
                // A failure at any step is logged by the catch, and the steps after it stay
                // undone, so the host may be null or have no handlers.
                int port = Convert.ToInt32(OptionsFile.GetProperty("PORT"));

                TcpDuplexServerProtocolSetup protocol = new TcpDuplexServerProtocolSetup(port);
                host = new ZyanComponentHost("ZyanDemo", protocol);
                host.RegisterComponent<IZyanConnection, ProizvodstvoZyanConnection>();

                host.ClientLoggedOn += host_ClientLoggedOn;
                host.ClientLoggedOff += host_ClientLoggedOff;
            }
            catch (Exception ex)
            {
                LogManager.Add("Error..... " + ex.StackTrace, m_bLogForce);
                return;
            }
        }

        private static void host_ClientLoggedOff(object sender, LoginEventArgs e)
        {
        }

        private static void host_ClientLoggedOn(object sender, LoginEventArgs e)
        {
        }

        /// <summary>
        /// Each pass reads one request frame and writes one reply; any exception, including end of
        /// stream when the client closes, ends the loop, and finally unregisters and closes the
        /// socket.
        /// </summary>
        private static void AcceptingSockets(object socket)
        {
            try
            {
                var s = socket as Socket;
                var st = new NetworkStream(s);
                var br = new BinaryReader(st);
                var bw = new BinaryWriter(st);
                byte[] data = null;
                while (s.Connected)
                {
                    // Request frame: a length-prefixed string name, a little-endian Int32 payload
                    // length, then the payload bytes.
                    var name = br.ReadString();
                    var length = br.ReadInt32();
                    // Read in parts, so the buffer grows with the bytes that arrive and not with
                    // the length the client claims; a negative length throws and ends the loop.
                    var ms = new MemoryStream();
                    // Example: a length of 200000 gives a 65536-byte part, three full reads, then
                    // a final read of 3392 bytes; a length of 0 gives an empty part, and no read
                    // happens.
                    var part = new byte[Math.Min(length, 65536)];
                    int read;
                    // If Read returns 0 because the stream closed, the loop stops early and the
                    // shorter payload is still dispatched.
                    while (ms.Length < length && (read = br.Read(part, 0, (int)Math.Min(part.Length, length - ms.Length))) > 0)
                        ms.Write(part, 0, read);
                    var obj = ms.ToArray();
                    // A new instance is made for every request, DISCONNECT included.
                    var pc = new ProizvodstvoZyanConnection();
                    if (name == "DISCONNECT")
                    {
                        data = Disconnect(s);
                    }
                    else
                    {
                        data = pc.SendData(name, obj);
                    }
                    // The reply mirrors the request frame; Flush sends it before the next
                    // ReadString blocks.
                    bw.Write("RESULT");
                    bw.Write(data.Length);
                    bw.Write(data);
                    bw.Flush();
                    LogManager.Add("\nSent To Client", m_bLogForce);
                }
            }
            catch (Exception ex)
            {
                LogManager.Add(ex.Message, m_bLogForce);
            }
            finally
            {
                // Cast again because the try block's variable is out of scope here; it is null if
                // the argument was not a Socket.
                var s = socket as Socket;
                if (s != null)
                {
                    UpdateConnections(null, s);
                    s.Close();
                }
            }
        }

        /// <summary>
        /// Removes the registry entry and returns a single-byte array as the reply; the session
        /// loop keeps running while the socket stays connected.
        /// </summary>
        private static byte[] Disconnect(Socket s)
        {
            byte[] data = null;

            try
            {
                UpdateConnections(null, s);
                data = new byte[1];
                return data;
            }
            catch (Exception e)
            {
                data = null;
                LogManager.Add(e.Message, m_bLogForce);
                return data;
            }
        }

        /// <summary>
        /// The null check on host together with clearing it means a second Stop skips Dispose.
        /// </summary>
        public static void Stop()
        {
            StopServer = true;
            if (listener != null) listener.Stop();
            if (host != null) host.Dispose();
            host = null;
        }

        public static bool StopServer
        {
            get
            {
                return stopServer;
            }

            set
            {
                stopServer = value;
            }
        }

        /// <summary>
        /// CheckConnections ends within about 100 ms of StopServer being set; UpdateConnections
        /// catches its own exceptions, so this catch seldom fires.
        /// </summary>
        private static void CheckConnections()
        {
            try
            {
                while (!StopServer)
                {
                    Thread.Sleep(100);
                    UpdateConnections(null, null);
                }
            }
            catch (Exception ex)
            {
                LogManager.Add("Error..... " + ex.StackTrace, m_bLogForce);
                return;
            }
        }

        /// <summary>
        /// Steps run in order: explicit removal, then pruning, then adding; passing two nulls only
        /// prunes.
        /// </summary>
        public static void UpdateConnections(Connection newSocket, Socket oldSocket)
        {
            try
            {
                lock (connections)
                {
                    if (oldSocket != null)
                    {
                        var v = connections.Find(x => x.Socket == oldSocket);
                        if (v != null)
                        {
                            LogManager.Add("Connection disconnected from " + oldSocket.RemoteEndPoint, m_bLogForce);
                            connections.Remove(v);
                        }

                    }
                    // Walking backwards keeps RemoveAt from shifting entries not yet visited;
                    // removing index 2 of 4 leaves 0 and 1 in place.
                    for (var i = connections.Count - 1; i >= 0; i--)
                    {
                        if (!connections[i].Socket.Connected)
                        {
                            LogManager.Add("Connection disconnected from " + connections[i].Socket.RemoteEndPoint, m_bLogForce);
                            // Entries removed through oldSocket keep their thread running, while
                            // pruned ones are aborted; an exception here is logged and skips the
                            // rest of the pass, including adding newSocket.
                            connections[i].Thread.Abort();
                            connections.RemoveAt(i);
                        }
                    }
                    if (newSocket != null) connections.Add(newSocket);
                }
            }
            catch (Exception ex)
            {
                LogManager.Add("Error..... " + ex.StackTrace, m_bLogForce);
                return;
            }
        }
    }
}
