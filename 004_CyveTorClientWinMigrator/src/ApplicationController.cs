using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator
{
    /// <summary>
    /// Runs the requested command through the startup services and turns the outcome into a process
    /// exit code.
    /// </summary>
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

        public async Task<int> RunAsync(CancellationToken cancellationToken)
        {
            // Only an empty parsed result reaches the startup services. Any other result is logged
            // and ends with exit code 1 without starting anything.
            if (this.commandLineParserResult.ToString() == "")
            {
                this.startupServiceRegistry.NotifyExiting();
            }
            else
            {
                Logger.Info("Starting " + this.commandLineParserResult);
                return 1;
            }

            try
            {
                // 0 only when every startup service reports Started. Any other start result gives
                // 1.
                var startResult = await this.startupServiceController.StartAsync(cancellationToken).ConfigureAwait(false);
                return startResult == StartupServiceStartResult.Started ? 0 : 1;
            }
            finally
            {
                // Shutdown runs even when start fails or throws. Its own errors are logged, not
                // rethrown, so they never replace the exit code or the original exception.
                try
                {
                    // Shutdown has 10 seconds and the same cancellation token.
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
