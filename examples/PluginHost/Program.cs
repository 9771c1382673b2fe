/*
 * Loads a plugin assembly into a service container, then reads command lines from standard input
 * and prints what the plugin registered or returns for them. Main loads once, and a load failure
 * ends the program before any command is read. Each line is split into words, and the first word
 * picks a command: register, dayview, fetch, document or status. Errors inside a command are
 * printed as "error:" lines and the loop goes on. When input ends, every plugin that is disposable
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Finkit.ManicTime.Client;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Common.Servers.Repositories;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.Plugins;
using Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager;

namespace PluginHost
{
    /// <summary>
    /// Loads one plugin assembly the way the client does, then runs the commands read from standard input.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Holds the host's services and whatever the plugins register into it; the plugin classes
        /// are built from it.
        /// </summary>
        private readonly ServiceContainer _services = new ServiceContainer();
        /// <summary>
        /// One object serves as the timeline type registry and as both factories; Load registers it
        /// under three interfaces.
        /// </summary>
        private readonly TimelineTypeRegistry _timelineTypes = new TimelineTypeRegistry();
        private readonly SourceTypeRegistry _sourceTypes = new SourceTypeRegistry();
        private readonly TextWriter _output;
        private readonly List<object> _plugins = new List<object>();
        /// <summary>
        /// Number of registrations the host made itself, so "register" can list only those added
        /// after them.
        /// </summary>
        private int _firstPluginRegistration;

        public Program(TextWriter output)
        {
            _output = output;
        }

        /// <summary>
        /// Exit codes are 2 when no assembly is given, 1 when loading fails, and 0 after standard
        /// input ends.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PluginHost <plugin assembly> [config folder]");
                return 2;
            }

            var program = new Program(Console.Out);
            try
            {
                // The config folder defaults to "config", relative to the current directory; Load
                // makes it absolute.
                program.Load(args[0], args.Length > 1 ? args[1] : "config");
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("error: the plugin failed to load: " + Describe(exception));
                return 1;
            }

            string line;
            // Run catches its own errors, so one bad line does not stop the loop.
            while ((line = Console.ReadLine()) != null)
                program.Run(line);
            program.Unload();
            return 0;
        }

        /// <summary>
        /// The plugin's configuration folders are global/&lt;plugin&gt; and local/&lt;plugin&gt; under the config folder;
        /// its settings.json, when present, may name the data folder, else the config folder is the data folder.
        /// </summary>
        public void Load(string assemblyPath, string configFolder)
        {
            var assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            var pluginName = assembly.GetName().Name;
            configFolder = Path.GetFullPath(configFolder);

            // These host services are registered before the plugin types are built below, which
            // take their services from this container.
            _services.RegisterInstance<ITranslator>(KeyTranslator.Instance);
            _services.RegisterInstance<ITimelineTypeRegistry>(_timelineTypes);
            _services.RegisterInstance<ITimelineFactory>(_timelineTypes);
            _services.RegisterInstance<ITimelineEntityFactory>(_timelineTypes);
            _services.RegisterInstance<ISourceTypeRegistry>(_sourceTypes);
            _services.RegisterInstance<IPasswordEncryptor>(new PasswordEncryptor());
            _services.RegisterInstance(new PluginContext(pluginName, Path.Combine(configFolder, "global", pluginName), Path.Combine(configFolder, "local", pluginName)));
            var settingsFile = Path.Combine(configFolder, "settings.json");
            // Settings are read once into a snapshot at load time; later changes to settings.json
            // are not seen.
            _services.RegisterInstance(new GlobalAppSettings(settingsFile).GetSnapshot());
            // Everything registered from here on comes from the plugins.
            _firstPluginRegistration = _services.Registrations.Count;

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // When some types fail to load, the types that did load are still searched; the
                // null entries left for the failed ones are dropped.
                types = exception.Types.Where(t => t != null).ToArray();
            }
            // Each class marked with PluginAttribute is built, in the order GetTypes returns them.
            // A failing build aborts Load, and Main then exits with 1.
            foreach (var type in types.Where(t => t.GetCustomAttribute<PluginAttribute>() != null))
                _plugins.Add(_services.Build(type));
        }

        public void Unload()
        {
            foreach (var plugin in _plugins.OfType<IDisposable>())
                plugin.Dispose();
        }

        public void Run(string line)
        {
            // Splits the line on whitespace, but a double-quoted run becomes one word without its
            // quotes. For example, `document notepad "a b.txt"` gives document, notepad and a
            // b.txt, and "" gives an empty word.
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (words.Length == 0)
                return;
            try
            {
                switch (words[0])
                {
                    case "register":
                        PrintRegistrations();
                        break;
                    case "dayview":
                        // dayview and fetch take a type name, a start and an end, then name=value
                        // properties from the fifth word on. A missing word throws, and the catch
                        // below prints the error.
                        LoadDayView(CreateTimeline(words), ParseTime(words[2]), ParseTime(words[3]));
                        break;
                    case "fetch":
                        Fetch(CreateTimeline(words), ParseTime(words[2]), ParseTime(words[3]));
                        break;
                    case "document":
                        GetDocuments(words);
                        break;
                    case "status":
                        GetStatuses(words[1]);
                        break;
                    default:
                        _output.WriteLine("error: unknown command " + words[0]);
                        break;
                }
            }
            catch (Exception exception)
            {
                _output.WriteLine("error: " + Describe(exception));
            }
        }

        private void PrintRegistrations()
        {
            foreach (var type in _timelineTypes.TimelineTypes.Values)
                _output.WriteLine("timeline type {0}: {1}{2}", type.Name, type.DisplayName, type.AllowMultipleInstances ? " (multiple instances)" : "");
            foreach (var name in _timelineTypes.TimelineFactories.Keys)
                _output.WriteLine("timeline factory " + name);
            foreach (var name in _timelineTypes.EntityFactories.Keys)
                _output.WriteLine("entity factory " + name);
            foreach (var loader in _sourceTypes.Loaders)
                _output.WriteLine("day-view loader {0}: {1}", loader.Key, loader.Value.GetType().FullName);
            foreach (var name in _sourceTypes.ViewModelFuncs.Keys)
                _output.WriteLine("wizard " + name);
            foreach (var sourceType in _sourceTypes.SourceTypes.Values)
                _output.WriteLine("source type {0}: {1}", sourceType.Name, sourceType.DisplayName);
            foreach (var fetcher in _sourceTypes.Fetchers)
                _output.WriteLine("activity fetcher {0}: {1}", fetcher.Key, fetcher.Value.GetType().FullName);
            // Skips the host's own registrations.
            foreach (var registration in _services.Registrations.Skip(_firstPluginRegistration))
                _output.WriteLine("service {0}: {1}", registration.Key.FullName, registration.Value.GetType().FullName);
        }

        private Timeline CreateTimeline(string[] words)
        {
            // words[1] is the timeline type name.
            var timeline = _timelineTypes.CreateTimeline(words[1], null);
            foreach (var property in words.Skip(4))
            {
                // Splits at the first '=', so "path=a=b" gives the name path and the value a=b. A
                // missing '=' (-1) or an empty name (0) throws.
                var separator = property.IndexOf('=');
                if (separator <= 0)
                    throw new ArgumentException("a property is written name=value: " + property);
                timeline.Properties[property.Substring(0, separator)] = property.Substring(separator + 1);
            }
            return timeline;
        }

        private static DateTime ParseTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        private void LoadDayView(Timeline timeline, DateTime from, DateTime to)
        {
            if (!_sourceTypes.Loaders.TryGetValue(timeline.TimelineTypeName, out var loader))
                throw new InvalidOperationException("no day-view loader is registered for " + timeline.TimelineTypeName);

            DayViewLoadResult result = null;
            Exception error = null;
            using (var loaded = new ManualResetEventSlim())
            {
                // Callbacks that carry no result for this timeline are ignored; only the one that
                // does sets the result and releases the wait.
                loader.BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, from, to, (results, exception) =>
                {
                    if (!results.TryGetValue(timeline, out var timelineResult))
                        return;
                    result = timelineResult;
                    error = exception;
                    loaded.Set();
                });
                // Waits with no timeout until the callback has reported this timeline.
                loaded.Wait();
            }

            // When the loader reports an error, no activities are printed.
            if (error != null)
                _output.WriteLine("error: " + Describe(error));
            else
                PrintActivities(result.Activities);
        }

        private void Fetch(Timeline timeline, DateTime firstDay, DateTime lastDay)
        {
            if (!_sourceTypes.Fetchers.TryGetValue(timeline.TimelineTypeName, out var fetcher))
                throw new InvalidOperationException("no activity fetcher is registered for " + timeline.TimelineTypeName);
            // Both dates are reduced to days before the fetcher enumerates them.
            PrintActivities(fetcher.Enumerate(timeline, DateConverter.ToDay(firstDay), DateConverter.ToDay(lastDay), "", false));
        }

        private void PrintActivities(IEnumerable<Activity> activities)
        {
            // Prints one tab-separated line per activity: group title (empty when there is no
            // group), title, then start and end to the minute.
            foreach (var activity in activities)
                _output.WriteLine("{0}\t{1}\t{2:yyyy-MM-dd HH:mm}\t{3:yyyy-MM-dd HH:mm}", activity.Group?.Title, activity.Title, activity.StartTime, activity.EndTime);
        }

        private void GetDocuments(string[] words)
        {
            // Arguments are process name, title, an optional running time in seconds and an
            // optional window handle. Missing ones become null and IntPtr.Zero, so "document
            // notepad x 90" gives a running duration of 90 seconds.
            var application = new ApplicationInfo
            {
                ProcessName = words[1],
                Title = words[2],
                RunningDuration = words.Length > 3 ? TimeSpan.FromSeconds(double.Parse(words[3], CultureInfo.InvariantCulture)) : (TimeSpan?)null,
                WindowHandle = words.Length > 4 ? new IntPtr(long.Parse(words[4], CultureInfo.InvariantCulture)) : IntPtr.Zero
            };
            // Every registered retriever is asked, not only the first that answers, and each
            // result is printed on its own line.
            foreach (var retreiver in _services.GetAll<IDocumentRetreiver>())
            {
                var document = retreiver.GetDocument(application);
                _output.WriteLine(document == null
                    ? string.Format("{0}: none", retreiver.GetType().FullName)
                    : string.Format("{0}: ApplicationName={1} LongName={2} Type={3} Path={4}", retreiver.GetType().FullName, document.ApplicationName, document.LongName, document.Type, document.Path));
            }
        }

        private void GetStatuses(string processName)
        {
            // Each provider is asked with only a process name and a zero window handle, and a null
            // status prints as "none".
            foreach (var provider in _services.GetAll<IApplicationStatusProvider>())
                _output.WriteLine("{0}: {1}", provider.GetType().FullName, provider.GetApplicationStatus(new ActiveProcess { Name = processName }, IntPtr.Zero)?.ToString() ?? "none");
        }

        private static string Describe(Exception exception)
        {
            // Unwraps TargetInvocationException layers, such as those thrown when a constructor is
            // invoked by reflection. The printed name and message are then those of the exception
            // the code itself threw.
            while (exception is TargetInvocationException && exception.InnerException != null)
                exception = exception.InnerException;
            return exception.GetType().Name + ": " + exception.Message;
        }
    }
}
