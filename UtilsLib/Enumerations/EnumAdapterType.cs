/*
 * Adapter kinds; Unknown, at value 2, stands for any other adapter.
 */
namespace UtilsLib.Enumerations
{
    public enum EnumAdapterType
    {
        Ethernet,
        WifiEmbedded,
        Unknown
    }
}
