// Stand-in for Windows.ApplicationModel.Package and AppInfo of the Windows app model, which no
// package serves for .NET Framework. A packaged app's identity comes from its package manifest,
// so this reads it from the AppxManifest.xml in the executable's folder or the nearest folder
// above it (the package's install folder); without one the process has no package identity and
// Current throws. Only the members the helper process reads are here.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    /// <summary>
    /// The package the running process belongs to.
    /// </summary>
    public sealed class Package
    {
        private const string ManifestName = "AppxManifest.xml";

        private Package(string installedPath)
        {
            InstalledLocation = new StorageFolder(installedPath);
        }

        public static Package Current
        {
            get
            {
                for (var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
                {
                    if (File.Exists(System.IO.Path.Combine(folder.FullName, ManifestName)))
                    {
                        return new Package(folder.FullName);
                    }
                }
                throw new InvalidOperationException("The process has no package identity.");
            }
        }

        public StorageFolder InstalledLocation { get; }

        internal XDocument LoadManifest()
        {
            return XDocument.Load(System.IO.Path.Combine(InstalledLocation.Path, ManifestName));
        }
    }

    /// <summary>
    /// Identity of the running app, from the manifest's Identity and first Application elements.
    /// </summary>
    public sealed class AppInfo
    {
        /// <summary>
        /// Crockford base32, the alphabet of the publisher id in a package family name.
        /// </summary>
        private const string Base32 = "0123456789abcdefghjkmnpqrstvwxyz";

        public static AppInfo Current
        {
            get
            {
                XDocument manifest = Package.Current.LoadManifest();
                XElement identity = manifest.Descendants().First(e => e.Name.LocalName == "Identity");
                XElement application = manifest.Descendants().First(e => e.Name.LocalName == "Application");
                string familyName = (string)identity.Attribute("Name") + "_" + GetPublisherId((string)identity.Attribute("Publisher"));
                return new AppInfo
                {
                    PackageFamilyName = familyName,
                    AppUserModelId = familyName + "!" + (string)application.Attribute("Id")
                };
            }
        }

        public string AppUserModelId { get; private set; }

        public string PackageFamilyName { get; private set; }

        /// <summary>
        /// The first 8 bytes of the SHA-256 of the UTF-16 publisher name, padded with one zero bit
        /// to 65 bits and written as 13 base32 characters.
        /// </summary>
        private static string GetPublisherId(string publisher)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.Unicode.GetBytes(publisher ?? string.Empty));
            }
            string bits = string.Concat(hash.Take(8).Select(b => Convert.ToString(b, 2).PadLeft(8, '0'))) + "0";
            var id = new StringBuilder();
            for (int i = 0; i < bits.Length; i += 5)
            {
                id.Append(Base32[Convert.ToInt32(bits.Substring(i, 5), 2)]);
            }
            return id.ToString();
        }
    }
}
