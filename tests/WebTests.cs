/*
 * Checks Web's page fetch and percent encoding. A one-shot loopback HTTP server answers one
 * request with a fixed body, and the fetched text must come back decoded with its line breaks
 * dropped; once the server stops, the fetch must give an empty string.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MusicDownloader.Tests
{
    public class WebTests
    {
        [Fact]
        public void GetPageHTMLSourceDecodesGb2312AndJoinsLinesOrGivesEmpty()
        {
            // Port 0 lets the system choose a free port, which is read back to build the URL.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
            // "中文" in GB2312, then two more lines
            byte[] body = { 0xD6, 0xD0, 0xCE, 0xC4, 13, 10, 97, 98, 10, 99 };
            Task.Run(() =>
            {
                using (TcpClient client = server.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader request = new StreamReader(stream);
                    // Drains the request headers up to the blank line before replying.
                    while (!string.IsNullOrEmpty(request.ReadLine())) { }
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            });

            Assert.Equal("中文abc", Web.GetPageHTMLSource(url));
            server.Stop();
            // With the listener stopped the connection fails, so empty is expected.
            Assert.Equal("", Web.GetPageHTMLSource(url));
        }

        [Fact]
        public void EncodePercentEncodesBytesOrGivesEmpty()
        {
            // Every byte is encoded, letters included, as lowercase hex.
            Assert.Equal("%61%62%20%25%7a", Web.Encode("ab %z"));
            Assert.Equal("", Web.Encode(null));
        }
    }
}
