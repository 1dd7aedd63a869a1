namespace Service
{
    /// <summary>
    /// Ответ пользователя на сообщение; values as in DialogResult, except that OK and Yes are the
    /// one affirmative answer
    /// </summary>
    public enum MessageResult
    {
        None = 0,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        OK = Yes,
        No = 7
    }
}
