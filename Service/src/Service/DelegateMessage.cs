namespace Service
{
    /// <summary>
    /// Receives the bytes of one pipe message.
    /// </summary>
    public delegate void DelegateMessage(byte[] buffer);
}
