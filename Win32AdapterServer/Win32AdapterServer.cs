/*
 * Serves requests from the packaged app over a named pipe whose access list grants the package and
 * the current user. StartAsync accepts clients in an endless loop and hands each connection to
 * CommunicateWithClientAsync, which reads one JSON request per line and writes one JSON reply per
 * line. HandleClientRequestAsync classifies each request by function name and sends user-level
 * functions to in-process workers and system-level ones to a service over RPC. An empty result is
 * replaced by a copy of the request whose Returns carry Result "false" and an ErrorCode.
 */
using IXVEVO.PSA.Win32AdapterServer.Models;
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using Windows.Storage;

namespace IXVEVO.PSA.Win32AdapterServer
{
    internal class Win32AdapterServer
    {
        internal async Task StartAsync()
        {
            try
            {
                LogInfo("StartAsync Entered");
                while (true)
                {
                    LogInfo("Waiting for connection from client");

                    // The package SID is read from local settings on every pass; if it is missing
                    // the exception leaves the loop and the catch below shuts the application
                    // down.
                    string packSid = ApplicationData.Current.LocalSettings.Values["PackageSid"].ToString();
                    string pipeName = GetPipeName(packSid);
                    PipeSecurity pipeSecurity = GetPipeSecurity(packSid);
                    // -1 - unlimited number of server instances
                    var serverStream = new NamedPipeServerStream(
                        pipeName,
                        PipeDirection.InOut,
                        -1,
                        PipeTransmissionMode.Message,
                        PipeOptions.Asynchronous,
                        0,
                        0,
                        pipeSecurity);

                    // Each pass creates a new server instance (unlimited instances, message mode,
                    // asynchronous, default buffer sizes) and waits for one client on it.
                    await serverStream.WaitForConnectionAsync();
                    LogInfo("Client connected");

                    // The session runs unawaited so the loop can accept the next client while this
                    // one is served; the session owns and disposes the stream.
                    _ = Task.Run(() => CommunicateWithClientAsync(serverStream));
                    LogInfo("CommunicateWithClientAsync called");
                }
            }
            catch (Exception ex)
            {
                LogException(ex, nameof(StartAsync));
                // Any error in the accept loop shuts down the WPF application, marshaled onto its
                // dispatcher thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.Application.Current.Shutdown();
                    LogInfo("Application.Current.Shutdown called");
                }));
            }
        }

        private async Task CommunicateWithClientAsync(NamedPipeServerStream serverStream)
        {
            try
            {
                using (serverStream)
                {
                    var reader = new System.IO.StreamReader(serverStream);
                    // AutoFlush pushes each reply line out immediately instead of holding it in
                    // the writer's buffer.
                    var writer = new System.IO.StreamWriter(serverStream)
                    {
                        AutoFlush = true
                    };

                    while (true)
                    {
                        LogInfo("Waiting for message to read");
                        string request = await reader.ReadLineAsync();
                        // ReadLineAsync returns null at end of stream, meaning the client closed
                        // its end; this ends the session.
                        if (request == null)
                        {
                            LogInfo("request is null");
                            break;
                        }
                        LogInfo("Received from client: " + request);

                        // Requests are handled one at a time per client, so replies come back in
                        // request order.
                        string response = await HandleClientRequestAsync(request);

                        await writer.WriteLineAsync(response);
                        LogInfo("Sent to client: " + response);
                    }

                    serverStream.Disconnect();
                    LogInfo("Client disconnected");
                }
            }
            catch (Exception ex)
            {
                LogException(ex, nameof(CommunicateWithClientAsync));
            }
        }


        /// <summary>
        /// Maps a request's function name to the level that serves it; a request whose FunctionName
        /// is SetVirtualPrinterCaps gives System. Unparsable JSON, a null result or an unlisted
        /// name gives Unknown.
        /// </summary>
        private Win32AdapterFunctionLevel DecideFunctionLevel(string request)
        {
            Win32AdapterFunctionLevel ret = Win32AdapterFunctionLevel.Unknown;
            try
            {
                CommandWorkerArgs requestInfo = JsonConvert.DeserializeObject<CommandWorkerArgs>(request);
                if (requestInfo != null)
                {
                    LogInfo("Function name : " + requestInfo.FunctionName);
                    switch (requestInfo.FunctionName)
                    {
                        case CommandWorkerArgsKeys.FunctionNames.GetUserDefaultPT:
                        case CommandWorkerArgsKeys.FunctionNames.SetUserDefaultPT:
                        case CommandWorkerArgsKeys.FunctionNames.IsPSAQueueAvailable:
                        case CommandWorkerArgsKeys.FunctionNames.UpdateUserDefaultPT:
                            {
                                ret = Win32AdapterFunctionLevel.User;
                                break;
                            }
                        case CommandWorkerArgsKeys.FunctionNames.InstallSmartPrintingQueue:
                        case CommandWorkerArgsKeys.FunctionNames.SetVirtualPrinterCaps:
                            {
                                ret = Win32AdapterFunctionLevel.System;
                                break;
                            }
                        default:
                            {
                                ret = Win32AdapterFunctionLevel.Unknown;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, nameof(DecideFunctionLevel));
            }

            return ret;
        }

        /// <summary>
        /// Builds a pipe path inside this session's AppContainer named-object directory for the
        /// package; in session 1 it becomes Sessions\1\AppContainerNamedObjects\&lt;package
        /// SID&gt;\Win32AdapterPipe. On failure the name is empty.
        /// </summary>
        private string GetPipeName(string packageSid)
        {
            string pipeName = string.Empty;
            try
            {
                string sessionID = System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString();
                pipeName = @"Sessions\" + sessionID + @"\AppContainerNamedObjects\" + packageSid + @"\Win32AdapterPipe";
            }
            catch (System.Exception ex)
            {
                LogException(ex, nameof(GetPipeName));
            }

            return pipeName;
        }

        /// <summary>
        /// Grants full control to the package SID and to the owner of the current process token. An
        /// invalid SID string throws before any rule is added, and the returned object then has no
        /// rules.
        /// </summary>
        private PipeSecurity GetPipeSecurity(string packageSid)
        {
            PipeSecurity pipeSecurity = new PipeSecurity();

            try
            {
                pipeSecurity.AddAccessRule(
                    new PipeAccessRule(
                        new SecurityIdentifier(packageSid),
                        PipeAccessRights.FullControl,
                        AccessControlType.Allow));

                pipeSecurity.AddAccessRule(
                    new PipeAccessRule(
                        WindowsIdentity.GetCurrent().Owner,
                        PipeAccessRights.FullControl,
                        AccessControlType.Allow));
            }
            catch (Exception ex)
            {
                LogException(ex, nameof(GetPipeSecurity));
            }
            return pipeSecurity;
        }

        /// <summary>
        /// Routes by level, so an IsPSAQueueAvailable request goes to UserLevelFunctionManager. An
        /// Unknown level matches no case, leaves the response empty and so yields a
        /// FunctionResultIsNull error reply.
        /// </summary>
        internal async Task<string> HandleClientRequestAsync(string request)
        {
            string response = string.Empty;
            try
            {
                var functionLevel = DecideFunctionLevel(request);
                LogInfo($"Function level decided: {functionLevel}");
                switch (functionLevel)
                {
                    case Win32AdapterFunctionLevel.User:
                        {
                            var userFunctionManager = new UserLevelFunctionManager();
                            response = await userFunctionManager.RunAsync(request);
                            break;
                        }
                    case Win32AdapterFunctionLevel.System:
                        {
                            var systemFunctionManager = new SystemLevelFunctionManager();
                            response = systemFunctionManager.Run(request);
                            break;
                        }
                }

                if (string.IsNullOrEmpty(response))
                {
                    response = SetFunctionResultByErrorCode(request, CommandWorkerArgsKeys.ErrorCodes.FunctionResultIsNull);
                }
            }
            catch (Exception ex)
            {
                // An exception's message becomes the ErrorCode of the echoed request.
                response = SetFunctionResultByErrorCode(request, ex.Message);
                LogException(ex, nameof(HandleClientRequestAsync));
            }

            return response;
        }

        private void LogException(Exception ex, string methodName)
        {
        }
        private void LogInfo(string message)
        {
        }

        /// <summary>
        /// Deserializes the original request and overwrites its Result with "false" and its
        /// ErrorCode with the given code, keeping function name and parameters. If the request does
        /// not parse or has no Returns, the result is an empty string, which the session still
        /// writes back as an empty line.
        /// </summary>
        private string SetFunctionResultByErrorCode(string request, string errorCode)
        {
            string responseJson = string.Empty;

            try
            {
                CommandWorkerArgs requestArgs = JsonConvert.DeserializeObject<CommandWorkerArgs>(request);
                if (requestArgs?.Returns != null)
                {
                    requestArgs.Returns[CommandWorkerArgsKeys.ReturnNames.Result] = bool.FalseString.ToLower();
                    requestArgs.Returns[CommandWorkerArgsKeys.ReturnNames.ErrorCode] = errorCode;

                    responseJson = JsonConvert.SerializeObject(requestArgs);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "GetUnknownFunctionResponse");
            }

            return responseJson;
        }
    }
}
