// Stand-in for the Windows tool rundll32.exe. It carries out only
// "printui.dll,PrintUIEntry /dl /n<queue name>", deleting the queue from the stand-in Windows
// state (WindowsState.cs).
using System;
using System.IO;
using System.Linq;
using StandIn;

/// <summary>
/// Reports through its exit code and console text: 0 after deleting the queue, 1 on wrong
/// arguments, an unknown name or any exception.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        string name = args.FirstOrDefault(a => a.StartsWith("/n", StringComparison.OrdinalIgnoreCase))?.Substring(2);
        if (args.Length < 2 || !args[0].Equals("printui.dll,PrintUIEntry", StringComparison.OrdinalIgnoreCase) || !args.Contains("/dl") || string.IsNullOrEmpty(name))
        {
            Console.Error.WriteLine("Usage: rundll32 printui.dll,PrintUIEntry /dl /n<queue name>");
            return 1;
        }

        try
        {
            var queues = WindowsState.ReadLines(WindowsState.PrintersFile);
            if (queues.RemoveAll(q => string.Equals(q.Split('\t')[0], name, StringComparison.OrdinalIgnoreCase)) == 0)
            {
                Console.Error.WriteLine("There is no printer named \"" + name + "\".");
                return 1;
            }
            File.WriteAllLines(WindowsState.PrintersFile, queues);
            Console.WriteLine("Printer \"" + name + "\" deleted.");
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
