/*
 * Adapts the socket server to the document retriever interface: constructing it starts the server,
 * and each lookup returns the fresh cached page for the application's process, or null.
 */
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
    public class SocketDocumentRetreiver : IDocumentRetreiver
    {
        private DocumentSocketServer _documentSocketServer;

        public SocketDocumentRetreiver()
        {
            _documentSocketServer = new DocumentSocketServer();
        }

        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            return DocumentSocketServer.GetDocument(application.ProcessName);
        }
    }
}
