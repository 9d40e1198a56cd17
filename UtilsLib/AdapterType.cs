namespace UtilsLib
{
	/// <summary>
	/// Explicit values keep the numbering stable if this enum is stored or sent as an integer.
	/// </summary>
	public enum AdapterType
	{
		// Aliases stand before their members so that Enum.GetName keeps the original names.
		Wired = 0,
		Ethernet = 0,
		WiFi = 1,
		Wifi = 1,
		WifiEmbedded = 1,
		Others = 2,
		None = 2,
		Unknown = 2
	}
}
