/*
 * Runs a local WebSocket endpoint that browsers push page reports to, and answers lookups by
 * process name from those reports. Each JSON message on the /manic path is deserialized and stored
 * in a shared static cache keyed by lowercased process name, replacing the earlier entry for that
 * process. GetDocument and IsPrivate read that cache and accept only entries younger than sixty
 * minutes. The constructor tries to start the server at once, and a five-second timer retries the
 * start while no server is running.
 */
using System;
using System.Collections.Concurrent;
using System.Timers;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using WebSocketSharp;
using WebSocketSharp.Server;
using System.Net.Sockets;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.DocumentTracking;
using Finkit.ManicTime.Shared.Helpers;
using Newtonsoft.Json;

namespace Plugins.Socket
{
    public class DocumentSocketServer
    {
        /// <summary>
        /// Shared by all instances and by the static lookups; keys are lowercased process names.
        /// </summary>
        private static ConcurrentDictionary<string, BrowserMessageContainer> _documentCache;
        private int _port;
        private WebSocketServer _websocketServer;

        public static ConcurrentDictionary<string, BrowserMessageContainer> DocumentCache
        {
            get { return _documentCache; }
            private set { _documentCache = value; }
        }

        public DocumentSocketServer()
        {
            // Base port; StartWebSocket tries 5555 through 5564.
            _port = 5555;
            DocumentCache = new ConcurrentDictionary<string, BrowserMessageContainer>();

            StartWebSocket();

            var reconnectTimer = new Timer();
            reconnectTimer.AutoReset = true;
            reconnectTimer.Interval = TimeSpan.FromSeconds(5).TotalMilliseconds;
            reconnectTimer.Elapsed += (sender, e) =>
            {
                StartWebSocket();
            };
            reconnectTimer.Start();
        }

        public static DocumentInfo GetDocument(string processName)
        {
            // Lowercasing matches the key form written by DocumentExtension.OnMessage.
            var messageContainer = DocumentCache.GetValueOrDefault(processName.ToLower());

            // A fresh entry without a URL yields null, just like a missing or stale entry.
            if (messageContainer != null &&
                messageContainer.BrowserMessage.Url != null &&
                messageContainer.IsValid)
            {
                var uri = new Uri(messageContainer.BrowserMessage.Url);
                return new DocumentInfo
                {
                    ApplicationName = uri.Host,
                    LongName = uri.ToString(),
                    Type = DocumentTypes.WebSite,
                    Path = messageContainer.BrowserMessage.Title
                };
            }
            return null;
        }

        public static bool IsPrivate(string processName)
        {
            var messageContainer = DocumentCache.GetValueOrDefault(processName.ToLower());

            if (messageContainer != null && messageContainer.IsValid)
            {
                var isPrivate = messageContainer.BrowserMessage.IsPrivate;
                if (isPrivate.HasValue)
                    return isPrivate.Value;
            }

            // Missing, stale or unflagged reports count as not private.
            return false;
        }

        private void StartWebSocket()
        {
            // Once a server is running, later timer ticks return here and do nothing.
            if (_websocketServer != null)
                return;

            // Tries ten consecutive ports and keeps the first one that starts.
            for (var offset = 0; offset < 10; offset++)
            {
                try
                {
                    _websocketServer = new WebSocketServer("ws://127.0.0.1:" + (_port + offset));
                    _websocketServer.Log.Level = LogLevel.Fatal;
                    _websocketServer.Log.Output =
                        (data, error) => { ManicTimeLogger.Instance.Log(data.ToString()); };
                    _websocketServer.AddWebSocketService<DocumentExtension>("/manic");
                    _websocketServer.Start();
                    Console.WriteLine("Document socket server listening on port " + (_port + offset));
                    return;
                }
                catch (InvalidOperationException exception) when (exception.InnerException is SocketException)
                {
                    // Clearing the field lets the next port, or the next timer tick, try again; if
                    // all ten fail, the field stays null.
                    _websocketServer = null;
                }
            }
        }
    }

    public class DocumentExtension:WebSocketBehavior
    {
        public DocumentExtension()
        {
            IgnoreExtensions = true;
        }

        /// <summary>
        /// Each message replaces any cached report for the same process and restamps its arrival
        /// time.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e)
        {
            var browserMessage = JsonConvert.DeserializeObject<BrowserMessage>(e.Data);

            DocumentSocketServer.DocumentCache[browserMessage.ProcessName.ToLower()] = new BrowserMessageContainer(browserMessage);
        }

        protected override void OnOpen()
        {
        }

        protected override void OnClose(CloseEventArgs e)
        {
        }

        protected override void OnError(ErrorEventArgs e)
        {
        }
    }
}
