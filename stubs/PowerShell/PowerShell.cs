// Stand-in for the PowerShell host (System.Management.Automation), which does not run on .NET
// Framework under Mono. It has only the members the installer calls, and it carries out three
// cmdlets on the stand-in Windows state (WindowsState.cs): Get-AppxPackage,
// Get-AppxPackageManifest -package <package full name> and Add-Printer -IppURL <address>.
// Add-Printer asks the IPP printer at the address for its printer-name (Get-Printer-Attributes
// over HTTP to ipp://<address>:<port>/ipp/print) and names the queue after it, as Windows does.
// The port is the IPP default 631 unless the environment variable WINDOWS_STANDIN_IPP_PORT
// names another.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using StandIn;

namespace System.Management.Automation
{
    /// <summary>
    /// One command with its parameters, run by Invoke. A script is taken as one command written
    /// without parameters.
    /// </summary>
    public sealed class PowerShell : IDisposable
    {
        private string command;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static PowerShell Create() => new PowerShell();

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public bool HadErrors => Streams.Error.Count > 0;

        /// <summary>
        /// The stand-in holds no runspace, so there is nothing to release.
        /// </summary>
        public void Dispose() { }

        public PowerShell AddScript(string script) => AddCommand(script.Trim());

        public PowerShell AddCommand(string cmdlet)
        {
            command = cmdlet;
            return this;
        }

        public PowerShell AddParameter(string name, object value)
        {
            parameters[name] = value;
            return this;
        }

        /// <summary>
        /// Runs the command. Its failures go to Streams.Error, as a cmdlet's errors do.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            try
            {
                switch (command?.ToLowerInvariant())
                {
                    case "get-appxpackage": GetAppxPackage(output); break;
                    case "get-appxpackagemanifest": GetAppxPackageManifest(output); break;
                    case "add-printer": AddPrinter(); break;
                    default: Streams.Error.Add("'" + command + "' is not a known command."); break;
                }
            }
            catch (Exception ex)
            {
                Streams.Error.Add(command + ": " + ex.Message);
            }
            return output;
        }

        private string Parameter(string name) => parameters.TryGetValue(name, out object value) ? value?.ToString() : null;

        private static XmlDocument LoadManifest(string packageFullName)
        {
            var manifest = new XmlDocument();
            manifest.Load(Path.Combine(WindowsState.PackagesFolder, packageFullName, "AppxManifest.xml"));
            return manifest;
        }

        /// <summary>
        /// One object per installed package. A full name reads
        /// &lt;Name&gt;_&lt;Version&gt;_&lt;Architecture&gt;_&lt;ResourceId&gt;_&lt;PublisherId&gt;, a family
        /// name &lt;Name&gt;_&lt;PublisherId&gt;.
        /// </summary>
        private void GetAppxPackage(Collection<PSObject> output)
        {
            if (!Directory.Exists(WindowsState.PackagesFolder)) return;
            foreach (string folder in Directory.GetDirectories(WindowsState.PackagesFolder))
            {
                string fullName = Path.GetFileName(folder);
                var identity = (XmlElement)LoadManifest(fullName).GetElementsByTagName("Identity")[0];
                var package = new PSObject();
                package["Name"] = identity.GetAttribute("Name");
                package["Version"] = identity.GetAttribute("Version");
                package["PackageFullName"] = fullName;
                package["PackageFamilyName"] = identity.GetAttribute("Name") + "_" + fullName.Split('_').Last();
                output.Add(package);
            }
        }

        /// <summary>
        /// The package's manifest; its root element is a property named after it (Package).
        /// </summary>
        private void GetAppxPackageManifest(Collection<PSObject> output)
        {
            string fullName = Parameter("package");
            if (string.IsNullOrEmpty(fullName) || !Directory.Exists(Path.Combine(WindowsState.PackagesFolder, fullName)))
            {
                Streams.Error.Add("No installed package has the full name '" + fullName + "'.");
                return;
            }
            XmlElement root = LoadManifest(fullName).DocumentElement;
            var manifest = new PSObject();
            manifest[root.LocalName] = root;
            output.Add(manifest);
        }

