/*
 * Plugin entry point whose constructor registers a socket-based document retriever and a Chrome
 * application status provider with the host's service registry.
 */
using Finkit.ManicTime.Shared.Plugins;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
    [Plugin]
    public class PluginRegistrator
    {
        /// <summary>
        /// Everything happens in this constructor, and the class keeps no fields.
        /// </summary>
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new SocketDocumentRetreiver());
            serviceRegistry.RegisterInstance<IApplicationStatusProvider>(new ChromeApplicationStatusProvider());
        }
    }
}
