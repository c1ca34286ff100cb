/*
 * These tests run the HtmlToWord program's entry point by reflection with a source, an output path
 * and a mode, then check the returned code and the bytes written. Each test instance gets its own
 * temporary directory, where pages are written and outputs are read back. Mode "1" must give a
 * file starting with "%PDF", and mode "2" a file with the header the test expects of a .doc file.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace HtmlToWord.Tests
{
    public class ProgramTests
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        private static int Run(params string[] args)
        {
            // The args array is passed as the entry point's single parameter, and its result is
            // cast to int so the tests can assert on the exit code.
            return (int)Assembly.Load("HtmlToWord").EntryPoint.Invoke(null, new object[] { args });
        }

        private string Page(string html)
        {
            string path = Path.Combine(dir, "page.html");
            File.WriteAllText(path, html);
            return path;
        }

        private string Output(string name)
        {
            // Latin1 maps each byte to one char, so binary headers can be compared as strings.
            return Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(dir, name)));
        }

        [Fact]
        public void LocalFileInMode1IsSavedAsPdf()
        {
            Assert.Equal(0, Run(Page("<h1>Local page</h1>"), Path.Combine(dir, "out.pdf"), "1"));
            Assert.StartsWith("%PDF", Output("out.pdf"));
        }

        [Fact]
        public void PageFromAddressInMode1IsSavedAsPdf()
        {
            // Port 0 lets the system choose a free port, which is read and released so
            // HttpListener can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            // Serves exactly one request in the background, and GetContext blocks until the
            // program fetches the address.
            Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<h1>Served page</h1>"));
                context.Response.Close();
            });
            Assert.Equal(0, Run(address, Path.Combine(dir, "web.pdf"), "1"));
            Assert.StartsWith("%PDF", Output("web.pdf"));
        }

        [Fact]
        public void LocalFileInMode2IsSavedAsDocWithAbsoluteImagePath()
        {
            string page = Page("<p>Word text</p><img src=\"http://localhost:1/r.png\"><img data-src=\"pics/a.png\"><iframe src=\"x.html\"></iframe>");
            // The relative page and output names resolve against this directory, so the data-src
            // path is expected to come back absolute under it.
            Directory.SetCurrentDirectory(dir);
            Assert.Equal(0, Run(Path.GetFileName(page), "out.doc", "2"));
            // Removing NUL bytes lets text stored as two-byte characters be found by Contains.
            string doc = Output("out.doc").Replace("\0", "");
            Assert.StartsWith("\xD0\xCF\x11\xE0", doc);
            Assert.Contains("Word text", doc);
            Assert.Contains(dir + "/pics/a.png", doc);
            Assert.Contains("\"http://localhost:1/r.png", doc);
        }

        [Fact]
        public void WrongArgumentsAndFailuresReturnCodes()
        {
            // Two arguments instead of three give -1, while a missing source file gives -2.
            Assert.Equal(-1, Run("a", "b"));
            Assert.Equal(-2, Run(Path.Combine(dir, "missing.html"), Path.Combine(dir, "x.pdf"), "1"));
        }
    }
}
