/*
 * On a thread-pool task, scans every queue on the local print server for the installer's queue
 * name and stops at the first match. It writes the lower-cased bool into Result with an empty
 * error code. Parameters are never read, so a request only needs Returns. Exceptions set "false"
 * and the message as error code when Returns exists.
 */
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.Printing;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    /// <summary>
    /// Answers whether the smart printing queue exists on the local print server.
    /// </summary>
    internal class IsPSAPOGQueueAvailableCommandWorker : ICommandWorker
    {
        /// <summary>
        /// The queue name the smart printing installer gives the queue it adds.
        /// </summary>
        private const string SmartPrintingQueue = "IXVEVO Smart Printing";

        /// <summary>
        /// Set inside Run and serialized afterwards by GetPipeResultStr, so Run must complete
        /// first.
        /// </summary>
        private CommandWorkerArgs _pipeCmd;

        public string GetPipeResultStr()
        {
            return JsonConvert.SerializeObject(_pipeCmd);
        }

        public async Task<bool> Run(CommandWorkerArgs args)
        {
            return await Task.Run(() =>
            {
                _pipeCmd = args;
                try
                {
                    if (_pipeCmd == null)
                    {
                        throw new ArgumentNullException(nameof(_pipeCmd), "Command arguments cannot be null.");
                    }

                    bool bAvailable = false;
                    var printServer = new LocalPrintServer();
                    // Queue names are compared case-insensitively, like the spooler does.
                    foreach (PrintQueue printQueue in printServer.GetPrintQueues())
                    {
                        if (string.Equals(printQueue.Name, SmartPrintingQueue, StringComparison.OrdinalIgnoreCase))
                        {
                            bAvailable = true;
                            break;
                        }
                    }

                    // bool.ToString gives "True" or "False"; lowering it matches the
                    // "true"/"false" strings the other workers write.
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.Result] = bAvailable.ToString().ToLower();
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.ErrorCode] = string.Empty;

                    // True means the check ran, not that the queue exists; that answer is in
                    // Result.
                    return true;
                }
                catch (Exception ex)
                {
                    if (_pipeCmd != null && _pipeCmd.Returns != null)
                    {
                        _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.Result] = bool.FalseString.ToLower();
                        _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.ErrorCode] = ex.Message;
                    }
                    return false;
                }
            });
        }
    }
}
