namespace Calculation.Service
{
    /// <summary>
    /// Способ упаковки данных
    /// </summary>
    public enum PackType
    {
        None = 0,
        ZipHelper = 1,
        Zip = ZipHelper
    }
}
