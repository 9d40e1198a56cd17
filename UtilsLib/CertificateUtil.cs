/*
 * Makes sure a Windows HTTP.sys endpoint has an SSL certificate bound to it, driving netsh and a
 * bundled makecert tool as child processes. ConfigureCertificateForEndpoint reuses or creates a
 * machine-issued certificate, then checks the endpoint's binding and rebinds when the thumbprint
 * differs. InstallCertFromHPIPSC does this for a supplied certificate after removing any existing
 * binding. Every child process goes through ExecuteProcess, which throws on a nonzero exit code;
 * LocalMachine stores and binding changes need administrator rights.
 */
using LogUtilLib;
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Res=UtilsLib.Properties;
using System.IO;

namespace UtilsLib
{
    public static class CertificateUtil
    {
        public static void ConfigureCertificateForEndpoint(IPEndPoint endpoint)
        {
            // The certificate lookup or creation must finish first, since the binding check needs
            // its thumbprint.
            VerifyCertBoundToEndpoint(VerifyCertificateInstalled(), endpoint);
        }

        /// <summary>
        /// Returns false, and logs the error, when adding the certificate or binding it fails.
        /// </summary>
        public static bool InstallCertFromHPIPSC(IPEndPoint endpoint, X509Certificate2 cert)
        {
            ILog log = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
            try
            {
                // Removing any existing binding first lets the add below start from an unbound
                // endpoint.
                RemoveCertificateBindingForEndpoint(endpoint);

                string filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cerCert.cer");

                //Add the certificate to the machine Root and Personal stores.
                AddCertToStore(cert);
                BindCertToEndpoint(cert, endpoint);
                VerifyCertBoundToEndpoint(cert, endpoint);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to install and bind the certificate:'{0}'", ex.Message));
                return false;
            }
        }

        private static void AddCertToStore(X509Certificate2 cert)
        {
            var rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            // OpenExistingOnly makes Open throw if the store does not exist; Root makes the
            // certificate trusted, and My holds it for the binding.
            rootStore.Open(OpenFlags.ReadWrite | OpenFlags.MaxAllowed | OpenFlags.OpenExistingOnly);
            rootStore.Add(cert);
            rootStore.Close();

            var myStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            myStore.Open(OpenFlags.ReadWrite | OpenFlags.MaxAllowed | OpenFlags.OpenExistingOnly);
            myStore.Add(cert);
            myStore.Close();

        }

        // deletes temp cert file if file exists.
        private static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public static string GetFilePath()
        {
            // Walks from the current directory up to the drive root looking for an SSLLib folder;
            // from X:\a\b it checks X:\a\b\SSLLib, X:\a\SSLLib and X:\SSLLib. At the root,
            // GetDirectoryName returns null and ends the loop, and the fallback path is returned
            // whether or not it exists.
            var dir = System.IO.Path.GetFullPath(".");
            do
            {
                var certsPath = System.IO.Path.Combine(dir, "SSLLib");
                if (Directory.Exists(certsPath))
                {
                    return certsPath;
                }

                dir = System.IO.Path.GetDirectoryName(dir);
            } while (!String.IsNullOrEmpty(dir));
            return System.IO.Path.GetFullPath(@"SSLLib");
        }

        public static void RemoveCertificateBindingForEndpoint(IPEndPoint endpoint)
        {
            // Unlike GetSSLCert, a netsh failure here throws; the endpoint's text is searched for
            // anywhere in the full listing.
            var sslText = ExecuteProcess("netsh", "http show sslcert", null);

            if (sslText.Contains(endpoint.ToString()))
            {
                DeleteCertBinding(endpoint);
            }
        }

        // sets the requested command to get ssl cert info
        private static string GetSSLCert(string commandParam)
        {
            var sslText = string.Empty;
            try
            {
                // Failures are swallowed and yield an empty string, which
                // VerifyCertBoundToEndpoint treats as no binding.
                sslText = ExecuteProcess("netsh", commandParam, null);
            }
            catch (Exception)
            {
            }
            return sslText;
        }

        private static void VerifyCertBoundToEndpoint(X509Certificate2 cert, IPEndPoint endpoint)
        {
            // The netsh output is split into lines; the line after the IP:port entry is expected
            // to carry the certificate hash.
            var allLines = GetSSLCert("http show sslcert ipport=" + endpoint.ToString())
                .Split('\n');
            for (var i = 0; i < allLines.Length; i++)
            {
                // Both sides are lower-cased so letter case cannot cause a mismatch; a different
                // hash deletes the binding and falls through to bind the given certificate.
                if (Regex.IsMatch(allLines[i], string.Format("IP:port.*{0}", endpoint)))
                {
                    // get the thumb
                    if (allLines[i + 1].ToLowerInvariant().Contains(cert.Thumbprint.ToLowerInvariant()))
                    {
                        return;
                    }
                    else
                    {
                        DeleteCertBinding(endpoint);
                        break;
                    }
                }
            }
            BindCertToEndpoint(cert, endpoint);
        }

