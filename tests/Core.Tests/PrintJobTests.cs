using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using UtilsLib;
using Xunit;
using Path = System.IO.Path;

// The print job state of UtilsLib is static, so no two tests may drive a job at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    public class PrintJobTests
    {
        [Fact]
        public void ProcessPacket_UrfJobGoesOnUntilItsLastPacket()
        {
            byte[] first = Bytes(new byte[] { 0x1F, 0x8B }, "first packet without the end marker");
            byte[] second = Bytes("last0\r\n\r\n");

            Assert.Equal(Bytes(first, second), PrintJob(".urf", first, second));
        }

        [Fact]
        public void ProcessPacket_EachJobEndsByItsOwnMarkerAndLength()
        {
            // A PNG job leaves its end marker, and a URF job its first packet's length, behind.
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x01, 0x02, 0x42, 0x60, 0x82 };
            Assert.Equal(png, PrintJob(".jpeg", png));

            // A Unirast job holding the PNG end marker ends at its own end.
            byte[] unirast = Bytes("UNIRAST\0", new byte[] { 0x42, 0x60, 0x82 }, "page");
            Assert.Equal(unirast, PrintJob(".unknown", Bytes(unirast, "\r\n0\r\n\r\n")));

            byte[] urf = Bytes(new byte[] { 0x1F, 0x8B }, new string('a', 38));
            Assert.Equal(Bytes(urf, "bbbb"), PrintJob(".urf", urf, Bytes("bbbb")));

            // A job of unknown format ends on a packet no longer than its own first one.
            byte[] unknown = Bytes(new string('u', 20));
            byte[] longer = Bytes(new string('v', 30));
            Assert.Equal(Bytes(unknown, longer, "www"), PrintJob(".unknown", unknown, longer, Bytes("www")));
        }

        [Fact]
        public void SaveJobFile_RemovesOnlyTheChunkSizeLines()
        {
            // The data begins inside the first chunk; the next chunk is 0x1A bytes long.
            byte[] start = Bytes(new byte[] { 0x1F, 0x8B }, "ab\r\nFF\r\ncd");
            byte[] chunk = Bytes("image\r\n5\r\nbytes, 26 long!!");
            Assert.Equal(0x1A, chunk.Length);

            Assert.Equal(Bytes(start, chunk), PrintJob(".urf", Bytes(start, "\r\n1A\r\n", chunk, "\r\n0\r\n\r\n")));
        }

        [Fact]
        public void ProcessPacket_ChunkedJpegEndsAtItsLastChunk()
        {
            byte[] start = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10 };
            byte[] chunk = { 0x4A, 0x46, 0x49, 0x46, 0x00, 0x80, 0xC0, 0x00, 0xFF, 0xD9 };

            Assert.Equal(Bytes(start, chunk), PrintJob(".jpeg", Bytes(start, "\r\nA\r\n", chunk, "\r\n0\r\n\r\n")));
        }

        [Fact]
        public void SaveJobFile_SavesAMonochromeJobAsJpeg()
        {
            byte[] jpeg;
            using (var image = new Bitmap(8, 8))
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            PrintJobUtils.IsmonoChrome = true;

            byte[] saved = PrintJob(".jpeg", jpeg);
            using (var image = new Bitmap(new MemoryStream(saved)))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            }
        }

        /// <summary>
        /// Sends the packets of one job as a Print-Job does, checks that only the last one ends
        /// it, and returns the saved job file.
        /// </summary>
        private static byte[] PrintJob(string extension, params byte[][] packets)
        {
            string device = "CoreTests " + Guid.NewGuid().ToString("N");
            PrintJobManager.Jobid = null;
            PrintJobManager.IsPrintHeaderFound = false;
            PrintJobUtils.Dispose();
            PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.JobStatusProcessing;
            foreach (byte[] packet in packets)
            {
                Assert.Equal(PrintJobManager.PrintJobStatus.JobStatusProcessing, PrintJobManager.Jobstatus);
                Assert.True(PrintJobManager.ProcessPacket(packet, device));
            }
            Assert.Equal(PrintJobManager.PrintJobStatus.JobStatusEndDelimiterFound, PrintJobManager.Jobstatus);
            Assert.True(PrintJobManager.SaveJobFile(new byte[] { 0, 0, 0, 1 }, device));

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "/ConnectJetMobile_Jobs/" + device;
            string saved = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();
            byte[] bytes = File.ReadAllBytes(saved);
            Directory.Delete(folder, true);
            Assert.Equal("Job0001" + extension, Path.GetFileName(saved));
            return bytes;
        }

        private static byte[] Bytes(params object[] parts)
        {
            return parts.SelectMany(part => part as byte[] ?? Encoding.GetEncoding("iso-8859-1").GetBytes((string)part)).ToArray();
        }
    }
}
