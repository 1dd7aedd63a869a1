namespace Calculation.Service
{
    /// <summary>
    /// Тип данных в потоке
    /// </summary>
    public enum DataType
    {
        Other = 0,
        Dobject = 1,
        Document = 2,
        url = 3,
        BarCode = 4
    }
}
