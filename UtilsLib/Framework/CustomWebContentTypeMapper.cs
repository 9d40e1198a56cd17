/*
 * Tells WCF web endpoints to treat every message body as raw data, whatever its content type.
 */
using System.ServiceModel.Channels;

namespace UtilsLib.Framework
{
	public class CustomWebContentTypeMapper : WebContentTypeMapper
	{
		public override WebContentFormat GetMessageFormatForContentType(string contentType)
		{
			return WebContentFormat.Raw;
		}

		public CustomWebContentTypeMapper() : base()
		{
		}
	}
}
