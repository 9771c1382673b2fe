using Finkit.ManicTime.Shared.Plugins;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.WMP
{
    [Plugin]
    public class PluginRegistrator
    {
        /// <summary>
        /// Constructor called by special ManicTime framework IServiceRegistry interface.
        /// Register your services and decoration methods here if you are implementing something.
        /// </summary>
        /// <param name="serviceRegistry">Special ManicTime framework IServiceRegistry interface for registration of services ans decoration methods.</param>
        public PluginRegistrator(IServiceRegistry serviceRegistry)
        {
            // Both window layouts are registered. Each retriever returns null when its own
            // automation path finds no text or only a play time.
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new WindowsMediaPlayerRetreiver());
            serviceRegistry.RegisterInstance<IDocumentRetreiver>(new WindowsMediaPlayerLegacyRetreiver());
        }
    }
}
