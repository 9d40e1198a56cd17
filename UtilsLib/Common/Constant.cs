/*
 * Holds fixed strings: a certificate file path, and MIME type names for page description, raster
 * image, text and binary content.
 */
namespace UtilsLib.Common
{
	/// <summary>
	/// Constant.
	/// </summary>
	public class Constant
	{
		/// <summary>
		/// Constant.
		/// </summary>
		public Constant()
		{
		}
		/// <summary>
		/// Certificate.
		/// </summary>
		public static class Certificate
		{
			/// <summary>
			/// ServerCertPath.
			/// </summary>
			public const string ServerCertPath = @"C:\Program Files\IXVEVO\ConnectJet Mobile\CJMobileCert.pfx";
		}

		/// <summary>
		/// MimeType.
		/// </summary>
		public static class MimeType
		{
			/// <summary>
			/// Each value is const, so it is copied into every calling assembly at compile time,
			/// and changing one requires those callers to be rebuilt.
			/// </summary>
			public const string ApplicationPCLM = "application/PCLm";
			public const string ImageJpeg = "image/jpeg";
			public const string ApplicationOctetStream = "application/octet-stream";
			public const string TextPlain = "text/plain";
			public const string ApplicationPCL = "application/vnd.hp-PCL";
			public const string ImageURF = "image/urf";
			public const string ApplicationPostScript = "application/postscript";
			public const string ImagePwgRaster = "image/pwg-raster";
			public const string ApplicationPDF = "application/pdf";
		}
	}
}
