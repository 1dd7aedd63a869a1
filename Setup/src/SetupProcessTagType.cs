namespace Setup
{
    enum SetupProcessTagType
    {
        StatusMessage,
        StatusMessage1,
        CompletedMessage,
        ErrorMessage
    }
}
