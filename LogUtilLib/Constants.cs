/*
 * Fixed settings and log file names plus a minimum log file size, exposed as read-only static
 * properties.
 */
namespace LogUtilLib
{
   static class Constants
    {
        public static string SETTINGS_FILE_NAME { get { return "Log_Settings.xml"; } }
        public static string DEFUALT_LOG_FILE_NAME { get { return "ConnectJetLog"; } }
        public static int MINIMUM_LOG_FILE_SIZE { get { return 2; } }
    }
}
