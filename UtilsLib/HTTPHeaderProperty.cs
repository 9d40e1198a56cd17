/*
 * Holds header values that tell caches to revalidate responses and not to cache them.
 */
namespace UtilsLib
{
	public static class HTTPHeaderProperty
	{
		public static class CacheControl
		{
			public const string MUST_REVALIDATE = "must-revalidate, max-age=0";
		}

		public static class Pragma
		{
			public const string NO_CACHE = "no-cache";
		}
	}
}
