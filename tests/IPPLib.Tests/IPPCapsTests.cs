/*
 * Turns a capabilities JSON into the stored IPP reply with IPPCapsForPSA, then parses the written
 * file with IPPMessage and lists the attributes served for "all". Each test instance writes under
 * its own temp folder, whose IPP subfolder does not exist until the conversion creates it. One
 * test checks the IPP tag and encoding chosen for each kind of JSON value, one checks that bad
 * input or an unwritable folder gives false and no file, and one checks that the shipped reply
 * file is exactly what the shipped JSON converts to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IPPLib;
using IPPLib.Enumerations;
using Xunit;

namespace IPPLib.Tests
{
    /// <summary>
    /// PSA capabilities JSON to the stored Get-Printer-Attributes reply, read back as the IPP
    /// service reads it.
    /// </summary>
    public class IPPCapsTests
    {
        /// <summary>
        /// A new GUID per test instance keeps each test's output folder apart.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "caps" + Guid.NewGuid().ToString("N"), "IPP", "IPPMessage.bin");

        /// <summary>
        /// Tag, name and value (text, or hex for binary syntaxes) of each attribute the service
        /// would serve for "all".
        /// </summary>
        private static List<string> Served(byte[] ippMessage, string uuid)
        {
            // UUID and attributeList are static, so the parse result is read from them right after
            // ParseDataFromIPPMessageFile fills them.
            IPPMessage.UUID = uuid;
            Assert.True(new IPPMessage(ActionType.Response).ParseDataFromIPPMessageFile(ippMessage, new List<string> { "all" }, "00:11:22:33:44:55", "127.0.0.1"));
            // IPP tags from 0x40 up hold character strings and are shown as text; lower tags hold
            // integers, booleans, dates and collections and are shown as hex bytes.
            return IPPMessage.attributeList.Select(a => string.Format("{0:x2} {1} {2}", a.Tag[0], Encoding.ASCII.GetString(a.Name),
                a.Tag[0] >= 0x40 ? Encoding.UTF8.GetString(a.Value) : BitConverter.ToString(a.Value))).ToList();
        }

        [Fact]
        public void UpdateIPPCapsForPSA_EachKindOfValue_IsServedInItsIppSyntax()
        {
            string json = @"{""printer-make-and-model"":""Source"",""printer-state"":3,""queued-job-count"":0,""color-supported"":false,
                ""document-format-supported"":[""application/pdf"",""image/urf""],""sides-default"":""one-sided"",""charset-configured"":""utf-8"",
                ""natural-language-configured"":""en"",""copies-supported"":""1-99"",""jpeg-k-octets-supported"":{""lower"":0,""upper"":4096},
                ""printer-current-time"":""2024-09-02T10:20:30Z"",""printer-state-message"":null,""media-col-default"":{""media-size"":{""x-dimension"":21000}}}";

            Assert.True(new IPPCapsForPSA().UpdateIPPCapsForPSA(json, file));

            byte[] ippMessage = File.ReadAllBytes(file);
            // Bytes 2 and 3 of an IPP message are the status code, and 0x0000 is successful-ok.
            Assert.Equal(new byte[] { 0x00, 0x00 }, ippMessage.Skip(2).Take(2));
            List<string> served = Served(ippMessage, "urn:uuid:00000000-1111-2222-3333-444444444444");
            // An empty name marks a further value of the attribute before it, as with image/urf.
            // Ranges become two 4-byte integers: 1-99 gives 00-00-00-01-00-00-00-63 and 0-4096
            // gives 00-00-00-00-00-00-10-00. The null message becomes tag 0x13 with no value, and
            // the nested object becomes a 0x34 begin, a 0x4a member name, the value and 0x37 ends;
            // 21000 is 00-00-52-08. The make-and-model served is not the JSON's "Source".
            Assert.Equal(new[] {
                "41 printer-make-and-model IXVEVO Smart Printing", "23 printer-state 00-00-00-03", "21 queued-job-count 00-00-00-00",
                "22 color-supported 00", "49 document-format-supported application/pdf", "49  image/urf", "44 sides-default one-sided",
                "47 charset-configured utf-8", "48 natural-language-configured en", "33 copies-supported 00-00-00-01-00-00-00-63",
                "33 jpeg-k-octets-supported 00-00-00-00-00-00-10-00", "31 printer-current-time 07-E8-09-02-0A-14-1E-00-2B-00-00",
                "13 printer-state-message ", "34 media-col-default ", "4a  media-size", "34  ", "4a  x-dimension", "21  00-00-52-08", "37  ", "37  ",
                "45 printer-uri-supported ipp://127.0.0.1/ipp/print", "41 printer-location Virtual Printer for PSA" }, served.Take(22));
            Assert.Contains("45 printer-uuid urn:uuid:00000000-1111-2222-3333-444444444444", served);
            Assert.Contains("30 printer-firmware-version 31-2E-30-2E-30-30-30-2D-32-30-32-34-32-30-32-34-30-39-30-32", served);
            Assert.Equal("42 printer-name IXVEVO Smart Printing", served.Last());
        }

        [Theory]
        [InlineData(@"{""printer-state"":", false)]
        [InlineData(@"{""printer-state"":3.5}", false)]
        [InlineData(@"{""printer-state"":3}", true)]
        public void UpdateIPPCapsForPSA_MalformedJsonUnencodableValueOrBlockedFolder_GivesFalse(string json, bool folderIsAFile)
        {
            // For the third case the IPP folder's path is taken by an empty file, so the valid
            // JSON cannot be written.
            if (folderIsAFile)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetDirectoryName(file)));
                File.WriteAllText(Path.GetDirectoryName(file), "");
            }

            Assert.False(new IPPCapsForPSA().UpdateIPPCapsForPSA(json, file));
            // No case may leave a partly written reply file behind.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ShippedIppMessage_IsWhatUpdateIPPCapsForPSAMakesOfTheShippedJson()
        {
            string caps = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "caps");

            Assert.True(new IPPCapsForPSA().UpdateIPPCapsForPSA(File.ReadAllText(Path.Combine(caps, "ippcaps.json")), file));

            // The shipped IPPMessage.bin must be rebuilt whenever the JSON or the conversion
            // changes, or this byte comparison fails.
            Assert.Equal(File.ReadAllBytes(Path.Combine(caps, "IPPMessage.bin")), File.ReadAllBytes(file));
        }
    }
}
