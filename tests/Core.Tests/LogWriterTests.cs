/*
 * Checks two things in the logging library: that LogWriter moves a log file in the temp folder to
 * a name with a suffix once a write brings it to the size limit, and that Settings falls back to
 * 10 MB when FilesizeInMB cannot be read as a number. The rotation tests call the shared LogWriter
 * and Settings singletons directly. The settings test loads a crafted Log_Settings.xml in a second
 * application domain and reads the results back through domain data.
 */
using System;
using System.IO;
using LogUtilLib;
using Xunit;
using Path = System.IO.Path;

namespace Core.Tests
{
    /// <summary>
    /// Log file rotation and the size limit read from Log_Settings.xml (FilesizeInMB absent, so 10 MB).
    /// </summary>
    public class LogWriterTests
    {
        /// <summary>
        /// A fresh suffix keeps this test's files from matching the file patterns of other runs or
        /// tests.
        /// </summary>
        private readonly string name = "LogWriterTests" + Guid.NewGuid().ToString("N");

        [Fact]
        public void Write_RenamesTheFileToATimestampedNameOnceItReachesTheSizeLimit()
        {
            // A write of exactly FileSize characters is enough to reach the limit, so the whole
            // file is moved.
            LogWriter.Instance.Write(new string('x', (int)Settings.Instance.FileSize), name + ".log");

            // Rotated files keep the log name followed by an underscore and a suffix, so this
            // pattern matches only the moved file.
            string[] rotated = Directory.GetFiles(Path.GetTempPath(), name + "_*.log");
            Assert.Single(rotated);
            Assert.Equal(Settings.Instance.FileSize, new FileInfo(rotated[0]).Length);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), name + ".log")));
            File.Delete(rotated[0]);
        }

        [Fact]
        public void Write_KeepsAFileOfAFewKilobytesUnderItsOwnName()
        {
            string file = Path.Combine(Path.GetTempPath(), name + ".log");
            LogWriter.Instance.Write(new string('x', 100 * 1024), name + ".log");

            Assert.Equal(100 * 1024, new FileInfo(file).Length);
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), name + "_*.log"));
            File.Delete(file);
        }

        /// <summary>
        /// Settings are read once per application domain from the current directory, so a bad file is
        /// read in a new domain; this domain's settings are loaded first so that they keep the test's file.
        /// </summary>
        [Theory]
        [InlineData("ten")]
        [InlineData("99999999999")]
        public void Settings_KeepsTheDefaultSizeWhenFilesizeInMBIsNotAUsableNumber(string size)
        {
            Assert.True(Settings.Instance.IsEnabled);
            string folder = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Log_Settings.xml"), "<LogSettings><POTGSVC><IsEnabled>true</IsEnabled>"
                + "<LogFileDetails><FileName>x.log</FileName><FilesizeInMB>" + size + "</FilesizeInMB></LogFileDetails></POTGSVC></LogSettings>");
            string current = Environment.CurrentDirectory;
            // The new domain reuses this domain's setup, so it can load the same test and library
            // assemblies.
            AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Environment.CurrentDirectory = folder;
                domain.DoCallBack(ReadSettings);
                Assert.Equal(true, domain.GetData("IsEnabled"));
                // "ten" does not parse, and 99999999999 is larger than int.MaxValue (2147483647),
                // so both values leave the default of 10.
                Assert.Equal(10, domain.GetData("FileSizeInMB"));
            }
            finally
            {
                // The directory is restored before cleanup so that later tests read settings from
                // their usual place.
                Environment.CurrentDirectory = current;
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static void ReadSettings()
        {
            AppDomain.CurrentDomain.SetData("IsEnabled", Settings.Instance.IsEnabled);
            AppDomain.CurrentDomain.SetData("FileSizeInMB", Settings.Instance.FileSizeInMB);
        }
    }
}
