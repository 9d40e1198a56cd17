namespace IPPLib
{
    /// <summary>
    /// IPP constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Default IPP port
        /// </summary>
        public const int IppPort = 631;

        /// <summary>
        /// Default IPPS port
        /// </summary>
        public const int IppsPort = 443;

        /// <summary>
        /// Character encoding used for IPP
        /// </summary>
        public const string IppUtfEnc = "utf-8";

        /// <summary>
        /// Language encoding used for IPP
        /// </summary>
        public const string IppLangUs = "en-us";

        /// <summary>
        /// Language encoding used for IPP
        /// </summary>
        public const string IppLang = "en";

        /// <summary>
        /// Printer settings file relative path
        /// </summary>
        public const string CJ_PRINT_SETTINGS = @"\PrintSettings.xml";

        /// <summary>
        /// Default ipp message for IPP response
        /// </summary>
        public const string IPPMessageFilename = @"IPPMessage.bin";

        /// <summary>
        /// ipp bin file filename
        /// </summary>
        public const string Filename = @"IPP\IPPMessage.bin";

        /// <summary>
        /// job uri format
        /// </summary>
        public const string JobUriFormat = @"ipp://{0}/ipp/print/job-{1}";

        /// <summary>
        /// IPP Errors code
        /// </summary>
        public static class ErrorCodes
        {
            /// <summary>
            /// Client Error Bad Request
            /// </summary>
            public static byte[] ClientErrorBadRequest = { 0x04, 0x00 };

            /// <summary>
            /// VersionNotSupported
            /// </summary>
            public static byte[] VersionNotSupported = { 0x05, 0x03 };

            /// <summary>
            /// client error not possible
            /// </summary>
            public static byte[] ClientErrorNotPossible = { 0x04, 0x04 };

            /// <summary>
            /// Server error busy
            /// </summary>
            public static byte[] ServerErrorBusy = { 0x05, 0x07 };

            /// <summary>
            /// Client Error URI Scheme Not Supported
            /// </summary>
            public static byte[] ClientErrorUriSchemeNotSupported = { 0x04, 0x0C };

            /// <summary>
            /// Client Error Document Access Error
            /// </summary>
            public static byte[] ClientErrorDocumentAccessError = { 0x04, 0x12 };
        }

        /// <summary>
        /// IPP job states
        /// </summary>
        public static class PrintJobState
        {
            /// <summary>
            /// pending job state
            /// </summary>
            public static byte[] Pending = { 0x00, 0x00, 0x00, 0x03 };
            /// <summary>
            /// pending held job state
            /// </summary>
            public static byte[] PendingHeld = { 0x00, 0x00, 0x00, 0x04 };

            /// <summary>
            /// processing state
            /// </summary>
            public static byte[] Processing = { 0x00, 0x00, 0x00, 0x05 };

            /// <summary>
            /// processing stopped state
            /// </summary>
            public static byte[] ProcessingStopped = { 0x00, 0x00, 0x00, 0x06 };

            /// <summary>
            /// canceled state
            /// </summary>
            public static byte[] Canceled = { 0x00, 0x00, 0x00, 0x07 };

            /// <summary>
            /// aborted state
            /// </summary>
            public static byte[] Aborted = { 0x00, 0x00, 0x00, 0x08 };

            /// <summary>
            /// completed state
            /// </summary>
            public static byte[] Completed = { 0x00, 0x00, 0x00, 0x09 };
        }

        /// <summary>
        /// IPP job state reasons
        /// </summary>
        public static class PrintJobStateReason
        {
            /// <summary>
            /// job-completed-successfully
            /// </summary>
            public static string CompletedSuccessfully = "completed-successfully";

            /// <summary>
            /// job-state-reasons none
            /// </summary>
            public static string None = "none";
        }

        /// <summary>
        /// IPP Request Attributes Tag Position
        /// </summary>
        public static class IPPRequestAttributesTagPosition
        {
            /// <summary>
            /// Attribute CharSet Tag position
            /// </summary>
            public static int AttributeCharSetTag = 9;

            /// <summary>
            /// Attribute Natural Langauge position
            /// </summary>
            public static int AttributeNaturalLangauge = 37;

            /// <summary>
            /// Printer uri position
            /// </summary>
            public static int PrinterUri = 71;
        }

        /// <summary>
        /// IPP Request Message Attribute Constant
        /// </summary>
        public static class IPPRequestMessageAttributeConstant
        {
            /// <summary>
            /// End Tag to represent the End of attributes
            /// </summary>
            public static byte EndTag = 0x03;

            /// <summary>
            /// Attribute Char Set Tag to represent the charset of attributes
            /// </summary>
            public static byte AttributeCharSetTag = 0x47;

            /// <summary>
            /// Attribute Natural Langauge to represent the natural langauge of attributes
            /// </summary>
            public static byte AttributeNaturalLangauge = 0x48;
        }

        /// <summary>
        /// IPP versions
        /// </summary>
        public static class IPPVersions
        {
            /// <summary>
            /// IPP Version : 2.0
            /// </summary>
            public static byte[] Version_2_0 = { 0x02, 0x00 };

            /// <summary>
            /// IPP Version : 1.1
            /// </summary>
            public static byte[] Version_1_1 = { 0x01, 0x01 };

            /// <summary>
            /// IPP Version : 1.0
            /// </summary>
            public static byte[] Version_1_0 = { 0x01, 0x00 };

            /// <summary>
            /// IPP Version : 0.0
            /// </summary>
            public static byte[] Version_0_0 = { 0x00, 0x00 };
        }

        /// <summary>
        /// Document format supported
        /// </summary>
        public static class DocumentFormatType
        {
            /// <summary>
            /// The mixed case in the PCLm and vnd.hp-PCL values is part of the string, so any
            /// ordinal comparison against a client's document-format depends on it.
            /// </summary>
            public const string ApplicationPCLM = "application/PCLm";
            public const string ImageJpeg = "image/jpeg";
            public const string ApplicationOctetStream = "application/octet-stream";
            public const string TextPlain = "text/plain";
            public const string ApplicationPCL = "application/vnd.hp-PCL";
            public const string ImageURF = "image/urf";
            public const string ApplicationPostScript = "application/postscript";
        }

        /// <summary>
        /// Ipp attribute name
        /// </summary>
        public static class IppAttributeName
        {
            /// <summary>
            /// These are attribute keywords as they appear in IPP messages. IPPRequestValidator
            /// reads requested-attributes through this constant for Get-Jobs. Its Send-Document
            /// check spells the names as literals, so changing a value here does not reach that
            /// check.
            /// </summary>
            public const string RequestedAttributes = "requested-attributes";

            public const string PrinterUri = "printer-uri";

            /// <summary>
            /// ValidateGetJobRequest reads this attribute. A requesting-user-name alone, with no
            /// completed or not-completed which-jobs value, still sets hasDefaultAttrRequest unless
            /// my-jobs contains "not".
            /// </summary>
            public const string RequestingUserName = "requesting-user-name";

            public const string AttributesCharset = @"attributes-charset";

            public const string AttributesNaturalLanguage = @"attributes-natural-language";

            public const string PrinterName = @"printer-name";

            public const string PrinterMakeAndModel = @"printer-make-and-model";

            public const string PrinterState = @"printer-state";

            public const string PrinterUuid = @"printer-uuid";

            public const string PrinterStateReasons = @"printer-state-reasons";

            public const string MarkerNames = "marker-names";

            public const string MarkerColors = "marker-colors";

            public const string MarkerTypes = "marker-types";

            public const string MarkerLevels = "marker-levels";

            public const string PrinterInfo = "printer-info";

            public const string PrinterDNSSDName = "printer-dns-sd-name";

            public const string URISecuritySupported = "uri-security-supported";

            public const string PrinterURISupported = "printer-uri-supported";

            /// <summary>
            /// ValidateGetJobRequest looks for this exact value in the requested-attributes list.
            /// List.Contains is an exact, case-sensitive match, so "ALL" does not count.
            /// </summary>
            public const string All = "all";

            /// <summary>
            /// This is matched with string.Contains, not equality, and "not-completed" contains
            /// "completed". A which-jobs of not-completed therefore sets both the completed and
            /// not-completed flags in ValidateGetJobRequest.
            /// </summary>
            public const string Completed = "completed";

            public const string NotCompleted = "not-completed";

            public const string PrinterDescription = "printer-description";

            public const string JobTemplate = "job-template";

            public const string Empty = "";

            public const string JobUri = "job-uri";

            /// <summary>
            /// Send-Document validation compares against the literal "job-id", not this constant.
            /// </summary>
            public const string JobId = "job-id";

            public const string JobPrinterUri = "job-printer-uri";

            public const string JobName = "job-name";

            public const string JobOriginatingUserName = "job-originating-user-name";

            public const string JobState = "job-state";

            public const string JobStateReasons = "job-state-reasons";

            public const string JobStateMessage = "job-state-message";

            public const string TimeAtCreation = "time-at-creation";

            public const string TimeAtProcessing = "time-at-processing";

            public const string TimeAtCompleted = "time-at-completed";

            public const string DateTimeAtCreation = "date-time-at-creation";

            public const string DateTimeAtProcessing = "date-time-at-processing";

            public const string DateTimeAtCompleted = "date-time-at-completed";

            public const string JobPrinterUpTime = "job-printer-up-time";

            public const string JobImpressionsCompleted = "job-impressions-completed";

            public const string JobMediaSheetsCompleted = "job-media-sheets-completed";

            public const string JobUuid = "job-uuid";

            public const string Copies = "copies";

            public const string Sides = "sides";

            public const string DocumentFormat = "document-format";

            /// <summary>
            /// ValidateGetJobRequest examines only the first which-jobs value.
            /// </summary>
            public const string WhichJobs = "which-jobs";

            /// <summary>
            /// ValidateGetJobRequest treats my-jobs as false when its first value contains the
            /// substring "not". Any other value, or no value at all, counts as not false.
            /// </summary>
            public const string MyJobs = "my-jobs";
            public const string DocumentUri = "document-uri";

            /// <summary>
            /// Send-Document validation uses the literal "last-document", so the two spellings must
            /// stay the same.
            /// </summary>
            public const string LastDocument = "last-document";
        }

        /// <summary>
        /// untility to get suffix of value by appending which next suffix attribute too is geenerated automatically.
        /// </summary>
        public static class IppAttributeSuffix
        {
            /// <summary>
            /// Each suffix starts with a hyphen because it is appended to a base keyword. For
            /// example, TonerLow + Warning gives "toner-low-warning".
            /// </summary>
            public const string Report = "-report";
            public const string Warning = "-warning";
            public const string Error = "-error";
        }

        /// <summary>
        /// ipp attribute value
        /// </summary>
        public static class IppAttributeValue
        {
            /// <summary>
            /// These are plain keyword values with no -report, -warning or -error suffix; the
            /// suffixes come from IppAttributeSuffix.
            /// </summary>
            public const string Paused = "paused";

            public const string Stopping = "stopping";

            public const string StoppedPartly = "stopped-partly";

            public const string CartridgeLow = "cartridge-low";

            public const string MarkerTonerCartridgeMissing = "marker-toner-cartridge-missing";

            public const string Copying = "copying";

            public const string CoverOpen = "cover-open";

            public const string DoorOpen = "door-open";

            public const string InterlockOpen = "interlock-open";

            public const string MediaNeeded = "media-needed";

            public const string PowerSaveMode = "power-save-mode";

            public const string Other = "other";

            public const string TimedOut = "timed-out";

            public const string SpoolAreaFull = "spool-area-full";

            public const string OutputAreaAlmostFull = "output-area-almost-full";

            public const string OutputAreaFull = "output-area-full";

            public const string MarkerWasteAlmostFull = "marker-waste-almost-full";

            public const string MarkerWasteFull = "marker-waste-full";

            public const string FuserOverTemp = "fuser-over-temp";

            public const string FuserUnderTemp = "fuser-under-temp";

            public const string OpcNearEol = "opc-near-eol";

            public const string OpcLifeOver = "opc-life-over";

            public const string DeveloperLow = "developer-low";

            public const string DeveloperEmpty = "developer-empty";

            public const string InterpreterResourceUnavailable = "interpreter-resource-unavailable";

            public const string PrinterFund = "printer-found";

            public const string MediaJam = "media-jam";

            public const string Shutdown = "shutdown";

            public const string Printing = "printing";

            /// <summary>
            /// This is the same string as PrintJobStateReason.None, but the two are independent
            /// fields, so changing one leaves the other as it is.
            /// </summary>
            public const string None = "none";

            public const string Scanning="scanning";

            public const string ShuttingDown = "shutting-down";

            public const string Singlecartridgemode = "singlecartridgemode";

            public const string TonerLow = "toner-low";

            public const string MediaLow = "media-low";

            public const string MarkerSupplyLow="marker-supply-low";

            public const string MarkerInkAlmostEmpty = "marker-ink-almost-empty";

            public const string TonerEmpty = "toner-empty";

            public const string MediaEmpty = "media-empty";

            public const string MarkerSupplyEmpty = "marker-supply-empty";

            public const string MarkerInkEmpty = "marker-ink-empty";

            /// <summary>
            /// The constant name omits the input- prefix; the value carried is
            /// "input-tray-missing".
            /// </summary>
            public const string TrayMissing = "input-tray-missing";

            public const string OutputTrayMissing = "output-tray-missing";

            public const string MovingToPaused = "moving-to-paused";

            public const string ConnectingToDevice = "connecting-to-device";
            public const string Tricolor = "tri-color";

        }

        /// <summary>
        /// supported protocol list
        /// </summary>
        public enum PRINT_SUPPORTED_PROTOCOL
        {
            /// <summary>
            /// The implicit values are NONE=0, IPP_SUPPORT=1, IPPS_SUPPORT=2 and BOTH=3. So
            /// IPP_SUPPORT | IPPS_SUPPORT equals BOTH numerically, although the enum has no Flags
            /// attribute. Reordering the members changes these numbers.
            /// </summary>
            NONE, IPP_SUPPORT, IPPS_SUPPORT, BOTH
        };
    }
}
