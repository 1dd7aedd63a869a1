namespace Service
{
    /// <summary>
    /// Вид сообщения журнала обновления
    /// </summary>
    public enum MessageType
    {
        None = 0,
        StatusMessage = 1,
        StatusMessage1 = 2,
        WarningMessage = 3,
        ErrorMessage = 4,
        DebugMessage = 5
    }
}
