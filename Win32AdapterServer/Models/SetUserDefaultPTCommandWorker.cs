/*
 * Applies a print ticket read from an XML file to a named local print queue as the user's default.
 * Run records the request, looks up the queue from the Queue parameter, merges the file's ticket
 * over the queue's current user ticket, saves the validated result, and writes the outcome into
 * the request's Returns. GetPipeResultStr then serializes the whole request, including those
 * Returns, as the reply.
 */
using IXVEVO.PSA.Win32AdapterShared;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Printing;
using System.Threading.Tasks;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal class SetUserDefaultPTCommandWorker : ICommandWorker
    {
        /// <summary>
        /// Holds the request passed to the latest Run; it is both the input and the reply, and
        /// serializes as null before any Run.
        /// </summary>
        private CommandWorkerArgs _pipeCmd;

        public string GetPipeResultStr()
        {
           return JsonConvert.SerializeObject(_pipeCmd);
        }

        public async Task<bool> Run(CommandWorkerArgs args)
        {
            // The print work runs on a thread-pool thread; failures become false plus an ErrorCode
            // rather than a thrown exception.
            return await Task.Run(() =>
            {
                string conflictStatusString = string.Empty;
                _pipeCmd = args;
                try
                {
                    if (_pipeCmd == null || _pipeCmd.Parameters == null)
                    {
                        throw new ArgumentNullException(nameof(_pipeCmd), "Command arguments cannot be null.");
                    }

                    // Validate required parameters
                    if (!_pipeCmd.Parameters.ContainsKey("Queue") || !_pipeCmd.Parameters.ContainsKey("PtXmlPath"))
                    {
                        // Returns must already exist on the request; if it is null this assignment
                        // throws and the catch leaves it unfilled.
                        _pipeCmd.Returns["Result"] = bool.FalseString.ToLower();
                        _pipeCmd.Returns["ErrorCode"] = "Required parameters are missing.";
                        throw new ArgumentException("Required parameters are missing.");
                    }

                    string queueName = _pipeCmd.Parameters["Queue"];
                    string ptXmlPath = _pipeCmd.Parameters["PtXmlPath"];

                    var printServer = new LocalPrintServer();
                    var printQueue = printServer.GetPrintQueue(queueName);

                    if (printQueue == null)
                    {
                        string errorMsg = $"Print queue '{queueName}' not found.";
                        _pipeCmd.Returns["Result"] = bool.FalseString.ToLower();
                        _pipeCmd.Returns["ErrorCode"] = errorMsg;
                        throw new InvalidOperationException(errorMsg);
                    }

                    // Retrieve current user print ticket
                    PrintTicket currentTicket = printQueue.UserPrintTicket;

                    // Load new print ticket from XML
                    using (FileStream fileStream = new FileStream(ptXmlPath, FileMode.Open, FileAccess.Read))
                    {
                        // A missing or unreadable file, or ticket XML the parser rejects, throws
                        // and ends up as the exception message in ErrorCode.
                        var newTicket = new PrintTicket(fileStream);

                        // Merge and validate
                        var validationResult = printQueue.MergeAndValidatePrintTicket(currentTicket, newTicket);

                        // On success ErrorCode carries the conflict status instead of an error:
                        // ConflictResolved when validation reports resolved conflicts, NoConflict
                        // for anything else.
                        if (validationResult.ConflictStatus == ConflictStatus.ConflictResolved)
                        {
                            conflictStatusString = "ConflictResolved";
                        }
                        else
                        {
                            conflictStatusString = "NoConflict";
                        }

                        // Apply merged print ticket
                        printQueue.UserPrintTicket = validationResult.ValidatedPrintTicket;
                        // Commit writes the changed user ticket back to the queue; without it the
                        // assignment above would not persist.
                        printQueue.Commit();
                    }

                    _pipeCmd.Returns["Result"] = bool.TrueString.ToLower();
                    _pipeCmd.Returns["ErrorCode"] = conflictStatusString;

                    return true;
                }
                catch (Exception ex)
                {
                    if (_pipeCmd != null && _pipeCmd.Returns != null)
                    {
                        _pipeCmd.Returns["Result"] = bool.FalseString.ToLower();
                        _pipeCmd.Returns["ErrorCode"] = ex.Message;
                    }
                    return false;
                }
            });
        }
    }
}