        private static void BindCertToEndpoint(X509Certificate2 cert, IPEndPoint endpoint)
        {
            // The doubled braces emit literal braces, so a fresh GUID is passed as appid={guid} on
            // each bind.
            ExecuteProcess(
                "netsh",
                string.Format("http add sslcert ipport={0} certhash={1} appid={{{2}}}",
                                endpoint, cert.Thumbprint, Guid.NewGuid()),
                "SSL Certificate successfully added");
        }

        private static void DeleteCertBinding(IPEndPoint endpoint)
        {
            ExecuteProcess("netsh", "http delete sslcert ipport=" + endpoint, "SSL Certificate successfully deleted");
        }

        private static string ExecuteProcess(string filename, string args, string successfulResult = null)
        {
            var start = new ProcessStartInfo(filename, args);
            // Output is redirected so it can be captured; standard error is also read
            // asynchronously, but its text is discarded.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.Verb = "runas"; //run with admin privileges.

            using (var proc = Process.Start(start))
            {

                var result = new StringBuilder();

                proc.OutputDataReceived += (notUsed, eventArgs) => result.AppendLine(eventArgs.Data);
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                // The parameterless WaitForExit also waits for the asynchronous output reads to
                // finish, so result is complete afterwards.
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                {
                    // A nonzero exit code becomes an exception carrying the captured output.
                    throw new Exception(string.Format("Bad return code: {0}{1}Output: {2}", proc.ExitCode, Environment.NewLine, result.ToString()));
                }
                return result.ToString();
            }
        }

        private static X509Certificate2 VerifyCertificateInstalled()
        {
            var cert = GetFirstCert();

            if (cert == null)
            {
                cert = InstallCert();
            }
            return cert;
        }

        private static X509Certificate2 InstallCert()
        {
            var makeCertPath = CreateMakeCert();
            // The order matters: makecert is written out first, the root authority is created with
            // it, and the server certificate is then issued from that authority.
            var caName = CreateCertAuthority(makeCertPath);
            var certPath = CreateCert(makeCertPath, caName);

            // The certificate is loaded from the .cer file, and its thumbprint is what the binding
            // uses.
            return new X509Certificate2(certPath);
        }

        private static string CreateCert(string makeCertPath, string caName)
        {
            // The server certificate is saved beside the tool in the temp folder, replacing any
            // earlier file.
            var saveLocation = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(makeCertPath), "MyAdHocCert.cer");
            if (File.Exists(saveLocation))
            {
                File.Delete(saveLocation);
            }
            // The issuer is the machine-named authority, which GetFirstCert later matches on; the
            // certificate goes to LocalMachine My with an exportable private key.
            ExecuteProcess(
                makeCertPath,
                String.Format(
                    @"-sk server -sky exchange -pe -n CN={0} -ir LocalMachine -is Root -ic ""{1}"" -sr LocalMachine -ss My ""{2}""",
                    Environment.MachineName, caName, saveLocation),
                "Succeeded");
            return saveLocation;
        }

        private static string CreateMakeCert()
        {
         
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "certmgr.exe");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            // The tool is rewritten from embedded resource bytes on each call.
            File.WriteAllBytes(path, Res.Resources.makecert);
            return path;
        }

        private static string CreateCertAuthority(string makeCertPath)
        {
            var saveLocation = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(makeCertPath), "MyCA.cer");
            if (File.Exists(saveLocation))
            {
                File.Delete(saveLocation);
            }
            // The -r option makes the authority self-signed, and it is stored in LocalMachine
            // Root.
            ExecuteProcess(
                makeCertPath,
                String.Format(@"-sk RootCA -sky signature -pe -n CN={0} -r -sr LocalMachine -ss Root ""{1}""",
                                Environment.MachineName, saveLocation),
                "Succeeded");
            return saveLocation;
        }

        private static X509Certificate2 GetFirstCert()
        {
            ILog log = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            var certs = store.Certificates.GetEnumerator();
            while (certs.MoveNext())
            {
                
                // The first certificate with a private key whose issuer text contains the machine
                // name, compared case-sensitively, is returned; the method returns null when none
                // matches.
                if (certs.Current.HasPrivateKey && certs.Current.Issuer.Contains(Environment.MachineName))
                {
                    log.Debug("Found cert: " + certs.Current.Subject);
                    return certs.Current;
                }
            }
            log.Debug("No cert found.");
            return null;
        }
    }
}
