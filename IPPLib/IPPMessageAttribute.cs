/*
 * Holds one IPP attribute as raw byte fields in the order they appear in a message: a tag byte, a
 * two-byte name length, the name, a two-byte value length, the value and an optional end tag. The
 * constructors fill these fields from strings or bytes given by the caller. SetIPPMessageAttribute
 * fills them by reading a received buffer at an offset that the caller shares across successive
 * attributes. The static methods build a new list of attribute names on every call, so a caller
 * can change a returned list without affecting later calls. Dispose drops every array, after which
 * the object can no longer be read or parsed into.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IPPLib.Enumerations;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using UtilsLib.Common;

namespace IPPLib
{
    public class IPPMessageAttribute : IDisposable
    {
        #region Defining Message Attribute Groups

        #region Pre-instatiated attributes |0x04- 0x0f|

        /// <summary>
        /// The fields are public arrays that callers read and replace directly; the parsing method
        /// takes the tag from Tag[0] rather than from the buffer, so Tag must be set before it
        /// runs.
        /// </summary>
        public byte[] Tag = new byte[1];
        public byte[] SizeOfName = new byte[2];// 2bytes for shortint
        /// <summary>
        /// Name and Value start empty and both size fields start as two zero bytes, so an attribute
        /// built with a null name or value keeps that empty, zero-length form.
        /// </summary>
        public byte[] Name = new byte[0];
        public byte[] SizeOfValue = new byte[2];// 2bytes for shortint
        public byte[] Value = new byte[0];
        /// <summary>
        /// EndTag stays an empty array unless a constructor taking an end tag is used, in which
        /// case it holds exactly one byte.
        /// </summary>
        public byte[] EndTag = new byte[0];

        #endregion

        #endregion

        /// <summary>
        /// Leaves every field at its default, so Tag[0] is zero until someone sets it.
        /// </summary>
        public IPPMessageAttribute()
        {
        }
        public IPPMessageAttribute(byte tag, string name, string value)
        {
            Tag[0] = tag;
            SetNameAndValue(name, value);
        }
        /// <summary>
        /// Each size field is built from the string's Length, a count of characters, and the bytes
        /// come from UtilsLib.Common.Convert.ToByteArray; a null argument leaves that name or value
        /// pair as it was instead of clearing it.
        /// </summary>
        private void SetNameAndValue(string name, string value)
        {
            if (name != null)
            {
                SizeOfName = UtilsLib.Common.Convert.ToByteArray(name.Length);
                Name = UtilsLib.Common.Convert.ToByteArray(name);
            }
            if (value != null)
            {
                SizeOfValue = UtilsLib.Common.Convert.ToByteArray(value.Length);
                Value = UtilsLib.Common.Convert.ToByteArray(value);
            }
        }
        /// <summary>
        /// Same as the three-argument string form, but it also replaces the empty EndTag with a
        /// single byte holding endTag before the name and value are set.
        /// </summary>
        public IPPMessageAttribute(byte tag, string name, string value, byte endTag)
        {
            Tag[0] = tag;
            EndTag = new byte[1];
            EndTag[0] = endTag;
            SetNameAndValue(name, value);
        }

        public IPPMessageAttribute(byte tag, string name, byte[] value)
        {
            Tag[0] = tag;
            SetNameAndValue(name, value);
        }
        /// <summary>
        /// The value array is stored by reference rather than copied, so later changes to the
        /// caller's array show in Value; SizeOfValue comes from the array's byte Length.
        /// </summary>
        private void SetNameAndValue(string name, byte[] value)
        {
            if (name != null)
            {
                SizeOfName = UtilsLib.Common.Convert.ToByteArray(name.Length);
                Name = UtilsLib.Common.Convert.ToByteArray(name);
            }
            if (value != null)
            {
                SizeOfValue = UtilsLib.Common.Convert.ToByteArray(value.Length);
                Value = value;
            }
        }
        public IPPMessageAttribute(byte tag, string name, byte[] value, byte endTag)
        {
            Tag[0] = tag;
            EndTag = new byte[1];
            EndTag[0] = endTag;
            SetNameAndValue(name, value);
        }

        /// <summary>
        /// Sets every array to null, so any later access to a field, such as Tag[0] in
        /// SetIPPMessageAttribute, throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            Tag = null;
            SizeOfName = null;
            Name = null;
            SizeOfValue = null;
            Value = null;
            EndTag = null;
        }

        /// <summary>
        /// Some names appear twice, for example printer-uuid, job-ids-supported and
        /// multiple-operation-time-out-action, so Count is larger than the number of distinct
        /// names.
        /// </summary>
        public static List<string> GetRequiredAttributeList()
        {
            return new List<string>(){
                "printer-uri-supported", "uri-security-supported", "uri-authentication-supported", "printer-settable-attributes-supported",
                "printer-wifi-ssid", "printer-wifi-state", "printer-name", "printer-location", "printer-more-info",
                "color-supported", "media-col-supported", "media-col-default", "printer-info", "printer-dns-sd-name",
                "printer-make-and-model", "printer-state", "printer-state-reasons", "ipp-versions-supported", "printer-uuid",
                "which-job-supported", "job-ids-supported", "multiple-operation-time-out-action", "operations-supported",
                "charset-configured", "charset-supported", "natural-language-configured", "generated-natural-language-supported", "document-format-default",
                "document-format-supported", "printer-is-accepting-jobs", "queued-job-count", "pdl-override-supported", "printer-up-time",
                "printer-current-time", "compression-supported", "multiple-document-handling", "job-media-sheets-supported",
                "job-creation-attributes-supported","printer-alert","printer-alert-description","printer-uuid","landscape-orientation-requested-preferred",
                "job-constraints-supported","job-resolvers-supported","ipp-features-supported","which-jobs-supported","job-ids-supported",
                "requesting-user-uri-supported","multiple-operation-time-out-action","preferred-attributes-supported","printer-config-change-date-time","printer-config-change-time","printer-state-change-date-time","printer-state-change-time",
                "document-password-supported","printer-kind","media-supported","media-default","media-left-margin-supported","media-right-margin-supported",
                "media-top-margin-supported","media-bottom-margin-supported","media-source-supported","media-type-supported","media-size-supported","media-ready",
                "media-col-ready","finishings-col-supported","printer-finisher","printer-finisher-description","pages-per-minute","pages-per-minute-color",
                "jpeg-k-octets-supported","jpeg-x-dimension-supported","jpeg-y-dimension-supported","pdf-versions-supported","urf-supported","marker-names",
                "marker-colors","marker-types","marker-low-levels","marker-high-levels","marker-levels","printer-supply","printer-supply-description",
                "printer-firmware-name","printer-firmware-string-version","printer-firmware-version","copies-default", "finishings-default","orientation-requested-default",
                "print-quality-default","printer-resolution-default","sides-default","output-bin-default","output-mode-default","print-color-mode-default",
                "multiple-document-handling-default","number-up-default","presentation-direction-number-up-default","print-rendering-intent-default","print-scaling-default",
                "copies-supported","finishings-supported","job-pages-per-set-supported","orientation-requested-supported","print-quality-supported","printer-resolution-supported",
                "sides-supported","output-bin-supported","output-mode-supported","print-color-mode-supported","page-ranges-supported","multiple-document-handling-supported",
                "number-up-supported","presentation-direction-number-up-supported","print-rendering-intent-supported","print-scaling-supported","printer-icons",
                "printer-supply-info-uri","print-content-optimize-default","print-content-optimize-supported","pwg-raster-document-sheet-back",
                "pwg-raster-document-type-supported","pwg-raster-document-resolution-supported",
                "epcl-version-supported","manual-duplex-supported","pclm-source-resolution-supported","pclm-source-resolution-default","pclm-strip-height-supported",
                "pclm-strip-height-preferred","pclm-raster-back-side","pclm-compression-method-preferred","document-format-varying-attributes","printer-get-attributes-supported",
                "printer-organization","printer-organizational-unit","identify-actions-default","identify-actions-supported","limit-operations-supported",
                "multiple-operation-time-out","multiple-document-jobs-supported"
            };
        }

        /// <summary>
        /// A separate, shorter list that also holds names absent from the required list, such as
        /// printer-driver-installer and printer-state-message.
        /// </summary>
        public static List<string> GetPrinterDescriptionAttributes()
        {
            return new List<string>(){
                "printer-uri-supported", "uri-security-supported", "uri-authentication-supported", "printer-name", "printer-location",
                "printer-info", "printer-more-info", "printer-driver-installer", "printer-make-and-model", "printer-more-info-manufacturer", "printer-state",
                "printer-state-reasons",  "printer-state-message",  "ipp-versions-supported", "operations-supported",  "multiple-document-jobs-supported",
                "charset-configured",  "charset-supported",  "natural-language-configured",  "generated-natural-language-supported",  "document-format-default",
                "document-format-supported",  "printer-is-accepting-jobs",  "queued-job-count",  "printer-message-from-operator",
                "color-supported",  "reference-uri-schemes-supported", "pdl-override-supported",  "printer-up-time",  "printer-current-time",
                "multiple-operation-time-out", "compression-supported", "job-k-octets-supported","job-impressions-supported",
                "job-media-sheets-supported","pages-per-minute","pages-per-minute-color"
            };
        }
        /// <summary>
        /// Reads one attribute's name and value from IPPMessageData, starting at index, which must
        /// point at the tag byte. Because index is passed by ref, it points just past the value on
        /// return, ready for the next attribute. Example with Tag[0] neither 0x02 nor 0x04 and
        /// index 10: index becomes 11, bytes 11 and 12 give a name length of 5, the name is bytes
        /// 13 to 17, bytes 18 and 19 give a value length of 4, the value is bytes 20 to 23, and
        /// index ends at 24.
        /// </summary>
        public void SetIPPMessageAttribute(byte[] IPPMessageData, ref int index)
        {
            byte[] lengthBytes = new byte[0];
            #region Set Tag Values of pre-instantiated attributes.

            // A tag of 0x02 skips one extra byte before the common one-byte step over the tag.
            if (Tag[0] == 0x02)
            {
                index = index + 1;
            }
            index = index + 1;
            // For a tag of 0x04 only the tag byte is skipped, and the name, value and size fields
            // keep whatever they held before.
            if (Tag[0] != 0x04)
            {
                // The two length bytes are reversed before ToInteger reads them, so their order in
                // the message is the reverse of the order ToInteger expects.
                this.SizeOfName = UtilsLib.Common.Convert.ToSubArray<byte>(IPPMessageData, index, 2);
                index = index + 2;
                lengthBytes = UtilsLib.Common.Common.CombineByteArrays(lengthBytes, this.SizeOfName);
                Array.Reverse(lengthBytes);
                // A name longer than the data throws here, as it leaves no offset for the value:
                // the message is not parsed further.
                int nameLength = UtilsLib.Common.Convert.ToInteger(lengthBytes);
                this.Name = UtilsLib.Common.Convert.ToSubArray<byte>(IPPMessageData, index, nameLength);
                index = index + nameLength;

                this.SizeOfValue = UtilsLib.Common.Convert.ToSubArray<byte>(IPPMessageData, index, 2);
                index = index + 2;
                // lengthBytes is reset to empty before combining, so only the two value-size bytes
                // are converted and not the name size as well.
                lengthBytes = new byte[0];
                lengthBytes = UtilsLib.Common.Common.CombineByteArrays(lengthBytes, this.SizeOfValue);
                Array.Reverse(lengthBytes);
                int valueLength = UtilsLib.Common.Convert.ToInteger(lengthBytes);
                // The value is kept as raw bytes, and its length decides how far index moves, so
                // every following attribute is located relative to this length.
                this.Value = UtilsLib.Common.Convert.ToSubArray<byte>(IPPMessageData, index, valueLength);
                string value = Encoding.ASCII.GetString(this.Value);
                index = index + valueLength;
            }

            #endregion
        }
        /// <summary>
        /// Returns 13 job template attribute names in a new list.
        /// </summary>
        public static List<string> GetJobTemplateAttributes()
        {
            return new List<string>(){
                "job-priority", "job-hold-until", "job-sheets",  "multiple-document-handling", "copies", "finishings",   "page-ranges",  "sides", "number-up",
                "orientation-requested", "media", "printer-resolution", "print-quality"
            };
        }

        /// <summary>
        /// Six names; the trailing comma after the last one is allowed in a C# collection
        /// initialiser and adds no entry.
        /// </summary>
        public static List<string> GetMessageValidationAttrList()
        {
            // Mandatory Attributes
            return new List<string>(){
                "printer-state", "printer-state-reasons", "ipp-versions-supported", "queued-job-count", "printer-is-accepting-jobs", "document-format-supported",
            };
        }
    }
}
