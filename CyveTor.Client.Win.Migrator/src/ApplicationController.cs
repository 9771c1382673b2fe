/*
 * Runs the migrator once: it checks the parsed command line, starts the registered startup
 * services through the controller, turns the outcome into an exit code, and asks the controller to
 * exit whenever a start was attempted.
 */
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator
{
    public class ApplicationController
    {
        private readonly StartupServiceController startupServiceController;
        private readonly CommandLineParserResult commandLineParserResult;
        private readonly IStartupServiceRegistry startupServiceRegistry;

        public ApplicationController(StartupServiceController startupServiceController, CommandLineParserResult commandLineParserResult, IStartupServiceRegistry startupServiceRegistry)
        {
            this.startupServiceController = startupServiceController;
            this.commandLineParserResult = commandLineParserResult;
            this.startupServiceRegistry = startupServiceRegistry;
        }

        /// <summary>
        /// Returns 0 only when StartAsync reports Started and 1 for any other start result; an
        /// exception from StartAsync propagates after the exit step.
        /// </summary>
        public async Task<int> RunAsync(CancellationToken cancellationToken)
        {
            // An empty parsed result (no command, or one not known) starts nothing and ends with
            // exit code 1. Any other result is logged and reaches the startup services.
            if (this.commandLineParserResult.ToString() == "")
            {
                // This path returns before the try block, so ExitAsync is never called here and
                // only the registry is told that the process is exiting.
                this.startupServiceRegistry.NotifyExiting();
                return 1;
            }
            else
            {
                Logger.Info("Starting " + this.commandLineParserResult);
            }

            try
            {
                var startResult = await this.startupServiceController.StartAsync(cancellationToken).ConfigureAwait(false);
                return startResult == StartupServiceStartResult.Started ? 0 : 1;
            }
            finally
            {
                // The exit step runs on success, failure and cancellation alike, with a 10-second
                // limit; its own errors are only logged, so they never replace the return value or
                // an exception already thrown by StartAsync.
                try
                {
                    await this.startupServiceController.ExitAsync(TimeSpan.FromSeconds(10), cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.ToString());
                }
            }
        }
    }
}
