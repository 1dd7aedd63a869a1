namespace Calculation.Service
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    public enum ObjectSortOrder
    {
        Unsorted = 0,
        Ascending = 1,
        Descending = 2
    }
}
