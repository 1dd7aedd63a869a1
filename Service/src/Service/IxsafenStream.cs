using System.IO;

namespace Service
{
    /// <summary>
    /// Поток в памяти для обмена данными
    /// </summary>
    public class IxsafenStream : MemoryStream
    {
        public IxsafenStream()
        {
        }

        public IxsafenStream(byte[] buffer)
        {
            // A writable, expandable copy, so GetBuffer works as for the empty stream.
            Write(buffer, 0, buffer.Length);
            Position = 0;
        }
    }
}
