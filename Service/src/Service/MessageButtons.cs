namespace Service
{
    /// <summary>
    /// Кнопки сообщения; values as in MessageBoxButtons
    /// </summary>
    public enum MessageButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5
    }
}
