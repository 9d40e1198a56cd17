namespace IPPLib.Enumerations
{
    /// <summary>
    /// Action Type (Request/Response) specifier
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Response
        /// </summary>
        Response = 0x01,
        /// <summary>
        /// Request is 0, so default(ActionType) and an unset field both read as Request.
        /// </summary>
        Request = 0x00
    }

    /// <summary>
    /// Tag value to identify type of the IPP message.
    /// The tag code value is 0x00 for non output (value) tags,
    /// tag codes 0x01-0x0F are reserved for out-of-band values,
    /// and 0x10-0xFF are used for attribute syntaxes.
    /// </summary>
    public enum IppTagValue : byte
    {
        Zero = 0x00,
        Operation = 0x01,
        Job = 0x02,
        End = 0x03,
        Printer = 0x04,
        Unsupportedgruop = 0x05,
        Subscription = 0x06,
        Eventnotification = 0x07,
        Usupportedvalue = 0x10,
        Default = 0x11,
        Unknown = 0x12,
        Novalue = 0x13,
        Notsettable = 0x15,
        Administratordefine = 0x17,
        /// <summary>
        /// SignedInteger and Integer share 0x21, and Enumirator and Enum share 0x23. Each pair is
        /// one value, so ToString may print either name and a switch cannot list both.
        /// </summary>
        SignedInteger = 0x21,
        Integer = 0x21,
        Boolean = 0x22,
        Enumirator = 0x23,
        Enum = 0x23,
        String = 0x30,
        Date = 0x31,
        Resolution = 0x32,
        Range = 0x33,
        Begincollection = 0x34,
        Textlanguage = 0x35,
        Namelanguage = 0x36,
        Endcollection = 0x37,
        Text = 0x41,
        Name = 0x42,
        Keyword = 0x44,
        Uri = 0x45,
        Urischeme = 0x46,
        Charset = 0x47,
        Language = 0x48,
        Mimetype = 0x49,
        Membername = 0x4A,
        Null = 0x80
    }

    public enum OperationId : byte
    {
        ValidateJob = 0x04,
        CreateJob = 0x05,
        GetJobAttributes = 0x09,
        GetPrinterAttributes = 0x0B,
        CancelJob = 0x08,
        PrintJob = 0x02,
        PrintUri = 0x03,
        SendDocument = 0x06,
        SendUri = 0x07,
        GetJobs = 0x0A
    }

    /// <summary>
    /// Job State
    /// </summary>
    public enum Jobstate
    {
        /// <summary>
        /// These values match the last byte of the Constants.PrintJobState arrays; for example,
        /// Completed is 9 and its array is {0,0,0,9}.
        /// </summary>
        Pending = 0x03,
        PendingHeld = 0x04,
        Processing = 0X05,
        ProcessingStopped = 0x06,
        Canceled = 0X07,
        Aborted = 0x08,
        Completed = 0x09
    }

    /// <summary>
    /// Printer State
    /// </summary>
    public enum PrinterState
    {
        Idle = 0x03,
        Processing = 0x04,
        Stopped = 0x05,
    }

    /// <summary>
    /// IPPLib processing message code
    /// </summary>
    public enum ProcessMessageCode
    {
        /// <summary>
        /// ProcessNoResponseRequired and ProcessReset are both 0. The rest count up from
        /// ProcessSuccess = 1 to Unknown = 14, so inserting a member renumbers everything after it.
        /// </summary>
        ProcessNoResponseRequired = 0,
        ProcessReset = 0,
        ProcessSuccess,
        InvalidVersion,
        InvalidRequestId,
        NoPrintUri,
        NoOperationAttr,
        NoNaturalLan,
        NoChar,
        NotPossible,
        UriSchemeNotSupported,
        ServerErrorBusy,
        DocumentAccessError,
        LastDocMissing,
        Unknown
    }
}
