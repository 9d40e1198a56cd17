using IPPLib.Enumerations;
using LogUtilLib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Common = UtilsLib.Common;

namespace IPPLib
{
    /// <summary>
    /// Turns a printer capability set (attribute name to JSON value) into the stored
    /// Get-Printer-Attributes reply that IPPManager serves from IPP\IPPMessage.bin: one printer
    /// attribute per entry, its syntax taken from the JSON type and the attribute name.
    /// </summary>
    public class IPPCapsToIppPrinterAttributesConversion
    {
        #region Attribute syntax rules

        /// <summary>
        /// rangeOfInteger attributes besides *-octets-supported and *dimension*, whose value may
        /// come as "lower-upper".
        /// </summary>
        private static readonly List<string> RangeAttributes = new List<string>()
        {
            "copies-supported", "job-impressions-supported", "job-media-sheets-supported", "job-pages-per-set-supported", "number-up-supported"
        };

        /// <summary>
        /// octetString attributes.
        /// </summary>
        private static readonly List<string> OctetStringAttributes = new List<string>()
        {
            "printer-firmware-version", "printer-alert", "printer-supply", "printer-input-tray", "printer-output-tray", "printer-finisher"
        };

        /// <summary>
        /// Name parts of the text attributes (printer-info, printer-location, printer-state-message ...).
        /// </summary>
        private static readonly List<string> TextNameParts = new List<string>()
        {
            "-info", "-location", "-make-and-model", "-device-id", "-message", "-description", "-string-version", "printer-organization"
        };

        #endregion

        #region Conversion

        /// <summary>
        /// Writes the capability set to ippMessageFilePath (its folder is created) as an IPP reply:
        /// status successful-ok, a non-zero request id, the operation attributes charset utf-8 and
        /// natural language en, then the printer attributes group. Returns false, and logs, when a
        /// value cannot be converted or the file cannot be written.
        /// </summary>
        public bool IPPCapsConvertion(Dictionary<string, object> caps, string ippMessageFilePath, ILog log)
        {
            log = log ?? new LogManager(MethodBase.GetCurrentMethod());

            // The request id and group tag are static and shared with the running IPP service, so
            // they are put back afterwards.
            byte[] prevRequestId = IPPMessage.RequestId;
            byte[] prevAttributeGroupTag = IPPMessage.AttributeGroupTag;

            try
            {
                // A zero request id would stop IPPMessage from parsing the stored reply.
                IPPMessage message = new IPPMessage(Constants.IPPVersions.Version_2_0, new byte[] { 0x00, 0x00, 0x00, 0x01 }, ActionType.Response);
                IPPMessage.AttributeGroupTag = new byte[] { (byte)IppTagValue.Printer };

                foreach (var cap in caps)
                {
                    AddValues(message.Attributes, cap.Key, cap.Key, cap.Value as JToken ?? new JValue(cap.Value));
                }

                byte[] ippMessage = message.GetAsBuffer();
                if (ippMessage == null)
                {
                    return false;
                }

                // Backslashes become this system's separator, so that GetDirectoryName finds the folder.
                Directory.CreateDirectory(Path.GetDirectoryName(ippMessageFilePath.Replace('\\', Path.DirectorySeparatorChar)));
                File.WriteAllBytes(ippMessageFilePath, ippMessage);

                log.Debug("IPP printer attributes written to " + ippMessageFilePath);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error in IPPCapsConvertion: " + ex.Message);
            }
            finally
            {
                IPPMessage.RequestId = prevRequestId;
                IPPMessage.AttributeGroupTag = prevAttributeGroupTag;
            }

            return false;
        }

        /// <summary>
        /// Adds one value, or each value of an array as additional values (empty name), or a
        /// collection with its members. syntaxName is the attribute or member name the syntax
        /// follows from.
        /// </summary>
        private void AddValues(List<IPPMessageAttribute> attributes, string name, string syntaxName, JToken value)
        {
            if (value.Type == JTokenType.Array)
            {
                foreach (JToken item in value)
                {
                    AddValues(attributes, name, syntaxName, item);
                    name = string.Empty;
                }
            }
            else if (value.Type == JTokenType.Object && !IsRange(value))
            {
                attributes.Add(new IPPMessageAttribute((byte)IppTagValue.Begincollection, name, new byte[0]));
                foreach (JProperty member in ((JObject)value).Properties())
                {
                    attributes.Add(new IPPMessageAttribute((byte)IppTagValue.Membername, string.Empty, member.Name));
                    AddValues(attributes, string.Empty, member.Name, member.Value);
                }
                attributes.Add(new IPPMessageAttribute((byte)IppTagValue.Endcollection, string.Empty, new byte[0]));
            }
            else
            {
                attributes.Add(GetAttribute(name, syntaxName, value));
            }
        }

