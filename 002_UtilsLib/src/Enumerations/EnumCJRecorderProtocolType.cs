namespace UtilsLib.Enumerations
{
    public enum EnumCJRecorderProtocolType
    {
        HTTP,
        HTTPS
    }

    /// <summary>
    /// Names match the HTTP method names.
    /// </summary>
    public enum EnumCJWebRequestType
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
