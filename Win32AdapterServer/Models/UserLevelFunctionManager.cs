/*
 * Handles user-level requests by deserializing the request JSON, picking the worker for its
 * function name, running it, and returning the worker's serialized result. A null request, an
 * unrecognized function name or any exception yields null, which the caller turns into an error
 * reply.
 */
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal class UserLevelFunctionManager
    {
        internal async Task<string> RunAsync(string pipeCmdStr)
        {
            string response = null;
            if (pipeCmdStr == null)
            {
                return null;
            }
            ICommandWorker worker;
            try
            {
                // Parse the function name from the pipe command string
                var pipeCmd = JsonConvert.DeserializeObject<CommandWorkerArgs>(pipeCmdStr);
                // A request string of "null" deserializes to null, so the member access here
                // throws and the method returns null.
                worker = CreateCommandWorker(pipeCmd.FunctionName);
                if (worker != null)
                {
                    // The worker's bool result is ignored; success or failure is read from the
                    // Returns in the serialized reply.
                    await worker.Run(pipeCmd);
                    response = worker.GetPipeResultStr();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return response;
        }

        private ICommandWorker CreateCommandWorker(string functionName)
        {
            ICommandWorker worker = null;
            if (functionName == null)
            {
                return worker;
            }
            // Matching is exact and case-sensitive, so "setuserdefaultpt" gets no worker and the
            // method returns null.
            if (functionName == "SetUserDefaultPT")
            {
                worker = new SetUserDefaultPTCommandWorker();
            }
            else if (functionName == "GetUserDefaultPT")
            {
                worker = new GetUserDefaultPTCommandWorker();
            }
            else if (functionName == "IsPSAQueueAvailable")
            {
                worker = new IsPSAPOGQueueAvailableCommandWorker();
            }
            else if (functionName == "UpdateUserDefaultPT")
            {
                worker = new UpdateUserDefaultPTCommandWorker();
            }
            return worker;
        }
    }
}
