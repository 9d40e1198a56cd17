/*
 * Level a request is routed to: user workers, the system RPC service, or none.
 */
namespace IXVEVO.PSA.Win32AdapterShared
{
    internal enum Win32AdapterFunctionLevel
    {
        Unknown,
        System,
        User
    }
}
