/*
 * Holds one public static string, writable at run time because it is neither const nor readonly.
 */
namespace UtilsLib
{
    public static class Constants
    {
        public static string CJ_TCPCLIENT_CRITICAL_SECTION_NAME = "CJ_TCPCLIENT_SEND_AND_RECEIVE";
    }
}
