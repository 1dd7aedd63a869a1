/*
 * Declares the internal class PComparers, which has no members.
 */
namespace Proizvodstvo.Plugin.Client
{
    class PComparers
    {
    }
}
