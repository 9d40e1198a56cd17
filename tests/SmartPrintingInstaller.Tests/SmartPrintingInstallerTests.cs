/*
 * Tests the installer against a running POTGSvc and a per-test folder of Windows state that the
 * tool programs beside this assembly read and write. ServiceFixture starts one service on port
 * 18641 for the whole class. Each test's constructor points the working directory, the state
 * variable, PATH and the IPP port variable at that setup before creating an installer whose
 * messages land in lines. Tests then check text files in the state folder, the registry value read
 * through Association and the collected messages; Dispose restores the working directory and PATH
 * and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using IXVEVO.PSA.SmartPrintingInstaller.Utils;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.PSA.SmartPrintingInstaller.Tests
{
    /// <summary>
    /// POTGSvc started from this output folder on port 18641: the IPP printer that Add-Printer
    /// names the queue after.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// A string, since it goes straight into a command line and an environment variable; it is
        /// parsed for the connect check.
        /// </summary>
        public const string Port = "18641";
        private readonly Process service;

        public ServiceFixture()
        {
            // Started directly under mono; it is ended with Kill, so no terminal is needed for
            // Ctrl+C.
            var start = new ProcessStartInfo("mono", "POTGSvc.exe vdf " + Port) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            service = Process.Start(start);
            // Connects every 200 ms; the exception filter stops catching after 150 tries, so a
            // service that never listens fails the fixture after about 30 s.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", int.Parse(Port))) break;
                }
                catch (SocketException) when (tries < 150)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            service.Kill();
            service.WaitForExit();
        }
    }

    /// <summary>
    /// Runs the installer in a temporary working directory that also holds the stand-in Windows
    /// state; the tool stand-ins beside this assembly are found through PATH.
    /// </summary>
    public class SmartPrintingInstallerTests : IDisposable, IClassFixture<ServiceFixture>
    {
        private static readonly string Tools = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// PATH and working directory as they were before the test, put back by Dispose.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");
        private readonly string cwd = Environment.CurrentDirectory;
        /// <summary>
        /// A fresh random folder per test instance; it becomes the working directory and holds the
        /// state files.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly List<string> lines = new List<string>();
        private readonly SmartPrintingInstaller installer;

        /// <summary>
        /// Runs once before any instance, so the registry folder is set before Mono reads it and
        /// the Service folder exists before any Install.
        /// </summary>
        static SmartPrintingInstallerTests()
        {
            // Mono reads the machine registry's folder once per process.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            // Install copies the Service folder beside the library.
            string service = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(SmartPrintingInstaller).Assembly.Location), "Service")).FullName;
            // The install test only checks that this file arrives in the install folder.
            File.WriteAllText(Path.Combine(service, "POTGSvc.exe"), "service");
        }

        public SmartPrintingInstallerTests()
        {
            // The working directory and environment belong to the whole process, so each test sets
            // them again; the port variable is reset too, since one test changes it.
            Environment.CurrentDirectory = dir;
            Environment.SetEnvironmentVariable("WINDOWS_STANDIN_STATE", dir);
            // The tools beside this assembly come first, so they win over any program of the same
            // name later in PATH.
            Environment.SetEnvironmentVariable("PATH", Tools + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("WINDOWS_STANDIN_IPP_PORT", ServiceFixture.Port);
            // Each message the installer reports is collected for the asserts on lines.
            installer = new SmartPrintingInstaller { AddResult = lines.Add };
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd;
            Environment.SetEnvironmentVariable("PATH", path);
            // Recursive, so package folders and state files go with it.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A missing file reads as "", like an empty one, and the text is trimmed, so a trailing
        /// newline does not matter.
        /// </summary>
        private string State(string file) => File.Exists(Path.Combine(dir, file)) ? File.ReadAllText(Path.Combine(dir, file)).Trim() : "";

        private void SetState(string file, string text) => File.WriteAllText(Path.Combine(dir, file), text);

        /// <summary>
        /// Registry.GetValue gives null when the key or value is missing, so a test sees null if
        /// nothing was written.
        /// </summary>
        private static object Association => Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Print\PSA\Association", "PSA_HPPSA_Smart_Printing14E5", null);

        private void AddPackage(string name, string publisherId, string body)
        {
            string folder = Directory.CreateDirectory(Path.Combine(dir, "Packages", name + "_1.2.0.0_x64__" + publisherId)).FullName;
            File.WriteAllText(Path.Combine(folder, "AppxManifest.xml"), "<Package><Identity Name=\"" + name + "\" Version=\"1.2.0.0\"/>" + body + "</Package>");
        }

        [Fact]
        public void GetInstalledAppsListsTheServedApps()
        {
            AddPackage("AD2F1837.HPPrinterDriver", "pub1", "<DisplayName>Smart</DisplayName><Application Id=\"App\"/>");
            AddPackage("Other.App", "pub2", "<DisplayName>Other</DisplayName><Application Id=\"App\"/>");

            // Only the matching package is listed; Other.App is left out.
            InstalledPSAInfo app = Assert.Single(PowershellHelper.GetInstalledApps());
            Assert.Equal(new[] { "AD2F1837.HPPrinterDriver", "1.2.0.0", "AD2F1837.HPPrinterDriver_pub1", "AD2F1837.HPPrinterDriver_pub1!App", "Smart" },
                new[] { app.Name, app.Version, app.FamilyName, app.Aumid, app.DisplayName });
        }

        [Fact]
        public void GetInstalledAppsIgnoresCaseAndSkipsPackagesWithoutApplication()
        {
            // A lower-case name with an Application lacking Id still counts, while the package
            // without any Application is skipped.
            AddPackage("bd7e993c.hppsacontrol", "pub", "<Application/>");
            AddPackage("AD2F1837.HPPrinterDriver", "pub", "<DisplayName>No app</DisplayName>");

            InstalledPSAInfo app = Assert.Single(PowershellHelper.GetInstalledApps());
            // Without DisplayName the name is shown; without Id the Aumid ends in "!".
            Assert.Equal(new[] { "bd7e993c.hppsacontrol", "bd7e993c.hppsacontrol_pub!" }, new[] { app.DisplayName, app.Aumid });
        }

        [Fact]
        public void InstallSelectedThenUninstallSelectedRemovesWhatItSetUp()
        {
            var selected = new InstalledPSAInfo { FamilyName = "F_pub", Aumid = "F_pub!App" };
            installer.Install(selected);

            // The queue is named after the printer-name the service reports.
            Assert.True(File.Exists(Path.Combine(dir, "IXVEVO PSA", "POTGSvc.exe")));
            // Printers.txt holds one queue per line as name, tab, address.
            Assert.Equal("IXVEVO Smart Printing\t127.0.0.1", State("Printers.txt"));
            Assert.Equal("F_pub", State("LoopbackExempt.txt"));
            Assert.Equal("F_pub!App", Association);

            installer.Uninstall(selected);

            // Uninstall removes both the install folder and the queue line.
            Assert.False(Directory.Exists(Path.Combine(dir, "IXVEVO PSA")));
            Assert.Equal("", State("Printers.txt"));
        }

        [Fact]
        public void InstallWithoutSelectionStillAddsTheQueue()
        {
            // A null selection skips the exemption and association but still adds the queue.
            installer.Install(null);

            Assert.Equal("IXVEVO Smart Printing\t127.0.0.1", State("Printers.txt"));
            Assert.Equal("", State("LoopbackExempt.txt"));
            Assert.Contains("Selected PSA is null so we skipped NetIsolation and App Association", lines);
        }

        [Fact]
        public void InstallByFamilyNameAndAumid()
        {
            Assert.True(installer.Install("G_pub", "G_pub!App"));

            Assert.Equal("IXVEVO Smart Printing\t127.0.0.1", State("Printers.txt"));
            Assert.Equal("G_pub", State("LoopbackExempt.txt"));
            Assert.Equal("G_pub!App", Association);
        }

        [Fact]
        public void ServiceInstallPOGQueueInstallsByFamilyNameAndAumid()
        {
            // Through the service's start, in this process: Mono can fail a process with exit code
            // 1 when it ends while its timer thread starts, and the registry write starts it.
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Main runs in this process with Console.Out captured, so its report can be
                // checked afterwards.
                Assert.Equal(0, global::POTGSvc.Program.Main(new[] { "installPOGQueue", "K_pub", "K_pub!App" }));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Association PSA and SmartPrintingQueue: Success", output.ToString());
            Assert.Equal("IXVEVO Smart Printing\t127.0.0.1", State("Printers.txt"));
            Assert.Equal("K_pub", State("LoopbackExempt.txt"));
        }

        [Fact]
        public void FailedStepsAreReportedAndLaterStepsStillRun()
        {
            // Port 18640 has no service, and PATH without the tool folder leaves
            // CheckNetIsolation.exe unfound.
            Environment.SetEnvironmentVariable("WINDOWS_STANDIN_IPP_PORT", "18640");
            Environment.SetEnvironmentVariable("PATH", path);

            // No printer answers on 18640 and CheckNetIsolation.exe is missing; only the queue step decides the result.
            Assert.False(installer.Install("H_pub", "H_pub!App"));
            Assert.Contains(lines, l => l.StartsWith("Add-Printer:"));
            Assert.Equal("", State("Printers.txt"));
            Assert.Contains(lines, l => l.StartsWith("Exception at RunCommand"));
            // The association is still written although earlier steps failed.
            Assert.Equal("H_pub!App", Association);
        }

        [Fact]
        public void UninstallQueueDeletesOnlyThatQueue()
        {
            // Two queues on the same address; only A's line must go.
            SetState("Printers.txt", "A\t127.0.0.1\nB\t127.0.0.1\n");

            installer.Uninstall("A");

            Assert.Equal("B\t127.0.0.1", State("Printers.txt"));
        }
    }
}
