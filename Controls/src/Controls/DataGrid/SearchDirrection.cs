namespace Calculation.Controls.DataGrid
{
    /// <summary>
    /// Direction of a text search in the grid.
    /// </summary>
    enum SearchDirrection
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
        EntireDocSearch
    }
}
