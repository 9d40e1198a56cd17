/*
 * Installs and removes a local print setup as a fixed sequence of steps, reporting each step as
 * text through AddResult rather than throwing. The full Install copies the Service folder beside
 * the running assembly into a folder under Program Files and passes the service executable there
 * to Util.RunCommand with "install". It then adds the print queue through
 * PowershellHelper.InstallLocalHost and, when a package is given, adds the loopback exemption and
 * the registry association. The string overload of Install skips the copy and service step, and
 * Uninstall either reverses the full path or deletes one named queue.
 */
using System;
using System.IO;
using System.Reflection;

using IXVEVO.PSA.SmartPrintingInstaller.Utils;


namespace IXVEVO.PSA.SmartPrintingInstaller
{
    public delegate void AddResultEventHandler(string result);

    public class SmartPrintingInstaller
    {
        private const string serviceFile = "POTGSvc.exe";
        private const string serviceInstallArgs = "install";
        private const string serviceDeleteArgs = "delete";
        private const string serviceDestDir = "IXVEVO PSA"; // Specify the destination directory
        private const string serviceSrcDir = "Service"; // Specify the source directory

        /// <summary>
        /// All progress and errors go only through this callback; when it is null every message is
        /// dropped.
        /// </summary>
        public Action<string> AddResult { get; set; }
        
        public void Install(InstalledPSAInfo selectedPSAInfo)
        {
            // Helpers catch their own failures and the sequence continues; only an exception they
            // don't catch, such as a failed path lookup here, reaches the catch below and skips
            // every remaining step.
            try
            {
                
                // Copy the service files to a specific folder
                string sourceDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), serviceSrcDir);
                //destination directory
                string destinationDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), serviceDestDir); 

                Util.CopyDirectory(sourceDirectory, destinationDirectory, AddResult);

               
                // Run POTGSVC with install
                string fileToRun = Path.Combine(destinationDirectory, serviceFile);
                Util.RunCommand(fileToRun, serviceInstallArgs, AddResult);

                // install print queue to localhost
                AddResult?.Invoke("Install Queue");
                PowershellHelper.InstallLocalHost(AddResult);

                // Without a package the queue is still added, but the exemption and the
                // association are both skipped.
                if (selectedPSAInfo != null)
                {
                    Util.RunCheckNetIsolation(selectedPSAInfo.FamilyName, AddResult);
                    // GetHardwareID returns a fixed constant, so every association uses the same
                    // registry value name whatever the package.
                    string hardwareID = Util.GetHardwareID(AddResult);
                    string appID = selectedPSAInfo.Aumid;

                    if (!string.IsNullOrEmpty(hardwareID) && !string.IsNullOrEmpty(appID))
                    {
                        Util.AssociationPSAandSmartPrintingQueue(hardwareID, appID, AddResult);
                    }
                    else
                    {
                        AddResult?.Invoke("HardwareID or AppID is null so we skipped App Association");
                    }
                }
                else
                {
                    AddResult?.Invoke("Selected PSA is null so we skipped NetIsolation and App Association");
                }
            }
            catch (Exception ex)
            {
                AddResult?.Invoke("Exception at Install: " + ex.Message);
            }
        }

        /// <summary>
        /// No files are copied and no service command runs here. The result comes only from
        /// InstallLocalHost, so a failed exemption or association below does not change it.
        /// </summary>
        public bool Install(string PackageFamilyName, string PackageAmuID)
        {
            bool result = false;
            try
            {

                result = PowershellHelper.InstallLocalHost(AddResult);

                // Each input is checked separately: an empty family name skips only the exemption,
                // and an empty AUMID skips only the association.
                if (!string.IsNullOrEmpty(PackageFamilyName))
                {
                    Util.RunCheckNetIsolation(PackageFamilyName, AddResult);
                }

                if (!string.IsNullOrEmpty(PackageAmuID))
                { 
                    string hardwareID = Util.GetHardwareID(AddResult);
                    string appID = PackageAmuID;

                    if (!string.IsNullOrEmpty(hardwareID) && !string.IsNullOrEmpty(appID))
                    {
                        Util.AssociationPSAandSmartPrintingQueue(hardwareID, appID, AddResult);
                    }
                }
                
            }
            catch (Exception ex)
            {
                AddResult?.Invoke("Exception at Install: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// The service executable gets "delete" while it still exists, then the folder is removed,
        /// and the queue is deleted last; the inner try lets queue deletion run even when folder
        /// removal fails.
        /// </summary>
        public void Uninstall(InstalledPSAInfo selectedPSAInfo)
        {
            try
            {
                //destination directory
                string destinationDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), serviceDestDir);

                string fileToRun = Path.Combine(destinationDirectory, serviceFile);

                Util.RunCommand(fileToRun, serviceDeleteArgs, AddResult);

                // delete folder
                try
                {
                    System.IO.Directory.Delete(destinationDirectory, true);
                    AddResult?.Invoke("Remove Folder: Success");
                }
                catch (Exception ex)
                {
                    AddResult?.Invoke("Exception at Remove Folder: " + ex.Message);
                }

                // delete print queue
                Util.DeletePrinterQueue(AddResult);
            }
            catch (Exception ex)
            {
                AddResult?.Invoke("Exception at Uninstall: " + ex.Message);
            }
        }

        /// <summary>
        /// Touches no files or service; Util strips quotes from the name before it reaches the
        /// command line.
        /// </summary>
        public void Uninstall(string QueueName)
        {
            try
            {
                // delete print queue
                Util.DeletePrinterQueue(QueueName, AddResult);
            }
            catch (Exception ex)
            {
                AddResult?.Invoke("Exception at Uninstall: " + ex.Message);
            }
        }
    }
}
