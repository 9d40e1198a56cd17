namespace UtilsLib
{
	/// <summary>
	/// Explicit values keep the numbering stable if this enum is stored or sent as an integer.
	/// </summary>
	public enum AdapterType
	{
		Ethernet = 0,
		WifiEmbedded = 1,
		Unknown = 2
	}
}
