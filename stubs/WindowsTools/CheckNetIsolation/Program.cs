// Stand-in for the Windows tool CheckNetIsolation.exe. It carries out only
// "LoopbackExempt -a -n=<package family name>", recording the exemption in the stand-in Windows
// state (WindowsState.cs).
using System;
using System.IO;
using System.Linq;
using StandIn;

internal static class Program
{
    private static int Main(string[] args)
    {
        string name = args.FirstOrDefault(a => a.StartsWith("-n=", StringComparison.OrdinalIgnoreCase))?.Substring(3);
        if (args.Length < 2 || !args[0].Equals("LoopbackExempt", StringComparison.OrdinalIgnoreCase) || args[1] != "-a" || string.IsNullOrEmpty(name))
        {
            Console.Error.WriteLine("Usage: CheckNetIsolation LoopbackExempt -a -n=<package family name>");
            return 1;
        }

        try
        {
            if (!WindowsState.ReadLines(WindowsState.LoopbackExemptFile).Contains(name))
            {
                File.AppendAllText(WindowsState.LoopbackExemptFile, name + Environment.NewLine);
            }
            Console.WriteLine("Loopback exemption added for " + name + ".");
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
