namespace Proizvodstvo.MobileServer.Interfaces
{
    /// <summary>
    /// Contract of the mobile bar-code server: a named command with its packed DObject, answered with bytes.
    /// </summary>
    public interface IZyanConnection
    {
        byte[] SendData(string command, byte[] data);
    }
}
