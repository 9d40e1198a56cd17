/*
 * Parses a JSON capability map, overwrites or adds a fixed set of printer identity entries, then
 * hands the merged map to a converter that writes the printer attributes to a message file.
 * Failures in either step are logged through the optional logger and reported as false rather than
 * thrown.
 */
using LogUtilLib;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IPPLib
{
    public class IPPCapsForPSA
    {
        /// <summary>
        /// Fixed identity values applied over the parsed capabilities; each key replaces any
        /// existing entry of the same name.
        /// </summary>
        private readonly Dictionary<string, string> PSASmartPrintingCaps = new Dictionary<string, string>()
        {
            { "printer-uri-supported", "ipp://127.0.0.1/ipp/print" },
            { "printer-location", "Virtual Printer for PSA" },
            { "printer-info", "IXVEVO Smart Printing" },
            { "printer-device-id", "MFG:IXVEVO;MDL:PSA Smart Printing;DES:IXVEVO PSA Virtual Printer;SN:PSD20240902;PRN:403X0A;CMD:PWGRASTER,URF,JPEG,TIFF,PCL3GUI,PCLm;CLS:PRINTER;CID:HPPSACID01;" },
            { "printer-make-and-model", "IXVEVO Smart Printing" },
            { "printer-uuid", "urn:uuid:359ca80a-eab3-4bbc-81e2-6b961f01a6c1" },
            { "printer-firmware-name", "IXVEVO Smart Printing" },
            { "printer-firmware-string-version", "1.0.000-202420240902" },
            { "printer-firmware-version", "1.0.000-202420240902" },
            { "printer-dns-sd-name", "IXVEVO Smart Printing" },
            { "printer-name", "IXVEVO Smart Printing" }
        };

        /// <summary>
        /// Errors are logged and swallowed, so the caller continues with whatever entries were
        /// already written.
        /// </summary>
        private void ChangeIPPCapsForPSA(ref Dictionary<string, object> ippCaps, ILog log = null)
        {
            try
            {
                foreach (var item in PSASmartPrintingCaps)
                {
                    if (ippCaps.ContainsKey(item.Key))
                    {
                        ippCaps[item.Key] = item.Value;
                    }
                    else
                    {
                        ippCaps.Add(item.Key, item.Value);
                    }
                }
            }
            catch (System.Exception ex)
            {
                log?.Error("Error in ChangeIPPCapsForPSA: " + ex.Message);
            }
        }

        public bool UpdateIPPCapsForPSA(string ippCapsJson, string ippMessageFilePath, ILog log = null)
        {
            var isSuccess = false;

            try
            {
                // Malformed JSON throws here, skipping the conversion and leaving the result
                // false.
                var ippCapsObjs = JsonConvert.DeserializeObject<Dictionary<string, object>>(ippCapsJson);

                //Modify caps for PSA
                ChangeIPPCapsForPSA(ref ippCapsObjs, log);

                //Convert to IPP Printer Attributes
                IPPCapsToIppPrinterAttributesConversion attributesConversion = new IPPCapsToIppPrinterAttributesConversion();
                // The converter's return value becomes this method's result; the merge step cannot
                // make it false because it swallows its own errors.
                isSuccess = attributesConversion.IPPCapsConvertion(ippCapsObjs, ippMessageFilePath, log);
            }
            catch (System.Exception ex)
            {
                log?.Error("Error in UpdateIPPCapsForPSA: " + ex.Message);
            }

            // True only when the converter reports success.
            return isSuccess;
        }
    }
}
