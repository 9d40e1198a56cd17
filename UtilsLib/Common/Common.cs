/*
 * Offers static helpers for joining and searching byte arrays, finding bytes above the ASCII
 * range, reading namespace declarations and used prefixes from XML documents, regex replacement,
 * and extension methods for dictionaries, XML nodes and string or stream conversion. The helpers
 * work independently of one another, except in the namespace walk. There, the public document
 * overload first takes the root's xmlns declarations and then recurses through the element tree,
 * and both steps add only prefixes not yet in the shared dictionary. No state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace UtilsLib.Common
{
	public static class Common
	{
		#region Conversion Utility

		/// <summary>
		/// Join all the byte arrays into a single byte array
		/// </summary>
		/// <param name="arrays"></param>
		public static byte[] CombineByteArrays(params byte[][] arrays)
		{
			// The result is sized once as the sum of all lengths, and each array is copied at a
			// running offset: {1, 2} and {3} give {1, 2, 3}, and no arguments give an empty array.
			var result = new byte[arrays.Sum(a => a.Length)];
			int offset = 0;

			foreach (byte[] array in arrays)
			{
				Buffer.BlockCopy(array, 0, result, offset, array.Length);
				offset += array.Length;
			}
			return result;
		}

		/// <summary>
		/// Returns the index of the first full occurrence of pattern in bytes at or after position,
		/// or -1 if there is none. A start is tested only when its byte equals the pattern's first
		/// byte and enough bytes remain, so pattern {2, 3} in {1, 2, 3} gives 1.
		/// </summary>
		public static int SearchBytePattern(byte[] pattern, byte[] bytes, int position = 0)
		{
			int patternLength = pattern.Length;
			int limit = bytes.Length;
			byte firstMatchByte = pattern[0];
			int result = -1;

			for (int i = position; i < limit; i++)
			{
				if (firstMatchByte == bytes[i] && limit - i >= patternLength)
				{
					byte[] match = new byte[patternLength];
					Array.Copy(bytes, i, match, 0, patternLength);
					if (match.SequenceEqual<byte>(pattern))
					{
						result = i;
						i += patternLength - 1;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Scans forward from position like SearchBytePattern but does not stop at a match, so
		/// result ends as the start of the last occurrence. Pattern {7} in {7, 0, 7} gives 2, and
		/// an empty pattern gives -1.
		/// </summary>
		public static int SearchBytePatternFromEnd(byte[] pattern, byte[] bytes, int position = 0)
		{
			if (pattern.Length == 0)
			{
				return -1;
			}

			int patternLength = pattern.Length;
			int limit = bytes.Length;
			byte firstMatchByte = pattern[0];
			int result = -1;

			for (int i = position; i < limit; i++)
			{
				if (firstMatchByte == bytes[i] && limit - i >= patternLength)
				{
					byte[] match = new byte[patternLength];
					Array.Copy(bytes, i, match, 0, patternLength);
					if (match.SequenceEqual<byte>(pattern))
					{
						result = i;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps the index of each byte above 127 to its value, so {0x41, 0xC3} gives {1: 195}; pure
		/// ASCII input gives an empty dictionary.
		/// </summary>
		public static Dictionary<int, int> checkAscii(byte[] bytes)
		{
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] > 127)
				{
					dictionary.Add(i, bytes[i]);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Builds a namespace manager for XPath queries from the prefixed xmlns declarations on the
		/// root element only. Declarations on inner elements are not added, and a null document or
		/// one with no root gives null.
		/// </summary>
		public static XmlNamespaceManager GetNamespaceManager(XmlDocument doccument)
		{
			if (doccument != null && doccument.DocumentElement != null && doccument.NameTable != null)
			{
				XmlNamespaceManager nsMan = new XmlNamespaceManager(doccument.NameTable);
				XmlElement rootElement = doccument.DocumentElement;
				if (rootElement.HasAttributes == true)
				{
					foreach (XmlNode attribute in rootElement.Attributes)
					{
						// Takes only xmlns:prefix declarations, skipping the default xmlns, the
						// reserved xml prefix and ordinary attributes.
						if (attribute.Prefix == "xmlns" &&
							!String.IsNullOrEmpty(attribute.LocalName) &&
							attribute.LocalName != "xmlns" &&
							attribute.LocalName != "xml")
						{
							nsMan.AddNamespace(attribute.LocalName, attribute.Value);
						}
					}
				}
				return nsMan;
			}
			else
			{
				return null;
			}
		}






		/// <summary>
		/// Gets the namespaces used in the given XmlDocument
		/// </summary>
		/// <param name="xmlDocMain">The XmlDocument</param>
		/// <returns>Dictionary of Namespace prefix as Key and NamespaceUri as value of the namespaces used</returns>
		public static Dictionary<string, string> GetNamespacesUsedIn(XmlDocument xmlDocMain)
		{
			Dictionary<string, string> localNamespaceList = new Dictionary<string, string>();

			if (xmlDocMain != null && xmlDocMain.DocumentElement != null)
			{
				// Root declarations are collected first, so a prefix declared on the root keeps
				// the root's URI even if an element deeper down resolves it differently. The
				// result holds declared prefixes whether or not they are used, plus prefixes found
				// in use.
				GetNamespacesUsedInDocumentElement(xmlDocMain, ref localNamespaceList);
				GetNamespacesUsedIn(xmlDocMain.DocumentElement, ref localNamespaceList);
			}
			return localNamespaceList;
		}

		/// <summary>
		/// Gets Namespaces used in given XmlElement
		/// </summary>
		/// <param name="xmlelemMain">XmlElement.</param>
		/// <param name="namespaceList">Namespace list.</param>
		public static bool GetNamespacesUsedIn(XmlElement xmlelemMain, ref Dictionary<string, string> namespaceList)
		{
			if (xmlelemMain != null && namespaceList != null)
			{
				// The first prefix seen wins: a prefix already in the list, from the root
				// declarations or an earlier element, is not resolved again, and unprefixed
				// elements add nothing.
				if (xmlelemMain.Prefix != "" && !namespaceList.ContainsKey(xmlelemMain.Prefix))
				{
					namespaceList.Add(xmlelemMain.Prefix, xmlelemMain.GetNamespaceOfPrefix(xmlelemMain.Prefix));
				}

				foreach (object childNode in xmlelemMain.ChildNodes)
				{
					// Children that are not elements, such as text or comments, become null
					// through the cast and the recursive call returns at once, so only the element
					// tree is walked.
					GetNamespacesUsedIn(childNode as XmlElement, ref namespaceList);
				}
			}
			return true;
		}

		/// <summary>
		/// Adds the root's prefixed xmlns declarations that are missing from the list and returns
		/// true, or returns false when there is no root or the root has no attributes.
		/// </summary>
		private static bool GetNamespacesUsedInDocumentElement(XmlDocument doccument, ref Dictionary<string, string> namespaceList)
		{
			if (doccument != null && doccument.DocumentElement != null &&
				doccument.NameTable != null && doccument.DocumentElement.HasAttributes == true)
			{
				foreach (XmlNode attribute in doccument.DocumentElement.Attributes)
				{
					if (attribute.Prefix == "xmlns" &&
						!String.IsNullOrEmpty(attribute.LocalName) &&
						attribute.LocalName != "xmlns" && 
						attribute.LocalName != "xml" &&
						!namespaceList.ContainsKey(attribute.LocalName))
					{
						namespaceList.Add(attribute.LocalName, attribute.Value);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// ReplaceWith
		/// </summary>
		/// <param name="inputData">inputData</param>
		/// <param name="patternToReplace">patternToReplace</param>
		/// <param name="patternWithReplace">patternWithReplace</param>
		/// <param name="REGEXOPTION">REGEXOPTION</param>
		public static string ReplaceWith(string inputData, string patternToReplace,
			string patternWithReplace, RegexOptions REGEXOPTION = RegexOptions.None)
		{
			// patternToReplace is a regular expression and patternWithReplace may use
			// substitutions such as $1; an invalid pattern throws from Regex.
			return Regex.Replace(inputData, patternToReplace, patternWithReplace, REGEXOPTION);
		}

		/// <summary>
		/// Returns the string form of the first key, in the dictionary's enumeration order, whose
		/// value equals value, or null when none does; a null dictionary throws
		/// ArgumentNullException.
		/// </summary>
		public static string FindKeyByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}

			foreach (var kvp in dictionary)
			{
				if (value.Equals(kvp.Value))
				{
					return kvp.Key.ToString();
				}
			}
			return null;
		}

		public static bool HasAnyElementChildNodes(this XmlElement element)
		{
			// Looks only at direct children, so an element holding just text or comments gives
			// false; both overloads apply the same test.
			foreach (var item in element.ChildNodes)
			{
				if (((XmlNode)item).NodeType == XmlNodeType.Element)
				{
					return true;
				}
			}
			return false;
		}

		public static bool HasAnyElementChildNodes(this XmlNode node)
		{
			foreach (var item in node.ChildNodes)
			{
				if (((XmlNode)item).NodeType == XmlNodeType.Element)
				{
					return true;
				}
			}
			return false;
		}

		public static System.IO.Stream ToStream(this string str)
		{
			// The writer is left undisposed because disposing it would also close the returned
			// stream; the text is written as UTF-8, the writer's default encoding.
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
			try
			{
				writer.Write(str);
				writer.Flush();
				// Rewinds so the caller reads from the start rather than from the end where
				// writing stopped.
				stream.Position = 0;
				return stream;
			}
			catch
			{
			}
			return null;
		}

		public static XmlElement ToXmlElement(this System.IO.Stream data)
		{
			// Reads the stream from its current position to the end; an empty result gives null.
			string responseData = (new System.IO.StreamReader(data)).ReadToEnd();
			if (String.IsNullOrEmpty(responseData) == false)
			{
				XmlDocument doccument = new XmlDocument();
				try
				{
					// A parse failure is swallowed and leaves the document with no root, so the
					// check below returns null for text that is not well-formed XML.
					doccument.LoadXml(responseData);
				}
				catch
				{
				}
				if (doccument != null && doccument.DocumentElement != null)
				{
					return doccument.DocumentElement;
				}
			}
			return null;
		}
		#endregion

		#region ASCII Values

		/// <summary>
		/// Control characters that mark the end of received data.
		/// </summary>
		public enum ASCIIValues : byte
		{
			ETX = 0x03
		}
		#endregion
	}
}
