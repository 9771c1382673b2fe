using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using WebSocketSharp;
using Xunit;

namespace Enterprise.Tests.Host
{
    /// <summary>
    /// The socket plugin loaded once by the host, with port 5555 taken beforehand.
    /// </summary>
    public class SocketPluginFixture : IDisposable
    {
        /// <summary>
        /// Port 5555 is held before the plugin loads, so its server has to fall back to a later
        /// port.
        /// </summary>
        private readonly TcpListener _blocker = new TcpListener(IPAddress.Loopback, 5555);
        private readonly StringWriter _output = new StringWriter();

        public SocketPluginFixture()
        {
            try
            {
                // If another process already holds 5555, Start throws. That is ignored because the
                // port is taken either way.
                _blocker.Start();
            }
            catch (SocketException)
            {
            }

            // The port line is written to the console while loading, so the console is captured
            // here. It is restored in finally so a failed load cannot leave it redirected for
            // other tests.
            var console = Console.Out;
            var loadOutput = new StringWriter();
            Console.SetOut(loadOutput);
            try
            {
                // Command output goes to _output, not the console. Run reads only that writer.
                Host = new PluginHost.Program(_output);
                Host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins.Socket.dll"), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            }
            finally
            {
                Console.SetOut(console);
            }
            LoadOutput = loadOutput.ToString();
        }

        public PluginHost.Program Host { get; }

        public string LoadOutput { get; }

        /// <summary>
        /// If no port line was printed, the group value is empty and int.Parse throws
        /// FormatException.
        /// </summary>
        public int Port => int.Parse(Regex.Match(LoadOutput, @"listening on port (\d+)").Groups[1].Value);

        /// <summary>
        /// Runs the command again until its output holds the expected text or half a minute has passed.
        /// </summary>
        public string Run(string command, string expected = null)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Cleared before each attempt, so only the last run's text is returned and
                // compared.
                _output.GetStringBuilder().Clear();
                Host.Run(command);
                var text = _output.ToString();
                // After 30 seconds the last text is returned anyway, so a missing message fails
                // the assertion instead of hanging. A null expected value means one run.
                if (expected == null || text.Contains(expected) || watch.Elapsed > TimeSpan.FromSeconds(30))
                    return text;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Sends the message as the browser extension does and runs the command while the connection stays open, as
        /// the server drops a message whose connection closes before it is handled.
        /// </summary>
        public string SendAndRun(string message, string command, string expected)
        {
            // The server path is /manic. The socket is disposed only after Run returns, which
            // keeps the connection open while the message is handled.
            using (var socket = new WebSocket("ws://127.0.0.1:" + Port + "/manic"))
            {
                socket.Connect();
                socket.Send(message);
                return Run(command, expected);
            }
        }

        public void Dispose()
        {
            // Releases 5555 once the whole class has run.
            _blocker.Stop();
        }
    }

    /// <summary>
    /// Runs alone: the fixture reads the port from the console, which other tests redirect.
    /// </summary>
    [CollectionDefinition(nameof(SocketPluginTests), DisableParallelization = true)]
    [Collection(nameof(SocketPluginTests))]
    public class SocketPluginTests : IClassFixture<SocketPluginFixture>
    {
        private readonly SocketPluginFixture _plugin;

        public SocketPluginTests(SocketPluginFixture plugin)
        {
            _plugin = plugin;
        }

        [Fact]
        public void RegisterPrintsTheDocumentRetreiverAndStatusProvider()
        {
            var lines = _plugin.Run("register").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new[]
            {
                "service CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.IDocumentRetreiver: Plugins.Socket.SocketDocumentRetreiver",
                "service CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.IApplicationStatusProvider: Plugins.Socket.ChromeApplicationStatusProvider"
            }, lines);
        }

        /// <summary>
        /// With 5555 held, the server takes a later port. The upper bound allows for the following
        /// ports also being in use.
        /// </summary>
        [Fact]
        public void ServerListensOnTheNextPortWhen5555IsTaken()
        {
            Assert.InRange(_plugin.Port, 5556, 5564);
            using (var socket = new WebSocket("ws://127.0.0.1:" + _plugin.Port + "/manic"))
            {
                socket.Connect();
                Assert.Equal(WebSocketState.Open, socket.ReadyState);
            }
        }

        [Fact]
        public void BrowserMessageBecomesTheWebSiteDocument()
        {
            // The process name matches regardless of case (Chrome.exe sent, chrome.exe asked), and
            // the title passed in the command is not used. ApplicationName is the URL's host and
            // Path is the page title.
            Assert.Equal("Plugins.Socket.SocketDocumentRetreiver: ApplicationName=example.com LongName=https://example.com/a/b?q=1 Type=WebSite Path=Example page" + Environment.NewLine,
                _plugin.SendAndRun("{\"ProcessName\":\"Chrome.exe\",\"Title\":\"Example page\",\"Url\":\"https://example.com/a/b?q=1\"}", "document chrome.exe \"any title\"", "q=1"));
            // Documents are kept per browser, so firefox.exe has none.
            Assert.EndsWith(": none" + Environment.NewLine, _plugin.Run("document firefox.exe page"));

            // A message without a Url replaces the earlier page, leaving no document.
            Assert.EndsWith(": none" + Environment.NewLine, _plugin.SendAndRun("{\"ProcessName\":\"chrome.exe\",\"Title\":\"New tab\"}", "document chrome.exe page", "none"));
        }

        [Fact]
        public void PrivateWindowIsIgnored()
        {
            // The fixture is shared, so the second message must bring the status back to Active
            // for later tests.
            Assert.EndsWith(": Ignore" + Environment.NewLine, _plugin.SendAndRun("{\"ProcessName\":\"chrome.exe\",\"Title\":\"t\",\"Url\":\"https://example.com/\",\"IsPrivate\":true}", "status chrome.exe", "Ignore"));
            Assert.EndsWith(": Active" + Environment.NewLine, _plugin.SendAndRun("{\"ProcessName\":\"chrome.exe\",\"Title\":\"t\",\"Url\":\"https://example.com/\",\"IsPrivate\":false}", "status chrome.exe", "Active"));
        }
    }
}
