using System;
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
        private readonly TcpListener _blocker = new TcpListener(IPAddress.Loopback, 5555);
        private readonly StringWriter _output = new StringWriter();

        public SocketPluginFixture()
        {
            try
            {
                _blocker.Start();
            }
            catch (SocketException)
            {
            }

            var console = Console.Out;
            var loadOutput = new StringWriter();
            Console.SetOut(loadOutput);
            try
            {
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

        public int Port => int.Parse(Regex.Match(LoadOutput, @"listening on port (\d+)").Groups[1].Value);

        public string Run(string command, string expected = null)
        {
            for (var attempt = 0; ; attempt++)
            {
                _output.GetStringBuilder().Clear();
                Host.Run(command);
                var text = _output.ToString();
                if (expected == null || text.Contains(expected) || attempt == 50)
                    return text;
                Thread.Sleep(100);
            }
        }

        public void Send(string message)
        {
            using (var socket = new WebSocket("ws://127.0.0.1:" + Port + "/manic"))
            {
                socket.Connect();
                socket.Send(message);
            }
        }

        public void Dispose()
        {
            _blocker.Stop();
        }
    }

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
            _plugin.Send("{\"ProcessName\":\"Chrome.exe\",\"Title\":\"Example page\",\"Url\":\"https://example.com/a/b?q=1\"}");

            Assert.Equal("Plugins.Socket.SocketDocumentRetreiver: ApplicationName=example.com LongName=https://example.com/a/b?q=1 Type=WebSite Path=Example page" + Environment.NewLine,
                _plugin.Run("document chrome.exe \"any title\"", "example.com"));
            Assert.EndsWith(": none" + Environment.NewLine, _plugin.Run("document firefox.exe page"));

            _plugin.Send("{\"ProcessName\":\"chrome.exe\",\"Title\":\"New tab\"}");
            Assert.EndsWith(": none" + Environment.NewLine, _plugin.Run("document chrome.exe page", "none"));
        }

        [Fact]
        public void PrivateWindowIsIgnored()
        {
            _plugin.Send("{\"ProcessName\":\"chrome.exe\",\"Title\":\"t\",\"Url\":\"https://example.com/\",\"IsPrivate\":true}");
            Assert.EndsWith(": Ignore" + Environment.NewLine, _plugin.Run("status chrome.exe", "Ignore"));

            _plugin.Send("{\"ProcessName\":\"chrome.exe\",\"Title\":\"t\",\"Url\":\"https://example.com/\",\"IsPrivate\":false}");
            Assert.EndsWith(": Active" + Environment.NewLine, _plugin.Run("status chrome.exe", "Active"));
        }
    }
}
