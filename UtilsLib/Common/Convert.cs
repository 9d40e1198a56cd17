/*
 * Converts between integers, hex text, byte arrays, strings, streams and XML through independent
 * static helpers. The integer-to-bytes helpers differ in width and order: ToByteArray(int) keeps
 * two big-endian bytes, ConvertIntToByteArray keeps four, ToHexByteArray keeps only as many as the
 * hex digits need, and ToInteger reads up to four in platform byte order. The XML helpers move
 * objects to and from XmlSerializer through in-memory streams.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace UtilsLib.Common
{
	public static class Convert
	{
		#region Conversion Utility

		/// <summary>
		/// Keeps only the low 16 bits, high byte first: 0x1234 gives {0x12, 0x34}, and 70000
		/// (0x11170) gives {0x11, 0x70}, dropping the rest.
		/// </summary>
		public static byte[] ToByteArray(int integervalue)
		{
			int val = integervalue;
			return new byte[]
			{
				(byte)((val >> 8) & 0xFF),
				(byte)(val & 0xFF)
			};
		}

		public static byte[] HexStringToByteArray(string hex)
		{
			// Pads any odd length to even so pairs line up: "A" gives {0x0A}, "ABC" gives
			// {0x0A, 0xBC}.
			if (hex.Length % 2 == 1)
			{
				hex = '0' + hex;
			}
			// Parses each even-indexed pair of characters as base 16, so "0A1F" gives {0x0A,
			// 0x1F}; a character that is not a hex digit throws FormatException.
			return Enumerable.Range(0, hex.Length)
								 .Where(x => x % 2 == 0)
								 .Select(x => System.Convert.ToByte(hex.Substring(x, 2), 16))
								 .ToArray();
		}

		/// <summary>
		/// The digit builder returns an empty string only for zero, so 0 gives "0" here.
		/// </summary>
		public static string ToHexadecimalString(int integerValue)
		{
			string result;
			ToHexadecimal(integerValue, out result);
			if (string.Empty == result)
			{
				result = "0";
			}
			return result;
		}

		/// <summary>
		/// Goes through hex text so the array is as short as the value allows: 300 gives "12C",
		/// which is padded to "012C" and becomes {0x01, 0x2C}.
		/// </summary>
		public static byte[] ToHexByteArray(int integerValue)
		{
			return HexStringToByteArray(ToHexadecimalString(integerValue));
		}

		/// <summary>
		/// Builds digits by recursion: the call for integerValue / 16 runs before the current
		/// remainder is appended, so the most significant digit comes first. For 300 this appends
		/// 1, then 2, then C, giving "12C".
		/// </summary>
		private static void ToHexadecimal(int integerValue, out string result)
		{
			if (integerValue == 0)
			{
				result = "";
				return;
			}

			int remainder = (integerValue % 16);
			integerValue = (integerValue / 16);

			ToHexadecimal(integerValue, out result);

			switch (remainder)
			{
				case 10:
					result += "A";
					break;
				case 11:
					result += "B";
					break;
				case 12:
					result += "C";
					break;
				case 13:
					result += "D";
					break;
				case 14:
					result += "E";
					break;
				case 15:
					result += "F";
					break;
				default:
					result += System.Convert.ToString(remainder);
					break;
			}
		}

		public static byte[] ToByteArray(string str)
		{
			// Characters outside ASCII are each replaced by a ?, so there is always one byte per
			// character.
			return Encoding.ASCII.GetBytes(str);
		}

		public static byte[] ToByteArray(Stream input)
		{
			// Copies from the input's current position to its end; the input stream is left open.
			using (var stream = new MemoryStream())
			{
				input.CopyTo(stream);
				return stream.ToArray();
			}
		}

		public static int ToInteger(byte[] rgbInput)
		{
			byte[] buffer = new byte[4];
			if (rgbInput.Length > buffer.Length)
			{
				throw new ArgumentOutOfRangeException("Maximum length of input is " + buffer.Length.ToString());
			}
			// Up to four bytes are copied into the low end of a zeroed buffer and read in the
			// platform's byte order, so on a little-endian machine {0x01, 0x02} gives 513; longer
			// input throws.
			rgbInput.CopyTo(buffer, 0);

			return BitConverter.ToInt32(buffer, 0);

		}

		public static string ToString(byte[] rgbInput)
		{
			// Decodes with the platform's default encoding, so the same bytes can give different
			// text on different systems.
			return Encoding.Default.GetString(rgbInput);
		}

		public static T[] ToSubArray<T>(this T[] data, int index, int length)
		{
			T[] result = new T[length];
			// Copies length elements starting at index; a range that runs past the end of data
			// throws ArgumentException.
			Array.Copy(data, index, result, 0, length);
			return result;
		}


		/// <summary>
		/// XmlToObject.
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="resource">resource.</param>
		/// <returns>value of type T.</returns>
		public static T XmlToObject<T>(object resource)
		{
			// Only an XmlElement is deserialized, and only when T is not object. Anything else,
			// including a request for object, is cast directly, which throws InvalidCastException
			// when the types do not match.
			if ((resource is XmlElement) && (typeof(T) != typeof(object)))
			{
				var resourceObj = resource as XmlElement;
				var ser = new XmlSerializer(typeof(T));
				using (var ms = new MemoryStream())
				{
					var writer = new XmlTextWriter(ms, Encoding.UTF8);
					resourceObj.WriteTo(writer);
					writer.Flush();
					// The writer is flushed and the stream rewound so XmlSerializer reads the
					// whole element from its start.
					ms.Position = 0;
					return (T)ser.Deserialize(ms);
				}
			}
			else
			{
				return (T)resource;
			}
		}


		/// <summary>
		/// ObjectToXml.
		/// </summary>
		/// <param name="resource">resource.</param>
		/// <returns>XmlElement.</returns>
		public static XmlElement ObjectToXml(object resource)
		{
			if (resource != null)
			{
				if (resource is XmlElement)
				{
					return resource as XmlElement;
				}
				else if (resource is XmlNode)
				{
					// Other node kinds, such as attributes or text, are not elements, so this cast
					// yields null.
					return resource as XmlElement;
				}
				else
				{
					// Convert object to XMLNode
					XmlDocument doccument = new XmlDocument();
					using (MemoryStream memoryStream = new MemoryStream())
					{
						XmlWriter writer = XmlWriter.Create(memoryStream, null);
						// Serializes with XmlSerializer for the runtime type and loads the output
						// into a new document, whose root element, named after the type or its
						// XmlRoot attribute, is returned.
						XmlSerializer serializer = new XmlSerializer(resource.GetType());
						serializer.Serialize(writer, resource);
						memoryStream.Position = 0;
						doccument.Load(memoryStream);
					}
					return doccument.DocumentElement;
				}
			}
			return null;
		}

		/// <summary>
		/// ObjectToXmlAnyElement, The AnyElement shouldn't create root element
		/// so wrap it with temp root element
		/// </summary>
		/// <param name="resource">resource.</param>
		/// <returns>XmlElement.</returns>
		public static XmlElement ObjectToXmlAnyElement(object resource)
		{
			if (resource != null)
			{
				if (resource is XmlElement)
				{
					return resource as XmlElement;
				}
				else if (resource is XmlNode)
				{
					return resource as XmlElement;
				}
				else
				{
					// Convert object to XmlNode
					XmlDocument doccument = new XmlDocument();
					using (MemoryStream memoryStream = new MemoryStream())
					{
						XmlWriter writer = XmlWriter.Create(memoryStream, null);
						// Writing the object inside a root element makes the returned element that
						// wrapper, with the serialized object as its child.
						writer.WriteStartElement("root");
						XmlSerializer serializer = new XmlSerializer(resource.GetType());
						serializer.Serialize(writer, resource);
						writer.WriteEndElement();
						// Flushing before the rewind makes all the written XML, including the
						// wrapper's end tag, reach the stream before it is loaded.
						writer.Flush();
						memoryStream.Position = 0;
						doccument.Load(memoryStream);
					}

					return doccument.DocumentElement;
				}
			}
			return null;
		}

		public static string ToString(int value)
		{
			return System.Convert.ToString(value);
		}

		public static int[] IntToBitArray(int value, int totalWidth)
		{
			// Writes the value in binary, left-pads it to totalWidth and maps each digit to 0 or
			// 1, so 5 with width 4 gives {0, 1, 0, 1}. Padding never shortens, so 5 with width 2
			// gives {1, 0, 1}.
			return System.Convert.ToString(value, 2)
						  .PadLeft(totalWidth, '0')
						  .Select(c => int.Parse(c.ToString()))
						  .ToArray();
		}

		public static byte[] ConvertIntToByteArray(int value)
		{
			// Always gives four bytes, high byte first: 300 gives "0000012c" and then {0, 0, 1,
			// 0x2C}. Negative values use their two's complement, so -1 gives four 0xFF bytes.
			string hex = value.ToString("x").PadLeft(8, '0');

			return Enumerable.Range(0, hex.Length)
								 .Where(x => x % 2 == 0)
								 .Select(x => System.Convert.ToByte(hex.Substring(x, 2), 16))
								 .ToArray();
		}


		#endregion
	}
}
