namespace Calculation.Database
{
    /// <summary>
    /// Zarezerwowane wartości
    /// </summary>
    public class QueryConsts
    {
        /// <summary>
        /// Do pobrania liczy rekordów wynikających z zapytania
        /// </summary>
        public const int RecordCountOnly = 0;

        /// <summary>
        /// Do pobrania wszystkich rekordów wynikających z zapytania
        /// </summary>
        public const int All = -1;

        /// <summary>
        /// Wartość domyślna
        /// </summary>
        public const int Default = -2;
    }
}
