/*
 * Handles UpdateUserDefaultPT by running the print-ticket update process through
 * PTUpdateServiceManager and recording the outcome in the request's Returns, which
 * GetPipeResultStr serializes as the reply.
 */
using IXVEVO.PSA.Win32AdapterServer.Helpers;
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal class UpdateUserDefaultPTCommandWorker : ICommandWorker
    {
        private CommandWorkerArgs _pipeCmd;

        public string GetPipeResultStr()
        {
            return JsonConvert.SerializeObject(_pipeCmd);
        }

        /// <summary>
        /// Works synchronously and returns an already completed task. The task result is true
        /// whenever no exception occurred, even if the update failed; that outcome shows only as
        /// Result "false" with ErrorCode UnknownError, while success leaves ErrorCode empty. False
        /// comes only from an exception, such as a missing Parameters or Returns dictionary.
        /// </summary>
        public Task<bool> Run(CommandWorkerArgs args)
        {
            try
            {
                _pipeCmd = args;
                if (_pipeCmd == null || _pipeCmd.Parameters == null)
                {
                    throw new ArgumentNullException(nameof(_pipeCmd), "Command arguments cannot be null.");
                }

                var ptUpdateServiceManager = new PTUpdateServiceManager();
                bool result = ptUpdateServiceManager.RunUpdatePTProcess();

                if (result)
                {
                    _pipeCmd.Returns["Result"] = bool.TrueString.ToLower();
                    _pipeCmd.Returns["ErrorCode"] = string.Empty;
                }
                else
                {
                    _pipeCmd.Returns["Result"] = bool.FalseString.ToLower();
                    _pipeCmd.Returns["ErrorCode"] = "UnknownError";
                }

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                if (_pipeCmd != null && _pipeCmd.Returns != null)
                {
                    _pipeCmd.Returns["Result"] = bool.FalseString.ToLower();
                    _pipeCmd.Returns["ErrorCode"] = ex.Message;
                }
                return Task.FromResult(false);
            }
        }
    }
}
