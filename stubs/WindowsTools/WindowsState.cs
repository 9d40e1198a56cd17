// Stand-in for the state of the Windows machine the installer works on: its installed app
// packages, print queues and loopback exemptions, kept as plain files in the folder that the
// environment variable WINDOWS_STANDIN_STATE names. Shared by the PowerShell and Windows tool
// stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandIn
{
    internal static class WindowsState
    {
        public const string Variable = "WINDOWS_STANDIN_STATE";

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(Variable);
                if (string.IsNullOrEmpty(folder)) throw new InvalidOperationException(Variable + " is not set.");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Installed app packages: Packages\&lt;package full name&gt;\AppxManifest.xml.</summary>
        public static string PackagesFolder => Path.Combine(Folder, "Packages");

        /// <summary>Print queues, one "&lt;queue name&gt;TAB&lt;IPP address&gt;" a line.</summary>
        public static string PrintersFile => Path.Combine(Folder, "Printers.txt");

        /// <summary>Package family names exempt from loopback isolation, one a line.</summary>
        public static string LoopbackExemptFile => Path.Combine(Folder, "LoopbackExempt.txt");

        public static List<string> ReadLines(string file) => File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
    }
}
