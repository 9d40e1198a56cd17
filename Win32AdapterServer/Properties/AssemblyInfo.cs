using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Win32AdapterServer.Tests")]
