namespace CalculationServer.Services
{
    /// <summary>
    /// Period after which a counter starts again: never, every year or every month; Auto takes it
    /// from the date tokens of the formula.
    /// </summary>
    public enum DocumentNumberType
    {
        NoJobDate,
        Year,
        Month,
        Auto
    }
}
