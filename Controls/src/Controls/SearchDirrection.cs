namespace Calculation.Controls
{
    /// <summary>
    /// Direction of a text search, public version.
    /// </summary>
    public enum SearchDirrection
    {
        /// <summary>
        /// От начала к концу
        /// </summary>
        ToEnd,
        /// <summary>
        /// От конца к началу
        /// </summary>
        ToBegin,
        /// <summary>
        /// Полный поиск документа
        /// </summary>
        EntireDocSearch,
        All = EntireDocSearch
    }
}
