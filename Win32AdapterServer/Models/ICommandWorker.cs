/*
 * Workers run on a request and then serialize it, with its filled Returns, as the reply.
 */
using IXVEVO.PSA.Win32AdapterShared;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal interface ICommandWorker
    {
        Task<bool> Run(CommandWorkerArgs args);
        string GetPipeResultStr();
    }
}
