using System;
using System.IO;

namespace Enterprise.Tests.ExchangeCalendar
{
    /// <summary>
    /// One calendar plugin loaded by the host, its commands' output returned as lines.
    /// </summary>
    public class LoadedPlugin
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly PluginHost.Program _host;

        public LoadedPlugin(string assemblyName)
        {
            _host = new PluginHost.Program(_output);
            _host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll"), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        }

        public string[] Run(string command)
        {
            lock (_output)
            {
                _output.GetStringBuilder().Clear();
                _host.Run(command);
                return _output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