        /// <summary>
        /// Adds an IPP queue for the address, named after the printer-name that the printer there
        /// reports. When no printer answers, no queue is added.
        /// </summary>
        private void AddPrinter()
        {
            string address = Parameter("IppURL");
            if (string.IsNullOrEmpty(address))
            {
                Streams.Error.Add("Add-Printer: no IppURL given.");
                return;
            }
            string uri = "ipp://" + address + ":" + (Environment.GetEnvironmentVariable("WINDOWS_STANDIN_IPP_PORT") ?? "631") + "/ipp/print";
            string name = PrinterName(uri);
            if (string.IsNullOrEmpty(name))
            {
                Streams.Error.Add("Add-Printer: the printer at " + uri + " reports no printer-name.");
                return;
            }
            if (WindowsState.ReadLines(WindowsState.PrintersFile).Any(q => string.Equals(q.Split('\t')[0], name, StringComparison.OrdinalIgnoreCase)))
            {
                Streams.Error.Add("Add-Printer: a printer named '" + name + "' already exists.");
                return;
            }
            File.AppendAllText(WindowsState.PrintersFile, name + "\t" + address + Environment.NewLine);
            Streams.Information.Add("Added printer '" + name + "' for IPP address " + address + ".");
        }

        /// <summary>
        /// Sends Get-Printer-Attributes for printer-name to the printer and returns the name from
        /// its reply, or null. A printer that does not answer throws.
        /// </summary>
        private static string PrinterName(string uri)
        {
            var request = new List<byte> { 1, 1, 0, 0x0B, 0, 0, 0, 1, 0x01 };
            AddAttribute(request, 0x47, "attributes-charset", "utf-8");
            AddAttribute(request, 0x48, "attributes-natural-language", "en");
            AddAttribute(request, 0x45, "printer-uri", uri);
            AddAttribute(request, 0x44, "requested-attributes", "printer-name");
            request.Add(0x03);

            byte[] reply;
            using (var client = new WebClient { Proxy = null })
            {
                // UploadData posts the request with its Content-Length.
                client.Headers[HttpRequestHeader.ContentType] = "application/ipp";
                reply = client.UploadData("http" + uri.Substring(3), request.ToArray());
            }

            // After version, status and request id: group tags, and attributes as tag, name, value.
            for (int i = 8; i < reply.Length && reply[i] != 0x03;)
            {
                byte tag = reply[i++];
                if (tag < 0x10) continue;
                int nameLength = reply[i] << 8 | reply[i + 1];
                string name = Encoding.UTF8.GetString(reply, i + 2, nameLength);
                i += 2 + nameLength;
                int valueLength = reply[i] << 8 | reply[i + 1];
                if (name == "printer-name" && (tag == 0x41 || tag == 0x42)) return Encoding.UTF8.GetString(reply, i + 2, valueLength);
                i += 2 + valueLength;
            }
            return null;
        }

        private static void AddAttribute(List<byte> request, byte tag, string name, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            request.Add(tag);
            request.AddRange(new[] { (byte)(name.Length >> 8), (byte)name.Length });
            request.AddRange(Encoding.ASCII.GetBytes(name));
            request.AddRange(new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length });
            request.AddRange(bytes);
        }
    }

    /// <summary>
    /// The messages a command wrote besides its output.
    /// </summary>
    public sealed class PSDataStreams
    {
        public List<string> Error { get; } = new List<string>();

        public List<string> Information { get; } = new List<string>();
    }

    /// <summary>
    /// A command's output object; its properties are read through dynamic.
    /// </summary>
    public sealed class PSObject : DynamicObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal object this[string name] { set { properties[name] = value; } }

        public override bool TryGetMember(GetMemberBinder binder, out object result) => properties.TryGetValue(binder.Name, out result);
    }
}
