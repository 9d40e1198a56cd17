/*
 * Finds installed app packages of interest and adds the local print queue, both by running
 * PowerShell commands in process. GetInstalledApps lists all app packages and keeps only two fixed
 * package names. For each match it reads the manifest and yields an InstalledPSAInfo whose AUMID
 * joins the family name and the first Application Id. InstallLocalHost runs Add-Printer against
 * the loopback IPP address and turns its error or information stream into callback messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Xml;

using Microsoft.Win32;
using System.ComponentModel;

namespace IXVEVO.PSA.SmartPrintingInstaller.Utils
{
    /// <summary>
    /// Plain data for one matched package; Aumid has the form family name, "!", application Id.
    /// </summary>
    public class InstalledPSAInfo
    {
        public string Aumid { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string FamilyName { get; set; }
        public string DisplayName { get; set; }
    }

    public static class PowershellHelper
    {
        /// <summary>
        /// Lazy iterator: no PowerShell runs until enumeration starts, and each manifest query runs
        /// only as the caller advances, so a caller that stops early skips the remaining queries.
        /// </summary>
        public static IEnumerable<InstalledPSAInfo> GetInstalledApps()
        {
            using var listCommand = PowerShell.Create();
            var results = listCommand
                                .AddScript("Get-AppxPackage")
                                .Invoke();
            if (results != null)
            {
                InstalledPSAInfo info = null;
                string Name = string.Empty;
                string applicationIdValue = string.Empty;
                // Each result is handled as dynamic, so Name, Version, PackageFamilyName and
                // PackageFullName are read from the PowerShell object at run time.
                foreach (dynamic package in results)
                {
                    Name = package.Name;
                    // The comparison is ordinal and ignores case, so only these two names pass in
                    // any casing; every other package is skipped.
                    if (string.Compare(Name, @"AD2F1837.HPPrinterDriver", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(Name, @"BD7E993C.HPPSAControl", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        info = new InstalledPSAInfo();
                        info.Name = Name;
                        info.Version = package.Version;
                        info.FamilyName = package.PackageFamilyName;
                        string fullName = package.PackageFullName;

                        using var ps = PowerShell.Create();
                        ps.AddCommand("Get-AppxPackageManifest")
                            .AddParameter("package", fullName);
                        var manifestResults = ps.Invoke();

                        // A failed manifest query, an empty result or a manifest without an
                        // Application element drops the package silently, so nothing is yielded
                        // for it.
                        if (!ps.HadErrors)
                        {
                            dynamic manifest = manifestResults.FirstOrDefault();
                            if (manifest != null)
                            {
                                XmlElement xmlPackageElement = manifest.Package;
                                XmlNodeList elementsByTagName = xmlPackageElement.GetElementsByTagName("Application");
                                if ((elementsByTagName != null) && (elementsByTagName.Count > 0))
                                {
                                    // Only the first Application element is used; for family name
                                    // "Fam_x" and Id "App" the AUMID becomes "Fam_x!App". If the
                                    // Id attribute is missing the value is null and the AUMID ends
                                    // in "!".
                                    var firstElement = elementsByTagName[0];
                                    applicationIdValue = firstElement.Attributes.GetNamedItem("Id")?.Value;

                                    info.Aumid = info.FamilyName + "!" + applicationIdValue;
                                    elementsByTagName = xmlPackageElement.GetElementsByTagName("DisplayName");
                                    if ((elementsByTagName != null) && (elementsByTagName.Count > 0))
                                    {
                                        firstElement = elementsByTagName[0];
                                    }
                                    else { firstElement = null; }

                                    // Without a DisplayName element the package name is shown
                                    // instead.
                                    if (firstElement != null)
                                    {
                                        info.DisplayName = firstElement.InnerText;
                                    }
                                    else
                                    {
                                        info.DisplayName = info.Name;
                                    }

                                    yield return info;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when Add-Printer finished with no error records; errors and exceptions
        /// become callback messages and give false.
        /// </summary>
        public static bool InstallLocalHost(Action<string> addResult = null)
        {
            bool result = false;
            try
            {
                using var addPrinterCommand = PowerShell.Create()
                        .AddCommand("Add-Printer")
                        .AddParameter("IppURL", "127.0.0.1");

                // Invoke the command
                addPrinterCommand.Invoke();

                // Check for errors
                if (addPrinterCommand.HadErrors)
                {
                    // Handle errors
                    addPrinterCommand.Streams.Error.ToList().ForEach(e => 
                    { 
                        addResult?.Invoke(e.ToString());
                    });
                }
                else
                {
                    // Success
                    addPrinterCommand.Streams.Information.ToList().ForEach(i => 
                    { 
                        addResult?.Invoke(i.ToString());
                    });

                    result = true;
                }

            }
            catch (Exception ex)
            {
                addResult?.Invoke("Exception at InstallLocalHost: " + ex.Message);
            }

            return result;
        }
    }
}
