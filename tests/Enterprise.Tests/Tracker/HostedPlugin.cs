using System;
using System.IO;

namespace Enterprise.Tests.Tracker
{
    /// <summary>
    /// One tracker plugin loaded by the host with its own config folder; Run gives a command's output.
    /// </summary>
    public sealed class HostedPlugin : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly PluginHost.Program _host;

        public HostedPlugin(string assembly, string configFolder)
        {
            _host = new PluginHost.Program(_output);
            _host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly), configFolder);
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        }

        public string Run(string command)
        {
            _output.GetStringBuilder().Clear();
            _host.Run(command);
            return _output.ToString().TrimEnd();
        }

        public void Dispose()
        {
            _host.Unload();
        }
    }
}
