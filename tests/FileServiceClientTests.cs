/*
 * Integration tests that start the FileService assembly's entry point inside this process and
 * build a FileServiceClient from the binding and address in App.config. They check an
 * upload-then-download round trip and a download of an unknown name. The static constructor runs
 * once before any test and waits until port 8000 accepts connections; each test instance then
 * builds its own client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using WPFapp.FileService;
using Xunit;

namespace WPFapp.Tests
{
    public class FileServiceClientTests
    {
        private readonly FileServiceClient client;

        static FileServiceClientTests()
        {
            // The file service's stand-in runs in this process until the port answers.
            Task.Run(() => Assembly.Load("FileService").EntryPoint.Invoke(null, new object[] { new string[0] }));
            // Polls up to 100 times, 100 ms apart (about ten seconds); if the port never opens the
            // loop just ends, and the tests then call an endpoint that is not listening.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A completed connect shows the server is listening; the probe connection is
                    // disposed at once and the wait ends.
                    using (TcpClient tcp = new TcpClient("localhost", 8000))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public FileServiceClientTests()
        {
            // The binding and address that the window reads from src/App.config.
            XDocument config = XDocument.Load("App.config");
            // Single throws unless App.config has exactly one binding and one endpoint element, so
            // adding a second one breaks every test.
            XElement binding = config.Descendants("binding").Single();
            BasicHttpBinding basicHttpBinding = new BasicHttpBinding
            {
                TransferMode = (TransferMode)Enum.Parse(typeof(TransferMode), binding.Attribute("transferMode").Value),
                MaxReceivedMessageSize = long.Parse(binding.Attribute("maxReceivedMessageSize").Value)
            };
            EndpointAddress address = new EndpointAddress(config.Descendants("endpoint").Single().Attribute("address").Value);
            client = new FileServiceClient(basicHttpBinding, address);
        }

        [Fact]
        public void UploadedFileDownloadsByteForByte()
        {
            byte[] content = new byte[200000];
            // Seed 1 gives the same bytes every run, so any failure repeats.
            new Random(1).NextBytes(content);
            // A non-ASCII name checks that the name survives the header and still works as the
            // download key.
            string fileName = "上传测试.bin";
            string filePath = Path.Combine(Path.GetTempPath(), fileName);
            File.WriteAllBytes(filePath, content);

            using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                string msg;
                // msg is the assertion's user message, so a failed upload shows the service's
                // reason.
                Assert.True(client.UpLoadFile(Path.GetFileName(filePath), fileStream.Length, fileStream, out msg), msg);
            }

            bool rs;
            string message;
            Stream receiveFileStream;
            long fileLength = client.DownLoadFile(fileName, out rs, out message, out receiveFileStream);
            MemoryStream received = new MemoryStream();
            // The body stream is copied out in full so it can be compared byte for byte with the
            // uploaded array.
            receiveFileStream.CopyTo(received);

            Assert.True(rs);
            Assert.Equal(content.Length, fileLength);
            Assert.Equal(content, received.ToArray());
        }

        [Fact]
        public void NameNeverUploadedFails()
        {
            bool rs;
            string msg;
            Stream receiveFileStream;
            // For a missing file the test expects IsSuccess false, a size of 0 and some non-empty
            // message, without depending on the message text.
            long fileLength = client.DownLoadFile("从未上传.txt", out rs, out msg, out receiveFileStream);

            Assert.False(rs);
            Assert.Equal(0, fileLength);
            Assert.False(string.IsNullOrEmpty(msg));
        }
    }
}
