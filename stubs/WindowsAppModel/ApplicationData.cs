// Stand-in for Windows.Storage.ApplicationData of the Windows app model (package identity), which
// no package serves for .NET Framework. It has only the members the helper process reads: the
// local settings of the app, kept in memory for the life of the process.
using System.Collections.Generic;

namespace Windows.Storage
{
    /// <summary>
    /// The app's data stores; only the local settings are here.
    /// </summary>
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    /// <summary>
    /// A settings container: named values. Reading a name never stored throws, as the caller
    /// expects of a missing value.
    /// </summary>
    public sealed class ApplicationDataContainer
    {
        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// A folder of the file system.
    /// </summary>
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
