/*
 * Static helpers that carry out each install step: running system tools as hidden child processes,
 * copying a folder tree, writing the app association to the registry and deleting a print queue.
 * Each helper catches its own exceptions and reports through the optional callback, so callers can
 * go on after a failed step. Command helpers build an argument string from a format constant and
 * hand it to RunCommand, which only starts executables located directly in the system directory.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace IXVEVO.PSA.SmartPrintingInstaller.Utils
{
    internal class Util
    {
        private const string CheckNetIsolation = "CheckNetIsolation.exe";
        /// <summary>
        /// The package name sits between the quotes of -n, which is why callers remove quotes from
        /// it first.
        /// </summary>
        private const string CheckNetIsolation_Params = "LoopbackExempt -a -n=\"{0}\"";
        private const string SmartPrintingQueue = "IXVEVO Smart Printing";
        private const string DefaultHardwareID = "PSA_HPPSA_Smart_Printing14E5";
        private const string RunDLL32 = "rundll32.exe";
        /// <summary>
        /// /dl deletes a local printer and /n names it; the queue name goes inside the quotes.
        /// </summary>
        private const string PrintUI_DeleteCommand = "printui.dll,PrintUIEntry /dl /n\"{0}\"";

        /// <summary>
        /// Starts the process hidden, waits for it, then reports its error text, its normal output
        /// and a closing done line, in that order.
        /// </summary>
        public static void RunCommand(string fileName, string args, Action<string> addResult = null)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    if (addResult != null) addResult.Invoke("Invalid Command!!!");
                    return;
                }

                // Only files directly in the system directory run: with that directory being
                // C:\Windows\System32, "C:\Windows\System32\rundll32.exe" passes, while a file in
                // a subfolder or under Program Files is refused with a message and nothing starts.
                // Case is ignored.
                if (!string.Equals(System.IO.Path.GetDirectoryName(fileName), Environment.SystemDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    if (addResult != null) addResult.Invoke("Folder Path is not system folder");
                    return;
                }

                // Redirecting the output streams requires UseShellExecute to be false; the using
                // block disposes the process object after it exits.
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = fileName;
                    proc.StartInfo.Arguments = args;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    if (addResult != null) addResult.Invoke("Running Command: " + fileName + " " + args);
                    proc.Start();

                    string output = proc.StandardOutput.ReadToEnd();
                    string errorOutput = proc.StandardError.ReadToEnd();

                    proc.WaitForExit();

                    if (!string.IsNullOrEmpty(errorOutput) && addResult != null) addResult.Invoke(errorOutput);
                    if (!string.IsNullOrEmpty(output) && addResult != null) addResult.Invoke(output);

                    if (addResult != null) addResult.Invoke("Running Command ==> Done " );
                }

            }
            catch (Exception ex)
            {
                if (addResult != null) addResult.Invoke("Exception at RunCommand: " + ex.Message);
            }
        }

        public static void RunCheckNetIsolation(string packageFamilyName, Action<string> addResult = null)
        {
            // Quotes are removed so the name cannot close the quoted -n argument early; a null
            // name formats as an empty string, giving -n="".
            string cmdParams = string.Format(CheckNetIsolation_Params, packageFamilyName?.Replace("\"", string.Empty));
            RunCommand(System.IO.Path.Combine(Environment.SystemDirectory, CheckNetIsolation), cmdParams, addResult);
        }

        /// <summary>
        /// Copies the files first, then each subfolder recursively, overwriting existing files.
        /// Each recursive call catches its own exceptions, so a failing subfolder is reported while
        /// the parent carries on and still reports success for its own level; every copied folder
        /// adds one success line.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destDir, Action<string> addResult = null)
        {
            try
            {

                // check directory exist
                if (!System.IO.Directory.Exists(sourceDir))
                {
                    if (addResult != null) addResult.Invoke("Source Directory does not exist!!!");
                    return;
                }

                // Create the destination directory if it doesn't exist
                if (!System.IO.Directory.Exists(destDir))
                {
                    System.IO.Directory.CreateDirectory(destDir);
                }

                // Copy files
                string[] files = System.IO.Directory.GetFiles(sourceDir);
                foreach (string file in files)
                {
                    string fileName = System.IO.Path.GetFileName(file);
                    string destFile = System.IO.Path.Combine(destDir, fileName);
                    System.IO.File.Copy(file, destFile, true);
                }

                // Copy subdirectories
                string[] subDirs = System.IO.Directory.GetDirectories(sourceDir);
                foreach (string subDir in subDirs)
                {
                    string subDirName = System.IO.Path.GetFileName(subDir);
                    string destSubDir = System.IO.Path.Combine(destDir, subDirName);
                    CopyDirectory(subDir, destSubDir, addResult);
                }

                if (addResult != null) addResult.Invoke("Copy Service files to " + destDir + ": Success");

            }
            catch (Exception ex)
            {
                if (addResult != null) addResult.Invoke("Exception at CopyDirectory: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns a fixed constant; the callback is not used.
        /// </summary>
        public static string GetHardwareID(Action<string> addResult = null)
        {
            return DefaultHardwareID;
        }

        /// <summary>
        /// Also a fixed constant, used as the queue name by the parameterless DeletePrinterQueue.
        /// </summary>
        public static string GetPSASmartPrintingQueueName(Action<string> addResult = null)
        {
            return SmartPrintingQueue;
        }

        /// <summary>
        /// Writes a string value named by the hardware ID whose data is the AUMID;
        /// Registry.SetValue creates the key if it is missing and replaces an existing value of the
        /// same name. Writing under HKEY_LOCAL_MACHINE usually needs administrator rights, and a
        /// refusal is reported rather than thrown.
        /// </summary>
        public static void AssociationPSAandSmartPrintingQueue(string hardwareID, string packageAumid, Action<string> addResult = null)
        {
            try
            {
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Print\PSA\Association", hardwareID, packageAumid, RegistryValueKind.String);

                if (addResult != null) addResult.Invoke("Association PSA and SmartPrintingQueue: Success");
            }
            catch (Exception ex)
            {
                if (addResult != null) addResult.Invoke("Exception at Association PSA and SmartPrintingQueue: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the queue named by the fixed constant, through rundll32 calling printui.
        /// </summary>
        public static void DeletePrinterQueue(Action<string> addResult = null)
        {
            string cmdParams = string.Format(PrintUI_DeleteCommand, GetPSASmartPrintingQueueName(addResult));
            RunCommand(System.IO.Path.Combine(Environment.SystemDirectory, RunDLL32), cmdParams, addResult);
        }

        public static void DeletePrinterQueue(string QueueName, Action<string> addResult = null)
        {
            // Here the name comes from the caller, so its quotes are removed to keep it inside
            // /n"...".
            string cmdParams = string.Format(PrintUI_DeleteCommand, QueueName?.Replace("\"", string.Empty));
            RunCommand(System.IO.Path.Combine(Environment.SystemDirectory, RunDLL32), cmdParams, addResult);
        }
    }

}
