/*
 * Material is an alias of Materials, so both equal 0.
 */
using Proizvodstvo.ObjectTypes;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    public enum SvodnType
    {
        Materials,
        Pocup,
        Oper,
        Product,
        Material = Materials,
    }
}
