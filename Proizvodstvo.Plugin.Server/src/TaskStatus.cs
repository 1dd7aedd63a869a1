/*
 * Defines uint-backed task status codes numbered from 1, so default zero matches none.
 */
namespace Proizvodstvo.Plugin.Server
{
    public enum TaskStatus : uint
    {
        Free = 1,
        Setting = 2,
        InWork = 3,
        Complited = 4,
        Cancelled = 5
    }
}
