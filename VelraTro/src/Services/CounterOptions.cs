namespace CalculationServer.Services
{
    /// <summary>
    /// Options of one counter generation: seed values (0 takes the next stored value), the reset
    /// period, and whether the new values are stored.
    /// </summary>
    public class CounterOptions
    {
        public long CounterValue { get; set; }

        public long GlobalCounterValue { get; set; }

        public DocumentNumberType Type { get; set; }

        public bool ChangeValueInDB { get; set; } = true;
    }
}
