/*
 * Parses incoming IPP request bytes and builds IPP response bytes, keeping print-job progress in
 * static state that persists across calls. Create strips any HTTP header and any leading LaserJet
 * header through GetFormatedIPPMessage and CheckLJHeader. SetIppMessageProperties then reads the
 * header, and ProcessIPPMessage reads attributes up to the end tag. When a job is started, the
 * connection id, IsPrintDataFound and JobTypeId are stored statically, so later chunks on that
 * connection go straight to IPPPrintJob.ProcessPrintJob. Responses start from the charset and
 * language attributes added by SetDefaultValues and are serialized by GetAsBuffer.
 * ParseDataFromIPPMessageFile extracts attributes from a recorded response into the static
 * attributeList, which the Update methods then rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using IPPLib.Enumerations;
using LogUtilLib;
using Newtonsoft.Json;
using UtilsLib;
using Common = UtilsLib.Common;

namespace IPPLib
{
    /// <summary>
    /// Functionality of IPP messages.
    /// </summary>
    public class IPPMessage : IDisposable
    {
        /// <summary>
        /// Gets the version number, which is two signed bytes indicating the major and minor version.
        /// </summary>
        public byte[] VersionNumber { get; private set; }

        /// <summary>
        /// Gets operationId for the message.
        /// </summary>
        public byte[] OperationId { get; private set; }

        /// <summary>
        /// Gets or sets the request identifier.
        /// </summary>
        public static byte[] RequestId { get; set; }

        /// <summary>
        /// Gets or sets uuid.
        /// </summary>
        public static string UUID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a valid IPP message.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the Job type.
        /// </summary>
        public static JobType JobTypeId { get; set; }

        /// <summary>
        /// Gets a special value indicating that the first IPP attribute follows.
        /// </summary>
        public static byte[] AttributeGroupTag = new byte[0];

        /// <summary>
        /// Four-byte copy of RequestId taken when a Print-Job or Send-Document request is parsed,
        /// so the id of the job request survives later assignments to the static RequestId.
        /// </summary>
        public static byte[] SendDocReqId = new byte[4];
        /// <summary>
        /// Gets a value indicating whether print data found.
        /// </summary>
        public static bool IsPrintDataFound { get; private set; }

        /// <summary>
        /// Bytes found before the IPP header when CheckLJHeader locates the charset attribute
        /// further into the buffer than a bare IPP message would put it.
        /// </summary>
        private byte[] _ljHeader = new byte[8];
        /// <summary>
        /// Set by SetDefaultValues and read by AddAttributeLanguage to choose how the language
        /// attribute is built.
        /// </summary>
        private bool _isResponse = false;
        /// <summary>
        /// Single end-of-attributes byte that GetAsBuffer writes after the last attribute; the
        /// parser overwrites it with the byte it finds in the request.
        /// </summary>
        private byte[] _endOfTag = new byte[1];
        /// <summary>
        /// Document bytes that followed the end tag in the same request buffer; GetAsBuffer appends
        /// them after the end tag.
        /// </summary>
        private byte[] _data = new byte[] { };
        /// <summary>
        /// Group tag byte written right after the request id; parsing replaces it with the ninth
        /// byte of the message.
        /// </summary>
        private byte[] _operationAttributesTag = new byte[] { };
        /// <summary>
        /// Static id of the connection that started the current job. Create compares each incoming
        /// connection id with it to decide whether a chunk is print data or a new IPP message.
        /// </summary>
        private static string _uniqueConnectionId = null;

        private ILog Log { get; set; }
        private byte[] EndDelimiter = { 0x30, 0x0d, 0x0a, 0x0d, 0x0a };

        /// <summary>
        /// Gets or sets the operational attributes.
        /// </summary>
        public List<IPPMessageAttribute> Attributes;
        /// <summary>
        /// Static and shared by every instance. ParseDataFromIPPMessageFile fills it, and
        /// UpdateAttributeValues, UpdateIPAddress and UpdateDriverInfoUri edit its entries in
        /// place.
        /// </summary>
        public static List<IPPMessageAttribute> attributeList = new List<IPPMessageAttribute>();
        /// <summary>
        /// Passed to each IPPPrintJob that Create builds, as its DeviceName.
        /// </summary>
        public string CJDeviceName;

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPMessage"/> class.
        /// Creates the IPP request/response message header and prepares the default received Job attributes. 
        /// </summary>
        public IPPMessage(ActionType actionType = ActionType.Response)
        {
            // Allocated before SetDefaultValues runs; SetDefaultValues then replaces it for
            // success responses and for requests.
            OperationId = new byte[2];
            VersionNumber = new byte[2];
            // Also builds the attribute list with its first two entries, charset and language,
            // which GetAsBuffer expects at positions 0 and 1.
            this.SetDefaultValues(actionType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPMessage"/> class.
        /// Creates the IPP request/response message header and prepares the default received Job attributes based on the infomation passed.
        /// </summary>
        /// <param name="versionNumber">Values of version number.</param>
        /// <param name="requestId">Current request Id</param>
        public IPPMessage(byte[] versionNumber, byte[] requestId, ActionType actionType = ActionType.Response)
        {
            // The default-response path of SetDefaultValues replaces this array with two zero
            // bytes.
            OperationId = new byte[2];
            this.SetDefaultValues(actionType);
            // Assigned after SetDefaultValues so that the caller's version replaces the 1.1
            // default that method writes.
            this.VersionNumber = versionNumber;
            // RequestId is static, so this assignment changes the id used by every instance,
            // including the one GetAsBuffer writes.
            RequestId = requestId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPMessage"/> class.
        /// Creates the IPP request/response message header and prepares the default received Job attributes based on the infomation passed.
        /// </summary>
        /// <param name="operationId">Values of operation id.</param>
        /// <param name="requestId">Current request Id</param>
        public IPPMessage(byte[] versionNumber, byte[] requestId, byte[] operationId, ActionType actionType = ActionType.Response, ProcessMessageCode processCode = ProcessMessageCode.ProcessSuccess)
        {
            // With the defaults (Response, ProcessSuccess), SetDefaultValues overwrites this id
            // with zeros, and for a Request it becomes 0x000b. The caller's id is kept only for a
            // response built with a non-success code.
            OperationId = operationId;
            SetDefaultValues(actionType, processCode);
            VersionNumber = versionNumber;
            RequestId = requestId;

        }

        /// <summary>
        /// Resets the static job-tracking state along with the instance fields: the connection id,
        /// IsPrintDataFound and SSLServer.dataConnectionID. Disposing any instance therefore ends
        /// print-data routing for all instances. AttributeGroupTag is static too, so it is cleared
        /// for every instance as well.
        /// </summary>
        public void Dispose()
        {
            this._ljHeader = null;
            VersionNumber = null;
            OperationId = null;
            RequestId = null;
            AttributeGroupTag = null;
            _operationAttributesTag = null;
            _endOfTag = null;
            _data = null;
            Attributes.Clear();
            IsValid = false;
            _uniqueConnectionId = null;
            IsPrintDataFound = false;
            SSLServer.dataConnectionID = null;
        }


        /// <summary>
        /// Creates the specified arry ipp data.
        /// </summary>
        /// <param name="arryIppData">The arry ipp data.</param>
        /// <returns>Enum Value</returns>
        public ProcessMessageCode Create(byte[] arryIppData, string connectionId = "")
        {
            // Receives one chunk of socket data and returns ProcessSuccess when a complete request
            // or job has been handled, otherwise ProcessReset. ProcessReset also comes back when
            // processing fails, because every exception is caught here.
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            ProcessMessageCode errorValue = ProcessMessageCode.ProcessReset;

            bool IsSendDoc = false;

            // A fresh job object for every chunk. The start-job flag checked below is read through
            // this instance.
            IPPLib.IPPPrintJob ippPrintJob = new IPPLib.IPPPrintJob()
            {
                DeviceName = CJDeviceName
            };
            // Runs only when print data is not yet flagged on the connection that started the job.
            // It checks whether the chunk is a separate Send-Document request that must be parsed
            // as an IPP message rather than treated as raw data.
            if (ippPrintJob.IsStartJobAttributeFound && _uniqueConnectionId == connectionId && !IsPrintDataFound)
            {
                IsSendDoc = IsSendDocRequest(arryIppData);
            }
            // On the job's own connection, any chunk that is not a new Send-Document request
            // belongs to the job. When IsPrintDataFound is true, IsSendDocRequest is skipped, so
            // IsSendDoc stays false and the chunk always takes this branch.
            if (ippPrintJob.IsStartJobAttributeFound && _uniqueConnectionId == connectionId && !IsSendDoc)
            {
                Log.Debug("Connection ID:" + _uniqueConnectionId);
                try
                {
                    if (IsPrintDataFound)
                    {
                        PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.ReceivingPrintData;

                        Log.Debug("Started getting IPP print data...");

                        ippPrintJob.ProcessPrintJob(arryIppData);

                    }
                    // Checked even when no data was passed on in this call, so a job completed by
                    // an earlier call still produces its success result here.
                    if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.ReceivingPrintCompleted)
                    {
                        // The response must carry the operation of the job that was started. That
                        // operation is restored from the static JobTypeId because OperationId may
                        // have been overwritten by IsSendDocRequest or by the constructor.
                        switch(IPPMessage.JobTypeId)
                        {
                            case IPPMessage.JobType.Printjob:
                                OperationId = new byte[2] { 0x00, 0x02 };
                                break;
                            case IPPMessage.JobType.SendDocument:
                                OperationId = new byte[2] { 0x00, 0x06 };
                                break;
                        }

                        Log.Debug("Completed receiving Job data.");

                        errorValue = ProcessMessageCode.ProcessSuccess;

                        // Clearing both flags ends the print-data path, so the next chunk on this
                        // connection is parsed as a new IPP message.
                        IsPrintDataFound = false;

                        ippPrintJob.IsStartJobAttributeFound = false;

                    }
                }
                catch (Exception error)
                {
                    Log.Error("Error in receiving IPP print data : " + error.Message);
                    Log.Debug("_uniqueConnectionId " + _uniqueConnectionId);
                }
            }
            else
            {
                try
                {
                    int totalCount;
                    // Returns the IPP bytes with the HTTP header and any LaserJet prefix removed.
                    // totalCount is the IPP length counted from the LaserJet offset.
                    byte[] _actualData = GetFormatedIPPMessage(arryIppData, out totalCount);

                    // An empty formatted buffer is logged as "still receiving", and ProcessReset
                    // is returned unchanged.
                    if (_actualData.Length == 0 || (totalCount <= 0 && _actualData.Length != totalCount))
                    {
                        Log.Debug("Receiving IPP message...");
                    }
                    else
                    {
                        // Parses the header and attributes and may hand trailing document bytes to
                        // the job. The returned code becomes the result of Create.
                        errorValue = this.ProcessIPPMessage(connectionId, _actualData, ippPrintJob, totalCount);

                        if (errorValue == ProcessMessageCode.ProcessSuccess)
                        {
                            Log.Debug(string.Format("UserName:  {0}", Common.Convert.ToString(ippPrintJob.JobOriginatingUserName)));
                            Log.Debug(string.Format("JobName:  {0}", Common.Convert.ToString(ippPrintJob.JobName)));
                            Log.Debug(string.Format("NoOfCopies:  {0}", ippPrintJob.NoOfCopies));
                            Log.Debug(string.Format("PrintType:  {0}", ippPrintJob.PrintType));
                            Log.Debug("IPP Message creation succeeded");
                        }
                    }
                }
                catch (Exception)
                {
                    // Parsing errors, such as a message cut off in the middle of an attribute, are
                    // only logged at debug level. The caller gets ProcessReset.
                    Log.Debug("IPP Message processing in progress...");
                }
            }

            return errorValue;


        }

        /// <summary>
        /// Reads the message body after the header. Attributes are read one at a time until the end
        /// tag. Any bytes after that tag are document data for a started job; otherwise the result
        /// comes from the request validator.
        /// </summary>
        private ProcessMessageCode ProcessIPPMessage(string connectionId, byte[] arryData, IPPLib.IPPPrintJob ippPrintJob, int totalCount)
        {
            int index = 0;
            IPPRequestValidator ippRequestValidator = new IPPRequestValidator();

            ILog Log = new LogManager(MethodBase.GetCurrentMethod());
            // Reads the 9-byte header and advances index to 9. ProcessReset from it means the
            // header passed validation and parsing continues; any other code is returned
            // unchanged.
            ProcessMessageCode errorValue = this.SetIppMessageProperties(connectionId, arryData, ref index, ippPrintJob);

            if (errorValue != ProcessMessageCode.ProcessReset)
            {
                return errorValue;
            }

            IPPMessageAttribute attribute = new IPPMessageAttribute();
            // Peeks at the next tag byte without advancing. SetIPPMessageAttribute reads the tag
            // again together with the name and value and moves index past them.
            attribute.Tag = Common.Convert.ToSubArray<byte>(arryData, index, 1);

            while (attribute.Tag[0] != (byte)IppTagValue.End)
            {
                attribute.SetIPPMessageAttribute(arryData, ref index);
                // Attributes with tag byte 0x04 are read past so that index stays correct, but
                // they are not stored or passed to the job.
                if (attribute.Tag[0] != 0x04)
                {
                    // Passes each attribute to the job with the second operation-id byte, so the
                    // job can map attributes according to the operation.
                    ippPrintJob.SetPrintJobProperties(attribute, this.OperationId[1]);
                    this.Attributes.Add(attribute);
                }
                attribute = new IPPMessageAttribute();
                attribute.Tag = Common.Convert.ToSubArray<byte>(arryData, index, 1);

            }
            _endOfTag = Common.Convert.ToSubArray<byte>(arryData, index, 1);
            // Step past the end tag; from here index points at whatever follows the attribute
            // section.
            index++;
            // Document bytes that arrived in the same buffer as the request are processed
            // immediately. For example, with totalCount 500 and the end tag at position 180, the
            // 319 bytes from position 181 go to ProcessPrintJob.
            if (index < totalCount && ippPrintJob.IsStartJobAttributeFound)
            {
                _data = Common.Convert.ToSubArray<byte>(arryData, index, totalCount - index);
                ippPrintJob.ProcessPrintJob(_data);
                // Marks the connection as carrying print data, so Create sends the following
                // chunks straight to ProcessPrintJob.
                IsPrintDataFound = true;

                // A job small enough to fit in this single buffer finishes here; the flag is
                // cleared right away.
                if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.ReceivingPrintCompleted)
                {
                    errorValue = ProcessMessageCode.ProcessSuccess;
                    IsPrintDataFound = false;
                }
            }
            else
            {
                errorValue = ippRequestValidator.ValidateIPPRequest(arryData);

                // A Print-Job or Send-Document request with nothing after the end tag yields
                // ProcessReset instead of the validator's code, because its document data comes in
                // later chunks.
                if (OperationId[1] == (byte)Enumerations.OperationId.SendDocument && index >= totalCount)
                {
                    errorValue = ProcessMessageCode.ProcessReset;
                }
                if (OperationId[1] == (byte)Enumerations.OperationId.PrintJob && index >= totalCount)
                {
                    errorValue = ProcessMessageCode.ProcessReset;
                }
            }

            return errorValue;
        }

        /// <summary>
        /// Gets the position of the given attribute name in the IPP data.
        /// </summary>
        /// <param name="pattern">The attribute name.</param>
        /// <param name="ippFileData">The IPP data as text.</param>
        /// <returns>Position of the attribute name, 0 if not found.</returns>
        public int GetAttributeIndex(string pattern, string ippFileData)
        {
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            int index = 0;

            bool break_out = false;

            String hyphenAfterPattern = pattern + @"-*";  //check if after attribute an - attached

            String hyphenBeforePattern = @"-" + pattern; //check for attribute after - attached

            // The pattern is used as a regular expression without escaping, so callers pass plain
            // attribute names.
            String lettersAfterPattern = pattern + @"[a-z]*"; //check for attribute after any character attached

            try
            {
                // First pass: the pattern plus any trailing lowercase letters. The [a-z]* stops at
                // a hyphen, so for "printer-state" the longer name "printer-state-reasons" also
                // yields a match equal to "printer-state".
                var matches = Regex.Matches(ippFileData, lettersAfterPattern);

                if (matches.Count > 0)
                {
                    int count = 0;

                    foreach (Match match in matches)
                    {
                        if (pattern.Equals(match.Value))
                        {
                            count++;
                            index = match.Index;

                        }
                    }

                    // Accepted only if exactly one match equals the pattern. In the
                    // "printer-state" example, two exact matches reset index to 0, and the hyphen
                    // checks below decide instead.
                    if (count == 1)
                    {

                        break_out = true;

                    }
                    else
                    {

                        index = 0;
                    }

                }

                if(!break_out)
                {

                    // Second pass: occurrences preceded by a hyphen, which belong to a longer name
                    // that ends with the pattern. Their name positions are recorded so the third
                    // pass can exclude them.
                    var hyphenBeforeMatches = Regex.Matches(ippFileData, hyphenBeforePattern);
                    List<int> index_list_new = new List<int>();
                    bool is_match_found = false;
                    if (hyphenBeforeMatches.Count > 0)
                    {
                        foreach (Match match in hyphenBeforeMatches)
                        {
                            is_match_found = true;
                            if (match.Value.ElementAt(0).Equals('-'))
                            {
                                index_list_new.Add(match.Index + 1);
                            }
                            else
                            {
                                index_list_new.Add(match.Index);
                            }

                            if (pattern.Equals(match.Value))
                            {
                                index = match.Index;
                                break_out = true;
                            }

                        }
                        
                        
                    }

                    if (!break_out)
                    {
                        // Third pass: the pattern followed by any number of hyphens. A match
                        // equals the pattern only when no hyphen follows it.
                        var hyphenAfterMatches = Regex.Matches(ippFileData, hyphenAfterPattern);

                        if (is_match_found)
                        {

                            foreach (Match match in hyphenAfterMatches)
                            {

                                if (pattern.Equals(match.Value))
                                {

                                    // SingleOrDefault returns 0 when the position is not in the
                                    // list. A match is therefore accepted only if it is not the
                                    // tail of a hyphen-prefixed name. When several are accepted,
                                    // the last one wins, because the loop does not stop.
                                    int indexposition = index_list_new.SingleOrDefault(s => s == match.Index);

                                    if (indexposition != match.Index)
                                    {
                                        index = match.Index;
                                        break_out = true;
                                    }

                                }

                            }

                        }
                        else
                        {
                                // Without hyphen-prefixed occurrences, every exact match
                                // qualifies, and the last one found is kept.
                                foreach (Match match in hyphenAfterMatches)
                                {

                                    if (pattern.Equals(match.Value))
                                    {
                                        index = match.Index;

                                    }

                                }

                        }
                    }


                }
            }

            catch (Exception e)
            {
                // On a regex error, the index found so far is still returned.
                Log.Error("Exception occured in identifying index for pattern - "+pattern+"- "+e.Message.ToString());
            }
            return index;
        }

        /// <summary>
        /// Builds the static attributeList from a recorded IPP response. Each requested attribute
        /// is located by text search and its tag, name and values are read, and some values are
        /// rewritten for this device. It returns false only if an exception escapes the
        /// per-attribute handling.
        /// </summary>
        public bool ParseDataFromIPPMessageFile(byte[] ippMessageRecorded, List<string> ippAttribList,string macAddress, string ipAddress)
        {
            // Both lists are cleared first, so a failed or partial parse never mixes with earlier
            // results.
            attributeList.Clear();
            Attributes.Clear();

            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            try
            {

                // Group keywords are expanded to their member names before the search.
                ippAttribList = GetRequestedAttributesList(ippAttribList);

                // For an empty request list or "all", the whole recording is parsed through
                // Create, and the names found there become the list to extract.
                if (ippAttribList.Count.Equals(0) || ippAttribList.Contains("all"))
                {

                    Create(ippMessageRecorded);
                    // The defaults added by SetDefaultValues are removed, so they do not show up
                    // as recorded attributes.
                    Attributes.RemoveAll(x => System.Text.Encoding.ASCII.GetString(x.Name) == "attributes-charset");
                    Attributes.RemoveAll(x => System.Text.Encoding.ASCII.GetString(x.Name) == "attributes-natural-language");

                    this.UpdateDriverInfoUri(ipAddress);
                    ippAttribList = GetRecordedAttributeList();
                }
                                                                  
                if (ippAttribList.Count != 0)
                {
                    // Decoded as ASCII with one character per byte, so a text index found by
                    // GetAttributeIndex is also the byte offset in ippMessageRecorded.
                    string strdata = System.Text.Encoding.ASCII.GetString(ippMessageRecorded);

                    Log.Debug("IPP Response:");

                    for (int i = 0; i < ippAttribList.Count; i++)
                    {

                        string pattern = ippAttribList[i];                        

                        int index = GetAttributeIndex(pattern, strdata);

                        // Index 0 means the name was not found, or was ambiguous, and the
                        // attribute is skipped.
                        if (index > 0)
                        {
                            int length = pattern.Length;

                            // offset sub 1 for attribute tag = 1 byte, 2 bytes for attribute name length, sub for value  = 3, 6 bytes from name end
                            int offset = index - 3;

                           
                            try
                            {

                                do
                                {
                                    byte[] lengthBytes = new byte[] { };

                                    IPPMessageAttribute Attribute = new IPPMessageAttribute();

                                    Attribute.Tag = Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, 1);

                                    offset++;

                                    Attribute.SizeOfName = Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, 2);

                                    //size of name
                                    offset = offset + 2;

                                    lengthBytes = Common.Common.CombineByteArrays(new byte[][] { lengthBytes, Attribute.SizeOfName });

                                    // The two length bytes come in wire order and are reversed
                                    // before Common.Convert.ToInteger turns them into the name
                                    // length.
                                    Array.Reverse(lengthBytes);

                                    int namelength = Common.Convert.ToInteger(lengthBytes);

                                    Attribute.Name = Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, namelength);

                                    offset = offset + namelength;

                                    //Size of Value
                                    Attribute.SizeOfValue = Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, 2);

                                    //Offset incremented by 2 bytes
                                    offset = offset + 2;

                                    lengthBytes = new byte[] { };
                                    lengthBytes = Common.Common.CombineByteArrays(new byte[][] { lengthBytes, Attribute.SizeOfValue });

                                    Array.Reverse(lengthBytes);

                                    int valuelength = Common.Convert.ToInteger(lengthBytes);

                                    // Reads the value bytes; offset then points at the tag of the
                                    // next attribute or of the next additional value.
                                    Attribute.Value = Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, valuelength);

                                    //Value - length offset increment
                                    offset = offset + valuelength;

                                    // While a job's data is being received, the recorded
                                    // printer-state is replaced with the value 4, so the reply
                                    // reports the printer as processing.
                                    if ((UtilsLib.PrintJobManager.Jobstatus == UtilsLib.PrintJobManager.PrintJobStatus.ReceivingPrintData) && (pattern == "printer-state"))
                                    {
                                        //Check print status and update status to processing
                                        Attribute.Value = new byte[] { 0x00, 0x00, 0x00, 0x04 };
                                    }

                                    // The recorded value is replaced with the static UUID.
                                    if (pattern == "printer-uuid")
                                    {
                                        Attribute.Value = Common.Convert.ToByteArray(UUID);
                                    }

                                    // The TLS entry of uri-security-supported and any ipps printer
                                    // URI are added only when the configured protocol is not
                                    // IPP-only. All other values are added as read.
                                    if ((pattern == "uri-security-supported" && Encoding.ASCII.GetString(Attribute.Value) == "tls") || (pattern == "printer-uri-supported" && Encoding.ASCII.GetString(Attribute.Value).Contains("ipps")))
                                    {
                                        // Secure protocol values are left out when only IPP is supported.
                                        if (IPPListener.printSupportedProtocol != Constants.PRINT_SUPPORTED_PROTOCOL.IPP_SUPPORT)
                                        {
                                            attributeList.Add(Attribute);
                                        }
                                    }
                                    else
                                    {
                                        attributeList.Add(Attribute);
                                    }

                                    Common.Convert.ToSubArray<byte>(ippMessageRecorded, offset, 5);

                                    // The attribute is already in attributeList; because
                                    // IPPMessageAttribute is a reference type, changing it here
                                    // changes that list entry too.
                                    if (pattern.Equals("printer-info") || pattern.Equals("printer-dns-sd-name"))
                                    {
                                        string strCurrentName = System.Text.Encoding.ASCII.GetString(Attribute.Value);
                                        int openBracketposition = strCurrentName.IndexOf('[');

                                        // Keeps the text before '[' and appends the last six
                                        // characters of the MAC address in brackets. For example,
                                        // "Office Printer [ABC123]" with MAC "001122AABBCC"
                                        // becomes "Office Printer [AABBCC]". A value without '['
                                        // makes Substring throw, and the catch below skips the
                                        // attribute.
                                        string newPrinterName = strCurrentName.Substring(0, openBracketposition).TrimEnd() + " [" + macAddress.Substring(macAddress.Length - 6) + "]";
                                        Attribute.Value = Common.Convert.ToByteArray(newPrinterName);
                                        Attribute.SizeOfValue = Common.Convert.ToByteArray(newPrinterName.Length);
                                    }

                                } while (ippMessageRecorded[offset + 3] == 0x00);



                            }
                            catch(Exception e)
                            {
                                // A read past the end of the buffer, for example at the last
                                // attribute before the end tag, ends only this attribute; the next
                                // name is still processed.
                                Log.Error("Exception occured for pattern - "+pattern+" - "+e.Message.ToString());
                            }

                            }

                        }
                    // Removes repeated entries, judged by IPPMessageAttribute's equality. The same
                    // attribute can be reached through more than one requested name.
                    attributeList = attributeList.Distinct().ToList();
                    _endOfTag = new byte[] { (byte)IppTagValue.End };
                }
                }
            catch
            {
                // Any failure outside the per-attribute handling, such as an unreadable group
                // expansion, makes the whole parse report false.
                return false;
            }

            return true;

        }

        /// <summary>
        /// If attribute found,Changes the value of the specified ipp attribute(s) to the specified value(s), if exists in the IPP Message
        /// </summary>
        /// <param name="changingAttributePair">The changing attribute pair.</param>
        /// <returns>
        ///   <c>true</c> if a changing attribute is found and updated; otherwise, <c>false</c>.
        /// </returns>
        public bool ChangeAttributeValues(Dictionary<string, string> changingAttributePair)
        {
            // The result shows only that the dictionary had entries. UpdateAttribute does its own
            // lookup and skips names it cannot find.
            bool updationResult = false;

            if (changingAttributePair.Any())
            {
                foreach (var pair in changingAttributePair)
                {
                    UpdateAttribute(pair.Key, pair.Value);

                    updationResult = true;
                }
            }

            return updationResult;
        }

        /// <summary>
        /// Update the value of the specified ipp attribute(s) to the specified value(s), if exists in the static base data
        /// </summary>
        /// <param name="changingAttributePair">The changing attribute pair.</param>
        /// <returns>
        ///   <c>true</c> if a changing attribute is found and updated; otherwise, <c>false</c>.
        /// </returns>
        public bool UpdateAttributeValues(Dictionary<string, string> changingAttributePair)
        {
            // Works on the static attributeList built by ParseDataFromIPPMessageFile, not on this
            // instance's Attributes.
            bool updationResult = false;

            if (changingAttributePair.Any())
            {
                foreach (var pair in changingAttributePair)
                {
                    Log = new LogManager(MethodBase.GetCurrentMethod());

                    // Only the first entry with the given name is changed; additional values that
                    // follow it are left as they are.
                    int index = attributeList.FindIndex(x => Encoding.ASCII.GetString(x.Name) == pair.Key);

                    if (index >= 0)
                    {
                        attributeList[index].Value = Common.Convert.ToByteArray(pair.Value);

                        // The length field is rebuilt from the character count of the new value.
                        attributeList[index].SizeOfValue = Common.Convert.ToByteArray(pair.Value.Length);

                        updationResult = true;
                    }
                }


                Log.Debug("Updated IPP attribute successfully");
            }

            return updationResult;
        }

        /// <summary>
        /// Gets the attribute list, Returns the attributes collection in list format.
        /// </summary>
        /// <returns>
        /// returns the attributes collections in list format
        /// </returns>
        public List<IPPAttribute> GetAttributeList()
        {
            // Converts each attribute's name and value bytes to trimmed strings. Additional values
            // keep an empty name, so callers can tell which values belong to the attribute before
            // them.
            return Attributes.Select(ippatribute => new { ippatribute, name = Common.Convert.ToString(ippatribute.Name) })
                               .Select(c => new { c, Value = Common.Convert.ToString(c.ippatribute.Value) })
                               .Select(c => new IPPAttribute(c.c.name.Trim(), c.Value.Trim())).ToList();
        }

        /// <summary>
        /// Gets the attribute values.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>Attribute value list</returns>
        public List<string> GetAttributeValues(string attributeName)
        {
            // Collects the values of the first attribute with this name, together with the
            // additional values that follow it.
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());
            var attributeFound = false;
            List<string> values = new List<string>();

            foreach (var attribute in GetAttributeList())
            {
                // An empty-named entry counts only after a match. For example,
                // requested-attributes followed by two empty-named entries and then
                // document-format yields three values and stops at document-format.
                if (attributeName.Trim().Equals(attribute.Name.Trim()) || (attributeFound && attribute.Name.Trim() == string.Empty))
                {
                    values.Add(attribute.Value);
                    attributeFound = true;
                }
                else
                {
                    if (attributeFound)
                    {
                        // Stops at the first named attribute after the match, so a later
                        // occurrence of the same name is never read.
                        break;
                    }
                }
            }

            Log.Debug($"Attribute Name : {attributeName}; Values : ", values);
            return values;
        }

        /// <summary>
        /// Returns each distinct attribute name in the order parsed. The empty names of additional
        /// values are removed.
        /// </summary>
        public List<string> GetRecordedAttributeList()
        {
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            var attributeNames = GetAttributeList().Select(c => c.Name).ToList();

            attributeNames.RemoveAll(x => x == "");

            return attributeNames.Distinct().ToList();
        }

        /// <summary>
        /// Returns the built IPP Message as bytes.
        /// </summary>
        /// <returns> Built IPP Message as bytes</returns>
        public byte[] GetAsBuffer()
        {
            // Serializes the message: version (2 bytes), operation or status (2), the static
            // RequestId (4), the operation group tag (1), the first two attributes,
            // AttributeGroupTag, the remaining attributes, the end tag and any document data.
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());
            try
            {

               var builtIPPMessageInBytes = Common.Common.CombineByteArrays(new byte[][] { this.VersionNumber, this.OperationId, RequestId, _operationAttributesTag });

               // The first two attributes are written before AttributeGroupTag. The list must
               // start with charset and language, as SetDefaultValues and
               // GetIPPMessageAttributeList set it up. With fewer than two attributes this throws,
               // and null is returned.
               for (int i=0;i<2;i++)
               {
                   builtIPPMessageInBytes = Common.Common.CombineByteArrays(new byte[][] { builtIPPMessageInBytes,Attributes[i].Tag, Attributes[i].SizeOfName, Attributes[i].Name,
                                                                            Attributes[i].SizeOfValue,Attributes[i].Value});
               }

               // AttributeGroupTag is static and empty by default, in which case no byte is
               // inserted between the two groups.
               builtIPPMessageInBytes = Common.Common.CombineByteArrays(new byte[][] { builtIPPMessageInBytes, AttributeGroupTag });

               for (int i = 2; i < Attributes.Count; i++)
               {
                   builtIPPMessageInBytes = Common.Common.CombineByteArrays(new byte[][] { builtIPPMessageInBytes, Attributes[i].Tag, Attributes[i].SizeOfName,Attributes[i].Name,
                                                                            Attributes[i].SizeOfValue,Attributes[i].Value});
               }

               builtIPPMessageInBytes = Common.Common.CombineByteArrays(new byte[][] { builtIPPMessageInBytes, this._endOfTag, this._data });

               return builtIPPMessageInBytes;
            }
            catch (Exception ex)
            {
                // Errors are logged, and the method then falls through to the second log entry and
                // returns null. Callers must check for null.
                Log.Error(string.Format("IPP Message to buffer Error : {0}", ex.Message));
            }

            Log.Error("IPP Message to buffer is in Unexpected error");

            return null;
        }

        /// <summary>
        /// Sets the ipp message attribute.
        /// </summary>
        /// <param name="ippmessageAttribute">The ippmessage attribute - Attribute Class - holds the attribute name, designator and values of attribute</param>
        /// <returns>
        /// Is Attribute successfully set
        /// </returns>
        public bool SetAttribute(IPPMessageAttribute ippmessageAttribute)
        {
            // Appends one attribute at the end. Serialization order follows list order, so
            // attributes belonging to the leading group must be added first.
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            bool isSetSuccessfully = true;

            try
            {

                this.Attributes.Add(ippmessageAttribute);
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("IPP Message Attribute setting is failed. Error : {0}", ex.Message));

                isSetSuccessfully = false;
            }

            return isSetSuccessfully;

        }

        /// <summary>
        /// Sets the ipp message attribute.
        /// </summary>
        /// <param name="ippmessageAttributes">The ippmessage attributes - Attribute Class - holds the attribute name, designator and values of attribute</param>
        /// <returns>
        /// Is Attribute successfully set
        /// </returns>
        public bool SetAttribute(List<IPPMessageAttribute> ippmessageAttributes)
        {
            // Appends all given attributes in order. Returns false only if AddRange throws.
            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            bool isSetSuccessfully = false;

            try
            {

                this.Attributes.AddRange(ippmessageAttributes);
                isSetSuccessfully = true;
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("IPP Message Attribute setting is failed. Error : {0}", ex.Message));
            }

            return isSetSuccessfully;

        }

        /// <summary>
        /// Sets the default values.
        /// </summary>
        private void SetDefaultValues(ActionType actionType, ProcessMessageCode processCode = ProcessMessageCode.ProcessSuccess)
        {
            // Sets every message to version 1.1 with a fresh attribute list that starts with
            // charset and language. Any exception is swallowed, so a message can end up with fewer
            // default fields.
            try
            {
                this.VersionNumber = new byte[] { 0x01, 0x01 };
                this._operationAttributesTag = new byte[] { (byte)IppTagValue.Operation };
                this._endOfTag = new byte[] { (byte)IppTagValue.End };
                this._data = new byte[] { };
                this.Attributes = new List<IPPMessageAttribute>();

                if (actionType == ActionType.Response)
                {
                    _isResponse = true;

                    if (processCode == ProcessMessageCode.ProcessSuccess)
                    {
                        // For a success response the two bytes become zero; in an IPP response
                        // this position holds the status code.
                        this.OperationId = new byte[2];
                    }

                }
                else
                {
                    _isResponse = false;
                    // A request gets operation id 0x000b.
                    this.OperationId = new byte[] { 0x00, 0x0b };
                }

                // The order matters: charset must come first and language second, because
                // GetAsBuffer writes positions 0 and 1 before the group tag.
                this.AddAttributeCharset();
                this.AddAttributeLanguage(processCode);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Add attribute char-set to the attribute list
        /// </summary>
        private void AddAttributeCharset()
        {
            IPPMessageAttribute attributeCharset = new IPPMessageAttribute((byte)IppTagValue.Charset, "attributes-charset", "utf-8");

            Attributes.Add(attributeCharset);
        }

        /// <summary>
        /// Adds attribute language to the attribute list
        /// </summary>
        private void AddAttributeLanguage(ProcessMessageCode processCode = ProcessMessageCode.ProcessSuccess)
        {
            if (_isResponse)
            {
                IPPMessageAttribute attributeLanguage = new IPPMessageAttribute((byte)IppTagValue.Language, "attributes-natural-language", "en");

                if(processCode != ProcessMessageCode.ProcessSuccess)
                {                    
                    // A response for a non-success code uses the constructor overload with the
                    // extra argument 0x04. Requests and success responses use the plain
                    // three-argument form.
                    attributeLanguage = new IPPMessageAttribute((byte)IppTagValue.Language, "attributes-natural-language", "en", 0x04);
                }

                Attributes.Add(attributeLanguage);
            }
            else
            {
                IPPMessageAttribute attributeLanguage = new IPPMessageAttribute((byte)IppTagValue.Language, "attributes-natural-language", "en");

                Attributes.Add(attributeLanguage);
            }

        }

        /// <summary>
        /// Updates the attribute list with provided attribute and its value
        /// </summary>
        /// <param name="name">Name of the attribute</param>
        /// <param name="value">Value of the attribute</param>
        public void UpdateAttribute(string name, string value)
        {
            this.Log = new LogManager(MethodBase.GetCurrentMethod());

            // A match at position 0 is not updated, because the test below is index > 0. After
            // SetDefaultValues, that position holds the charset.
            int index = Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == name);

            if (index > 0)
            {

                Attributes[index].Value = Common.Convert.ToByteArray(value);

                // The length bytes are built from the character count and then reversed, unlike
                // UpdateAttributeValues, which stores them without reversing.
                Attributes[index].SizeOfValue = Common.Convert.ToByteArray(value.Length);

                Array.Reverse(Attributes[index].SizeOfValue);

                this.Log.Debug("Updated IPP attribute successfully");
            }
        }

        /// <summary>
        /// Sets the requested attribute all.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        public void SetRequestedAttributeAll(string ipAddress)
        {
            this.Log = new LogManager(MethodBase.GetCurrentMethod());

            try
            {

                IPPMessageAttribute printerUri = new IPPMessageAttribute((byte)IppTagValue.Uri, "printer-uri", ipAddress == null ? "/ipp/printer" : string.Format("ipp://{0}/ipp/printer", ipAddress));

                this.Attributes.Add(printerUri);

                // Asks for every attribute. The printer-uri and requested-attributes attributes
                // follow charset and language in the list.
                IPPMessageAttribute requestedAttributes = new IPPMessageAttribute((byte)IppTagValue.Keyword, "requested-attributes", "all");

                this.Attributes.Add(requestedAttributes);

                this.Log.Debug("Added requested attribute to the attribute successfully.");
            }
            catch (Exception)
            {
                this.Log.Error("Error while adding requested attribute to the attribute successfully.");
            }
        }

        /// <summary>
        /// Gets the ipp message attribute list.
        /// </summary>
        /// <param name="requestIppMessage">The request ipp message.</param>
        /// <returns>builded IPPMessage</returns>
        public IPPMessage GetIPPMessageAttributeList(IPPMessage requestIppMessage)
        {
            // Builds a response from this instance's attributes, limited to those named in the
            // request's requested-attributes. It returns null when the request names none.
            this.Log = new LogManager(MethodBase.GetCurrentMethod());

            List<string> requestedAttributes = requestIppMessage.GetAttributeValues("requested-attributes");

            IPPMessage responseIppMessage = null;

            IPPPrintJob ippPrintJob = new IPPPrintJob();

            if (requestedAttributes.Count != 0)
            {
                // The response takes the request's version and the static RequestId; its
                // constructor adds fresh charset and language attributes.
                responseIppMessage = new IPPMessage(requestIppMessage.VersionNumber, RequestId, ActionType.Response);
                List<IPPMessageAttribute> responseAttributes = new List<IPPMessageAttribute>();
                // Reverses the length bytes of every attribute in place. A second call restores
                // the original order, so each call of this method flips the byte order of these
                // attribute objects again.
                ReConfigureIPPMessageAttributeSize();

                if (requestedAttributes.Contains("all"))
                {
                    // For "all", the new default charset and language are dropped, and this
                    // instance's full list is copied over. The response shares the same attribute
                    // objects.
                    responseIppMessage.Attributes.RemoveAll(x => Encoding.ASCII.GetString(x.Name) == "attributes-charset");
                    responseIppMessage.Attributes.RemoveAll(x => Encoding.ASCII.GetString(x.Name) == "attributes-natural-language");
                    responseIppMessage.Attributes.AddRange(Attributes);
                    return responseIppMessage;
                }
                else
                {
                    foreach (var requestedAttribute in requestedAttributes)
                    {
                        int index = Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == requestedAttribute);

                        // Requested names that are not found, or that are at position 0, are
                        // skipped without any error entry.
                        if (index > 0)
                        {

                            responseAttributes.Add(Attributes[index]);

                            for (int cntr = index + 1; cntr < Attributes.Count; cntr++)
                            {

                                ////Check to see the attribute is multi valued
                                if (Encoding.ASCII.GetString(Attributes[cntr].Name) == string.Empty)
                                {
                                    // Empty-named entries directly after a match are additional
                                    // values of that attribute and are copied with it.
                                    responseAttributes.Add(Attributes[cntr]);
                                }
                                else
                                {
                                    break;
                                }

                            }
                        }
                    }

                    responseIppMessage.SetAttribute(responseAttributes);

                }
            }

            return responseIppMessage;
        }

        /// <summary>
        /// Flips the byte order of both length fields on every attribute. The arrays are changed in
        /// place, so each call undoes the previous one.
        /// </summary>
        private void ReConfigureIPPMessageAttributeSize()
        {
            foreach (var attribute in Attributes)
            {

                Array.Reverse(attribute.SizeOfName);

                Array.Reverse(attribute.SizeOfValue);

            }
        }

        /// <summary>
        /// Replaces dotted IPv4 addresses with ipAddress in five URI-type attributes of the static
        /// attributeList, and in the additional values that follow each one.
        /// </summary>
        public bool UpdateIPAddress(string ipAddress)
        {
            bool isUpdated = false;

            foreach (var attribute in new List<string>() {"printer-icons",
                                                      "printer-more-info",
                                                    "printer-supply-info-uri",
                                                    "printer-uri-supported",
                                                    "printer-icc-profiles"})
            {
                var index = attributeList.FindIndex(x => Encoding.ASCII.GetString(x.Name) == attribute);

                if (index >= 0)
                {
                    // The first value gets only the address replaced; the ipps port handling below
                    // applies only to additional values.
                    var newValue = Common.Common.ReplaceWith(Encoding.ASCII.GetString(attributeList[index].Value), @"\b(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})\b", ipAddress, RegexOptions.None);

                    attributeList[index].Value = Common.Convert.ToByteArray(newValue);

                    attributeList[index].SizeOfValue = Common.Convert.ToByteArray(newValue.Length);

                    // Walks the additional values (empty names) after the match and stops at the
                    // next named attribute.
                    for (int i = (index + 1); i < attributeList.Count; i++)
                    {
                        if (Encoding.ASCII.GetString(attributeList[i].Name) != string.Empty)
                        {
                            break;
                        }

                        newValue = Common.Common.ReplaceWith(Encoding.ASCII.GetString(attributeList[i].Value), @"\b(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})\b", ipAddress, RegexOptions.None);
                        // For an ipps value, a three-digit port after a colon is changed to 443.
                        // If no such port is found, the address is replaced again from the
                        // original value, with ":443" appended.
                        if(newValue.Contains("ipps"))
                        {
                            if(Regex.IsMatch(newValue, @"\b(:\d{3})\b"))
                                newValue = Common.Common.ReplaceWith(newValue, @"\b(:\d{3})\b", ":443", RegexOptions.None);
                            else
                                newValue = Common.Common.ReplaceWith(Encoding.ASCII.GetString(attributeList[i].Value), @"\b(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})\b", ipAddress + ":443", RegexOptions.None);
                        }
                        attributeList[i].Value = Common.Convert.ToByteArray(newValue);

                        attributeList[i].SizeOfValue = Common.Convert.ToByteArray(newValue.Length);
                        // True only after at least one additional value was rewritten. A matched
                        // attribute with a single value leaves the result false.
                        isUpdated = true;
                    }
                }




            }

            return isUpdated;
        }



        /// <summary>
        /// Returns where the IPP message starts in the buffer, skipping any LaserJet header. The
        /// search is for the charset attribute: its tag, a two-byte name length and the first
        /// letter of the name.
        /// </summary>
        private int CheckLJHeader(byte[] encodedData)
        {
            this.Log = new LogManager(MethodBase.GetCurrentMethod());

            //Search for the attributes-charset attribute
            int index = Common.Common.SearchBytePattern(new byte[] { 0x47, 0x00, 0x12, 0x61 }, encodedData, 0);

            // A buffer whose tenth byte is 0x48 is treated as starting at position 0.
            if (encodedData.Length > 9 && encodedData[9] == 0x48)
            {
                index = 0;
            }


            // In a bare IPP message the charset attribute comes right after the 9-byte header: 2
            // bytes version, 2 operation, 4 request id and 1 group tag. A hit at 9 therefore means
            // there is no prefix.
            if (index == 9)
            {
                index = 0;
            }
            else if (index > 0)
            {
                // A later hit means the IPP header starts 9 bytes earlier. For example, a hit at
                // 29 gives a start of 20, and the first 18 bytes are kept as the LaserJet header.
                index = index - 9;

                //LJ Header
                _ljHeader = Common.Convert.ToSubArray<byte>(encodedData, 0, index - 2);
            }
            else
            {
                // Pattern not found: the buffer is assumed to start with IPP data.
                index = 0;
            }

            this.Log.Debug(string.Format("LaserJet Header starting position: {0}", index));

            return index;
        }

        /// <summary>
        /// Returns the IPP part of a received chunk. It strips an HTTP header up to the first blank
        /// line and any LaserJet prefix, and restores non-ASCII bytes that the text round trip had
        /// replaced. ippDataSize is the length of the returned part.
        /// </summary>
        private byte[] GetFormatedIPPMessage(byte[] arrIppData, out int ippDataSize)
        {
            this.Log = new LogManager(MethodBase.GetCurrentMethod());
            ippDataSize = 0;

            var encodedString = new byte[] { };
            int index = 0;

            try
            {
                //Receive IPP data
                var nonAsciiBytes = Common.Common.checkAscii(arrIppData);
                string asciiText = Encoding.ASCII.GetString(arrIppData);
                int startpos = asciiText.IndexOf("\r\n\r\n");
                // Stripped only when a blank line exists after position 0 and is not at the very
                // end. A header-only chunk is kept whole.
                if (startpos > 0 && (startpos + 4) != arrIppData.Length)
                {
                    asciiText = asciiText.Remove(0, startpos + 4); // bypass HTTP header
                }
                // After ASCII decoding the text is pure ASCII, so re-encoding gives one byte per
                // character, and the saved positions still line up once shifted.
                encodedString = System.Text.Encoding.Default.GetBytes(asciiText);

                // Runs on the rebuilt buffer before the non-ASCII bytes are put back. The searched
                // pattern is ASCII, so the '?' placeholders do not affect it.
                index = this.CheckLJHeader(encodedString);

                ippDataSize = encodedString.Length - index;

                if(nonAsciiBytes.Any())
                {
                    foreach(var itm in nonAsciiBytes)
                    {
                        try
                        {
                            int position = itm.Key;

                            if (startpos > 0)
                            {
                                // Positions are shifted by the removed header length. A position
                                // inside the header becomes negative and throws, and the empty
                                // catch skips it.
                                position = (position - startpos) - 4;
                            }

                            encodedString[position] = Byte.Parse(itm.Value.ToString());
                        }
                        catch { }
                    }
                }
            }
            catch (Exception)
            {
                Log.Error("Exception while formatting the IPP Message");
            }

           // Cuts the buffer from the LaserJet offset to the end.
           return Common.Convert.ToSubArray<byte>(encodedString, index, ippDataSize);

        }

        /// <summary>
        /// Replaces a "printer-description" or "job-template" group request with that group's
        /// attribute names; any other list is returned unchanged.
        /// </summary>
        private List<string> GetRequestedAttributesList(List<string> ippAttribList)
        {
            this.Log = new LogManager(MethodBase.GetCurrentMethod());

            if (ippAttribList.Contains("printer-description"))
            {
                return IPPMessageAttribute.GetPrinterDescriptionAttributes();
            }
            else if (ippAttribList.Contains("job-template"))
            {
                return IPPMessageAttribute.GetJobTemplateAttributes();
            }

            return ippAttribList;

        }

        /// <summary>
        /// Decides whether a chunk on the job connection is a new Send-Document request. It reads
        /// the version and operation id into this instance and validates them. True only when
        /// validation returns ProcessReset and the operation byte is Send-Document.
        /// </summary>
        private bool IsSendDocRequest(byte[] arryIppData)
        {
            ProcessMessageCode errorValue = ProcessMessageCode.ProcessReset;
            try
            {
                IPPRequestValidator ippRequestValidator = new IPPRequestValidator(this);
                int ippDataSize;
                byte[] _actualData = GetFormatedIPPMessage(arryIppData, out ippDataSize);

                int index = 0;
                VersionNumber = Common.Convert.ToSubArray<byte>(_actualData, index, 2);
                index += 2;
                OperationId = Common.Convert.ToSubArray<byte>(_actualData, index, 2);
                index += 2;

                errorValue = ippRequestValidator.ValidateNonOperationAttributes(_actualData);

            }
            catch
            {
                // A chunk that cannot be read as an IPP header is marked Unknown, so it is not
                // treated as a Send-Document request.
                errorValue = ProcessMessageCode.Unknown;
            }

            IPPLib.IPPPrintJob ippPrintJob = new IPPLib.IPPPrintJob();
            ippPrintJob.IsStartJobAttributeFound = false;

            if (errorValue == ProcessMessageCode.ProcessReset && OperationId[1] == (byte)Enumerations.OperationId.SendDocument)
            {
                // when operation id 0x0006 send document request triggered
                // Print job will not trigger
                ippPrintJob.IsStartJobAttributeFound = true;
                return true;
            }

            return false;

        }

        /// <summary>
        /// Reads the 9-byte header into the instance: version, operation id, the static RequestId
        /// and the group tag, leaving index at 9. It validates the header and records job state
        /// according to the operation. ProcessReset means "continue parsing".
        /// </summary>
        public ProcessMessageCode SetIppMessageProperties(string connectionId,byte[] arryData, ref int index, IPPLib.IPPPrintJob ippPrintJob)
        {
            ProcessMessageCode errorValue = ProcessMessageCode.ProcessReset;

            IPPRequestValidator ippRequestValidator = new IPPRequestValidator(this);

            ILog Log = new LogManager(MethodBase.GetCurrentMethod());

            // Clears the attribute list, so parsing does not keep the default charset and
            // language; the list will hold exactly the attributes read from the message.
            this.Attributes.Clear();

            try
            {
                VersionNumber = Common.Convert.ToSubArray<byte>(arryData, index, 2);
                index += 2;
                OperationId = Common.Convert.ToSubArray<byte>(arryData, index, 2);
                index += 2;

                RequestId = Common.Convert.ToSubArray<byte>(arryData, index, 4);
                index += 4;

                _operationAttributesTag = Common.Convert.ToSubArray<byte>(arryData, index, 1);
                index += 1;
            }
            catch (Exception attributeDataError)
            {
                // A header too short to read is only logged. Validation below still runs on the
                // same data and decides the result.
                Log.Debug("Failed to retrieve attribute from message " + attributeDataError.Message);
            }

            errorValue = ippRequestValidator.ValidateNonOperationAttributes(arryData);

            if (errorValue != ProcessMessageCode.ProcessReset)
            {
                return errorValue;
            }

            // The switch looks only at the low byte of the operation id.
            switch (OperationId[1])
            {
                //Cancel-job, Cancel-my-jobs
                case 0x03:
                case 0x07:
                    {
                        errorValue = ProcessMessageCode.ProcessReset;
                        ippPrintJob.IsStartJobAttributeFound = false;
                        break;
                    }
                //Print-job, Send-Document
                case 0x02:
                // Starting a job stores the connection id here and in SSLServer, sets
                // IsPrintDataFound, saves the request id and records the job type. Later chunks on
                // this connection then bypass parsing in Create until the job completes.
                case 0x06:
                    {
                        ippPrintJob.IsStartJobAttributeFound = true;
                        _uniqueConnectionId = connectionId;
                        SSLServer.dataConnectionID = connectionId;
                        IsPrintDataFound = true;
                        SendDocReqId = new byte[4];
                        // Copies the 4 request-id bytes into a new array, so the saved value is
                        // unaffected when RequestId is later replaced.
                        Array.Copy(RequestId, SendDocReqId, 4);
                        JobTypeId = OperationId[1] == 0x02 ? JobType.Printjob : JobType.SendDocument;
                        PrintJobUtils.IsCompression(arryData);
                        UtilsLib.PrintJobManager.IsPrintHeaderFound = false;
                    }
                    break;

                //Set-job-attributes
                case 0x04:
                    {
                        // The whole message is passed on for monochrome processing; the result
                        // stays ProcessReset, so parsing continues.
                        UtilsLib.PrintJobUtils.ProcessMonochrome(arryData);
                        break;
                    }
                case 0x05:
                    {
                        // Marks a job as started on this connection without setting
                        // IsPrintDataFound. The next chunk from this connection goes to
                        // IsSendDocRequest first.
                        ippPrintJob.IsStartJobAttributeFound = true;
                        _uniqueConnectionId = connectionId;
                        Log.Debug("Found job attribute...");
                        break;
                    }
                case 0x0a:
                    {
                        // Resets print-header detection and marks the connection as the job
                        // connection, without setting IsPrintDataFound.
                        UtilsLib.PrintJobManager.IsPrintHeaderFound = false;
                        ippPrintJob.IsStartJobAttributeFound = true;
                        _uniqueConnectionId = connectionId;

                        break;
                    }
            }

            return errorValue;
        }

        /// <summary>
        /// Moves the driver info URI attribute from Attributes into the static attributeList, with
        /// any IPv4 address in its value replaced by ipAddress. A match at position 0 is ignored.
        /// </summary>
        public void UpdateDriverInfoUri(string ipAddress)
        {
            string prevStr = "";

            var index = Attributes.FindIndex(x => System.Text.Encoding.ASCII.GetString(x.Name) == "hp-driver-info-uri");
            if (index > 0)
            {
                prevStr = System.Text.Encoding.ASCII.GetString(Attributes[index].Value);

                //Remove attribute from current list
                Attributes.RemoveAll(x => System.Text.Encoding.ASCII.GetString(x.Name) == "hp-driver-info-uri");

                //also remove old IP using reg exp
                bool isName = true;
                // After the named entry is removed, its additional values shift down to the same
                // index and are removed one by one until a named attribute or the end of the list.
                while (isName)
                {
                    if (index >= Attributes.Count())
                        break;

                    if (System.Text.Encoding.ASCII.GetString(Attributes[index].Name) == "")
                    {
                        Attributes.RemoveAt(index);
                    }
                    else
                    {
                        isName = false;
                        break;
                    }
                }

                //Ip Address regex filter
                Regex regex = new Regex(@"\d\d?\d?\.\d\d?\d?\.\d\d?\d?\.\d\d?\d?");

                //replace host IP
                string newStr = regex.Replace(prevStr, new MatchEvaluator(m => ipAddress));

                //add new value
                IPPMessageAttribute attribute = new IPPMessageAttribute((byte)IppTagValue.Uri, "hp-driver-info-uri", newStr);

                // Only the first value's text is carried over, and the new attribute goes to the
                // static attributeList, not to Attributes.
                IPPMessage.attributeList.Add(attribute);
            }
        }

        /// <summary>
        /// Set when a Print-Job or Send-Document request starts a job. Create uses it to restore
        /// the matching operation id once the job's data is complete.
        /// </summary>
        public enum JobType
        {
            Printjob = 0,
            SendDocument = 1
        }


    }
}
