/*
 * Implements the mobile remote-server interface explicitly, but its SendData method rejects every
 * call with NotSupportedException.
 */
using Proizvodstvo.MobileServer.Interfaces;
using System;
using System.Net.Sockets;

namespace Proizvodstvo.Plugin.Server
{
    public class MobileRemoteServer : MarshalByRefObject, IMobileRemoteServer
    {
        byte[] IMobileRemoteServer.SendData(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
