/*
 * Defines int-backed codes for three kinds of data: User, RabMesto and BarCode.
 */
namespace Proizvodstvo.Plugin.Server
{
    public enum DataType : int
    {
        User = 0,
        RabMesto = 1,
        BarCode = 2
    }
}
