/*
 * Handles system-level requests by forwarding the raw request JSON to an RPC server service and
 * returning its reply as the response. Before each call it makes sure the service is registered
 * and running; when it is not, or anything throws, it returns a serialized error reply instead.
 */
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal class SystemLevelFunctionManager
    {
        internal string Run(string pipeCmdStr)
        {
            try
            {
                return ExecuteRpc(pipeCmdStr);
            }
            catch (System.Exception ex)
            {
                return SetErrorResponse(ex.Message);
            }
        }

        private string ExecuteRpc(string request)
        {
            string response = request;

            try
            {
                var ensureService = new RpcServerServiceManager();
                // A fresh manager is made per call; when the service is absent or fails to start,
                // no RPC is attempted.
                bool bExecuteRpcClient = ensureService.EnsureServiceIsRunning();
                if (bExecuteRpcClient)
                {
                    using (RpcClientWrapper rpcClient = new RpcClientWrapper())
                    {
                        rpcClient.Initialize();
                        response = rpcClient.Execute(request);
                    }
                }
                else
                {
                    // The literal matches the value of
                    // CommandWorkerArgsKeys.ErrorCodes.ServiceIsNotRunning.
                    response = SetErrorResponse("ServiceIsNotRunning");
                }
            }
            catch (System.Exception ex)
            {
                response = SetErrorResponse(ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Builds a reply holding only Returns, with Result "false" and the given ErrorCode; the
        /// request's function name and parameters are not echoed back. If serialization fails, the
        /// same shape is built with that exception's message.
        /// </summary>
        private string SetErrorResponse(string errorCode)
        {
            try
            {
                CommandWorkerArgs responseArgs = new CommandWorkerArgs()
                {
                    Returns = new Dictionary<string, string>
                    {
                        { CommandWorkerArgsKeys.ReturnNames.Result, bool.FalseString.ToLower() },
                        { CommandWorkerArgsKeys.ReturnNames.ErrorCode, errorCode }
                    }
                };

                return JsonConvert.SerializeObject(responseArgs);
            }
            catch (System.Exception ex)
            {
                CommandWorkerArgs responseArgs = new CommandWorkerArgs()
                {
                    Returns = new Dictionary<string, string>
                    {
                        { CommandWorkerArgsKeys.ReturnNames.Result, bool.FalseString.ToLower() },
                        { CommandWorkerArgsKeys.ReturnNames.ErrorCode, ex.Message }
                    }
                };

                return JsonConvert.SerializeObject(responseArgs);
            }
        }
    }
}
