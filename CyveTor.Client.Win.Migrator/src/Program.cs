/*
 * Console entry point that routes Ctrl+C into a cancellation token and installs an
 * assembly-resolve hook. It then runs Module.Run to completion and returns its integer result as
 * the process exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using CyveTor.Client.Win.Migrator.Commands.Migrate;

internal class Launcher
{
    private static readonly Stopwatch Stopwatch = Stopwatch.StartNew();
    private static bool mustExit;

    private static int Main(string[] args)
    {
        #region Handle ctrl+c gracefully

        var cancellationTokenSource = new CancellationTokenSource();
        // Setting Cancel to true stops Ctrl+C from killing the process. The token is cancelled
        // instead, so the running work can stop on its own terms.
        Console.CancelKeyPress += (_, eventArgs) =>
        {
            eventArgs.Cancel = true;
            cancellationTokenSource.Cancel();
        };

        #endregion

        #region Simple assembly resolver

        // Only assembly names starting with "Newtonsoft.Json" are loaded from the fixed path.
        // Returning null for any other name lets the runtime report the load failure as usual.
        AppDomain.CurrentDomain.AssemblyResolve += (_, eventArgs) =>
        {
            try
            {
                if (eventArgs.Name.StartsWith("Newtonsoft.Json"))
                {
                    return LoadAssembly();
                }

                return null;
            }
            catch (Exception exception)
            {
                // Errors from LoadAssembly, including its FileNotFoundException, are written to
                // the console and swallowed, so the handler returns null instead of throwing.
                var log = "#{AssemblyResolveError}";
                var requestedAssemblyName = eventArgs.Name;
                var initiatingAssembly = eventArgs.RequestingAssembly;
                Console.Out.WriteLine(string.Format(log, requestedAssemblyName, initiatingAssembly?.FullName, exception));

                return null;
            }
        };

        #endregion

        // Blocking on Result keeps Main synchronous; Run reports a failure as exit code 1.
        var result = Run(args, cancellationTokenSource.Token).Result;

        if (mustExit)
        {
            // The uptime clock reads the static stopwatch, which started when Launcher's static
            // fields were initialized.
            ApplicationUptime.Initialize(() => Stopwatch.Elapsed);
            Console.WriteLine(string.Format("#ExitMessage", result));
            Console.Out.Flush();
        }

        return result;
    }

    private static async Task<int> Run(string[] args, CancellationToken cancellationToken)
    {
        // ConfigureAwait(false) keeps continuations off any captured context, so the blocking
        // Result call in Main cannot wait on itself.
        return await Module.Run(args, cancellationToken).ConfigureAwait(false);
    }

    private static Assembly LoadAssembly()
    {
        var directoryName = Path.Combine("#AssemblyRoot", "#AssemblyFolder");
        var assemblyName = "#AssemblyName";
        var file = new FileInfo(Path.Combine(directoryName, string.Format("#AssemblyFileName", assemblyName)));
        // A missing file throws with its full path as the message, which the resolve handler logs.
        if (!file.Exists)
        {
            throw new FileNotFoundException(file.FullName);
        }

        if (Directory.Exists(file.FullName))
        {
            Directory.CreateDirectory(file.FullName);
        }

        return Assembly.LoadFrom(file.FullName);
    }
}
