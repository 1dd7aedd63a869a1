/*
 * Declares a contract for remote clients to run a string argument.
 */
namespace Calculation.Service
{
    interface IClientRemote
    {
        void ExecuteArg(string arg);
    }
}
