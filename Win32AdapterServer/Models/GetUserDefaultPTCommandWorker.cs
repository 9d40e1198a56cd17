/*
 * Runs on a thread-pool task. It checks for the Queue parameter, opens that queue on the local
 * print server and writes its UserPrintTicket and GetPrintCapabilitiesAsXml output to two temp
 * files. It then stores both paths, result "true" and an empty error code in the request's
 * Returns. Any exception, including a missing parameter or null args, ends in the catch, which
 * records "false" and the message only when Returns exists. GetPipeResultStr serializes that same
 * args object, so it must be called after Run completes.
 */
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Printing;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    /// <summary>
    /// Saves the queue's per-user default print ticket and its print capabilities as XML files and
    /// returns their paths; the reading twin of SetUserDefaultPTCommandWorker.
    /// </summary>
    internal class GetUserDefaultPTCommandWorker : ICommandWorker
    {
        /// <summary>
        /// Set only inside Run; before Run it is null and GetPipeResultStr would yield "null".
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
                    if (_pipeCmd == null || _pipeCmd.Parameters == null)
                    {
                        // With null args the catch finds no Returns, so Run returns false and
                        // records no reply fields.
                        throw new ArgumentNullException(nameof(_pipeCmd), "Command arguments cannot be null.");
                    }

                    // Validate required parameters
                    if (!_pipeCmd.Parameters.ContainsKey(CommandWorkerArgsKeys.ParameterNames.Queue))
                    {
                        throw new ArgumentException("Required parameters are missing.");
                    }

                    string queueName = _pipeCmd.Parameters[CommandWorkerArgsKeys.ParameterNames.Queue];

                    var printServer = new LocalPrintServer();
                    var printQueue = printServer.GetPrintQueue(queueName);

                    if (printQueue == null)
                    {
                        throw new InvalidOperationException($"Print queue '{queueName}' not found.");
                    }

                    // Unique names in the temp folder, so replies to several clients do not
                    // overwrite each other's files.
                    string fileName = Guid.NewGuid().ToString("N");
                    // Both files share one GUID, so a _PT file and its _PC file are paired by
                    // name.
                    string ptXmlPath = Path.Combine(Path.GetTempPath(), fileName + "_PT.xml");
                    string pcXmlPath = Path.Combine(Path.GetTempPath(), fileName + "_PC.xml");

                    // Save current user print ticket
                    using (FileStream fileStream = new FileStream(ptXmlPath, FileMode.Create, FileAccess.Write))
                    {
                        printQueue.UserPrintTicket.SaveTo(fileStream);
                    }

                    // Save print capabilities of the queue
                    using (MemoryStream capabilities = printQueue.GetPrintCapabilitiesAsXml())
                    {
                        File.WriteAllBytes(pcXmlPath, capabilities.ToArray());
                    }

                    // When Returns is null this throws, and the catch's null check leaves the
                    // reply without any result.
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.PtXmlPath] = ptXmlPath;
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.PcXmlPath] = pcXmlPath;
                    // Lower-cased as "true", the same form the failure branch uses for "false".
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.Result] = bool.TrueString.ToLower();
                    _pipeCmd.Returns[CommandWorkerArgsKeys.ReturnNames.ErrorCode] = string.Empty;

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
