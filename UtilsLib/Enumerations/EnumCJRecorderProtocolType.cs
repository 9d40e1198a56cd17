namespace UtilsLib.Enumerations
{
    public enum EnumCJRecorderProtocolType
    {
        /// <summary>
        /// IPP is carried over HTTP (port 631, application/ipp), so its scheme is the HTTP one.
        /// </summary>
        IPP = 0,
        HTTP = 0,
        HTTPS
    }

    /// <summary>
    /// Names match the HTTP method names.
    /// </summary>
    public enum EnumCJWebRequestType
    {
        GET,
        Post = 1,
        POST = 1,
        PUT,
        DELETE
    }
}
