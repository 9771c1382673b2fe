using Microsoft.VisualBasic;
using System.Windows.Automation;
using Plugins.Common;
using Finkit.ManicTime.Shared.DocumentTracking;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Plugins;
using Finkit.ManicTime.Shared.Logging;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Plugins.WMP;

static class Module1
{

    /// <summary>
    /// Empty entry point; the plugin's work starts from the retrievers registered in
    /// PluginRegistrator, not here.
    /// </summary>
    static void Main()
    {
    }
}