        /// <summary>
        /// Encodes a single value: boolean, integer (enum for state, operation, finishings,
        /// orientation and quality attributes), dateTime, rangeOfInteger, out-of-band no-value for
        /// null, and strings by attribute name.
        /// </summary>
        private IPPMessageAttribute GetAttribute(string name, string syntaxName, JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Boolean:
                    return new IPPMessageAttribute((byte)IppTagValue.Boolean, name, new byte[] { (byte)((bool)value ? 0x01 : 0x00) });

                case JTokenType.Integer:
                    return new IPPMessageAttribute((byte)(IsEnum(syntaxName) ? IppTagValue.Enum : IppTagValue.Integer), name, Common.Convert.ConvertIntToByteArray((int)value));

                case JTokenType.Object:
                    return GetRange(name, (int)value["lower"], (int)value["upper"]);

                case JTokenType.Date:
                    // RFC 2579 DateAndTime in UTC: year (2 bytes), month, day, hour, minutes,
                    // seconds, deci-seconds, '+', 0 hours and 0 minutes from UTC.
                    DateTime time = ((DateTime)value).ToUniversalTime();
                    return new IPPMessageAttribute((byte)IppTagValue.Date, name, new byte[] { (byte)(time.Year >> 8), (byte)time.Year, (byte)time.Month, (byte)time.Day,
                        (byte)time.Hour, (byte)time.Minute, (byte)time.Second, (byte)(time.Millisecond / 100), (byte)'+', 0x00, 0x00 });

                case JTokenType.Null:
                    return new IPPMessageAttribute((byte)IppTagValue.Novalue, name, new byte[0]);

                case JTokenType.String:
                    Match range = Regex.Match((string)value, @"^(\d+)-(\d+)$");
                    if (range.Success && IsRangeAttribute(syntaxName))
                    {
                        return GetRange(name, int.Parse(range.Groups[1].Value), int.Parse(range.Groups[2].Value));
                    }
                    return new IPPMessageAttribute((byte)GetStringTag(syntaxName), name, Encoding.UTF8.GetBytes((string)value));
            }

            throw new NotSupportedException(string.Format("No IPP syntax for the {0} value of {1}", value.Type, syntaxName));
        }

        private IPPMessageAttribute GetRange(string name, int lower, int upper)
        {
            return new IPPMessageAttribute((byte)IppTagValue.Range, name, Common.Common.CombineByteArrays(Common.Convert.ConvertIntToByteArray(lower), Common.Convert.ConvertIntToByteArray(upper)));
        }

        /// <summary>
        /// An object that holds exactly "lower" and "upper" is a rangeOfInteger.
        /// </summary>
        private bool IsRange(JToken value)
        {
            return ((JObject)value).Count == 2 && value["lower"] != null && value["upper"] != null;
        }

        private bool IsRangeAttribute(string name)
        {
            return RangeAttributes.Contains(name) || name.EndsWith("octets-supported") || name.Contains("dimension");
        }

        private bool IsEnum(string name)
        {
            return name.EndsWith("-state") || name.EndsWith("operations-supported") || name.StartsWith("finishings") || name.Contains("orientation-requested") || name.StartsWith("print-quality");
        }

        /// <summary>
        /// String syntax by attribute name; keyword unless the name says otherwise.
        /// </summary>
        private IppTagValue GetStringTag(string name)
        {
            if (name.EndsWith("-uri-schemes-supported"))
            {
                return IppTagValue.Urischeme;
            }
            if (name.Contains("-uri") || name.EndsWith("-uuid") || name.Contains("more-info") || name == "printer-icons" || name == "printer-geo-location")
            {
                return IppTagValue.Uri;
            }
            if (name.StartsWith("document-format-") && !name.EndsWith("-attributes"))
            {
                return IppTagValue.Mimetype;
            }
            if (name.StartsWith("charset-"))
            {
                return IppTagValue.Charset;
            }
            if (name.Contains("natural-language"))
            {
                return IppTagValue.Language;
            }
            if (OctetStringAttributes.Contains(name))
            {
                return IppTagValue.String;
            }
            if (TextNameParts.Any(name.Contains))
            {
                return IppTagValue.Text;
            }
            if (name.EndsWith("-name") || name.EndsWith("-names") || name == "marker-colors")
            {
                return IppTagValue.Name;
            }
            return IppTagValue.Keyword;
        }

        #endregion
    }
}
