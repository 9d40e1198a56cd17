using System;
using System.Linq;
using IXVEVO.PSA.SmartPrintingInstaller;
using IXVEVO.PSA.SmartPrintingInstaller.Utils;

/// <summary>
/// Example: lists the installed apps the installer serves, installs the smart printing queue for
/// the first of them, removes that queue by name, installs it again by family name and AUMID, and
/// uninstalls it; every AddResult line is printed. The queue is added for the IPP printer at
/// 127.0.0.1 and named after it, so POTGSvc must be running there (port 631, or the port that
/// WINDOWS_STANDIN_IPP_PORT names).
/// </summary>
internal static class Program
{
    /// <summary>
    /// The printer-name POTGSvc reports; Windows names the queue after it.
    /// </summary>
    private const string QueueName = "IXVEVO Smart Printing";

    private static void Main()
    {
        var installer = new SmartPrintingInstaller { AddResult = line => Console.WriteLine("  " + line.TrimEnd()) };

        Console.WriteLine("GetInstalledApps:");
        var apps = PowershellHelper.GetInstalledApps().ToList();
        apps.ForEach(app => Console.WriteLine("  " + app.DisplayName + " " + app.Version + " (" + app.Aumid + ")"));
        InstalledPSAInfo selected = apps.FirstOrDefault();

        Console.WriteLine("Install(selected):");
        installer.Install(selected);

        Console.WriteLine("Uninstall(\"" + QueueName + "\"):");
        installer.Uninstall(QueueName);

        Console.WriteLine("Install(packageFamilyName, appUserModelId):");
        bool installed = installer.Install(selected?.FamilyName, selected?.Aumid);
        Console.WriteLine("  => " + installed);

        Console.WriteLine("Uninstall(selected):");
        installer.Uninstall(selected);
    }
}
