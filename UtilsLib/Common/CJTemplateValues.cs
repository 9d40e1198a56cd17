/*
 * Holds five marker strings, each named for a host property such as an IPv4 or IPv6 address, host
 * name, UUID or adapter type. The fields are static but not read-only, so any code can reassign
 * them.
 */
using System.Net;
namespace UtilsLib.Common
{
    public static class CJTemplateValues
    {
        public static string IPAddress = "CJTEMPLATE_IPADDRESS";
        public static string IP_V6Address = "CJTEMPLATE_IPV6ADDRESS";
        public static string HostName = "CJTEMPLATE_HOSTNAME";
        public static string UUID = "CJTEMPLATE_UUID";
        public static string AdapterType = "CJTEMPLATE_ADAPTERTYPE";
    }
}
