/*
 * Installs, starts and removes a Windows service whose folders, executable, install argument and
 * name come from abstract properties supplied by a subclass. CopyAndInstallService runs three
 * steps in order: copy the service folder from the app package into Program Files, run the copied
 * executable with the install argument, then start the service if it is not running. Commands
 * launch the copied executable under Program Files, so copying must happen before InstallService
 * or UninstallService can work. Most methods catch every exception and report failure as false or
 * not at all.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal abstract class ServiceManagerBase
    {
        /// <summary>
        /// These folder paths are relative: the destination is combined with Program Files and the
        /// source with the package's installed location.
        /// </summary>
        protected abstract string DestinationServiceFolder { get; }
        protected abstract string ExecutableName { get; }
        protected abstract string InstallCommandParameter { get; }
        protected abstract string ServiceName { get; }
        protected abstract string SourceServiceFolder { get; }

        /// <summary>
        /// An exception from any step ends the sequence and is not reported to the caller;
        /// bCopySubFolder decides whether subfolders of the source are copied too.
        /// </summary>
        internal void CopyAndInstallService(bool bCopySubFolder = false)
        {
            try
            {
                CopyExecutable(bCopySubFolder);
                InstallService();
                StartServiceIfNotRunning();
            }
            catch (Exception)
            {
 
            }
        }

        /// <summary>
        /// Returns true only when a service named ServiceName is registered and ends up running; a
        /// missing service is not installed here.
        /// </summary>
        internal bool EnsureServiceIsRunning()
        {
            try
            {
                bool bRet = ServiceExists(ServiceName);
                if (bRet)
                {
                    bRet = StartServiceIfNotRunning();
                }

                return bRet;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        internal void UninstallService()
        {
            try
            {
                // The argument is fixed here rather than taken from a subclass property, and the
                // result of ExecuteCommand is ignored.
                ExecuteCommand("-remove");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs the copied executable from Program Files with the given arguments, hidden and with
        /// output redirected, and waits for it to exit. True means the process started and exited;
        /// its exit code and output are not examined, so a failing command still returns true.
        /// </summary>
        protected bool ExecuteCommand(string arguments)
        {
            bool bRet = false;

            try
            {
                // Path to the service executable
                string serviceDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), DestinationServiceFolder);
                string executablePath = Path.Combine(serviceDirectory, ExecutableName);

                // Prepare the process start info
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = executablePath,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // Start the process
                using (Process process = Process.Start(processStartInfo))
                {
                    // The redirected output is drained so that a full pipe cannot block the child.
                    process.StandardOutput.ReadToEnd();

                    // Wait for the process to finish
                    process.WaitForExit();

                    bRet = true;
                }
            }
            catch (Exception)
            {

            }

            return bRet;
        }

        protected bool InstallService()
        {
            // ExecuteCommand catches its own exceptions, so its result replaces this initial true.
            bool bRet = true;

            try
            {
                bRet = ExecuteCommand(InstallCommandParameter);
            }
            catch (Exception)
            {

            }
            return bRet;
        }

        // Method to re-launch the current process as an administrator
        protected bool RunProcessAsAdmin()
        {
            // Starts this same executable with the copyandinstall argument through the shell's
            // runas verb, which asks for elevation, and blocks until it exits. Returns false if
            // the start fails, for example when the elevation prompt is declined.
            bool bRet = false;

            try
            {
                var processInfo = new ProcessStartInfo
                {
                    FileName = Process.GetCurrentProcess().MainModule.FileName,
                    Arguments = "copyandinstall", // Pass the argument for the elevated process
                    UseShellExecute = true,
                    Verb = "runas" // Request admin privileges
                };

                using (Process process = Process.Start(processInfo))
                {
                    process.WaitForExit();
                    bRet = true;
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }

        /// <summary>
        /// Scans every installed service, matching the name without regard to case.
        /// </summary>
        protected bool ServiceExists(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController service in services)
            {
                if (service.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the service if needed and waits up to 30 seconds for Running; a timeout or any
        /// other controller error, including a service that does not exist, yields false.
        /// </summary>
        protected bool StartServiceIfNotRunning()
        {
            try
            {
                using (var serviceController = new ServiceController(ServiceName))
                {
                    if (serviceController.Status != ServiceControllerStatus.Running)
                    {
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    return serviceController.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            try
            {
                // Get the subdirectories for copying
                DirectoryInfo dir = new DirectoryInfo(sourceDir);

                // A missing source throws here, but the catch below absorbs it, so the copy does
                // nothing and the caller is not told.
                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);
                }

                DirectoryInfo[] dirs = dir.GetDirectories();

                // Create the destination directory if it doesn't exist
                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                // Copy all files from the source directory to the destination directory
                foreach (FileInfo file in dir.GetFiles())
                {
                    string targetFilePath = Path.Combine(destinationDir, file.Name);
                    // Existing files in the destination are overwritten; files already there but
                    // absent from the source are left alone.
                    file.CopyTo(targetFilePath, true); // Overwrite if file already exists
                }

                // If recursive is true, copy subdirectories
                if (recursive)
                {
                    foreach (DirectoryInfo subDir in dirs)
                    {
                        string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        // Each level copies its own files before descending, so an error in a
                        // subfolder leaves earlier files already copied.
                        CopyDirectory(subDir.FullName, newDestinationDir, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CopyExecutable(bool bCopySubFolder = false)
        {
            try
            {
                // Source is the service folder inside the installed app package; destination is
                // the matching folder under Program Files, which ExecuteCommand later runs from.
                string sourceServiceDirectory = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, SourceServiceFolder);
                string destinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), DestinationServiceFolder);

                CopyDirectory(sourceServiceDirectory, destinationPath, bCopySubFolder);
            }
            catch (Exception)
            {
            }
        }
    }
}
