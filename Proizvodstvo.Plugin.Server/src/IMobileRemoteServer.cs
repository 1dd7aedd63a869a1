/*
 * Declares a single byte-array exchange where SendData takes raw bytes and returns bytes.
 */
namespace Proizvodstvo.Plugin.Server
{
    public interface IMobileRemoteServer
    {
        byte[] SendData(byte[] data);
    }
}
