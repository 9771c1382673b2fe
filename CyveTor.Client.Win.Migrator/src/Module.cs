using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using CyveTor.Client.Win.Migrator;
using CyveTor.Client.Win.Migrator.AppSettings;
using CyveTor.Client.Win.Migrator.CommandLineParsing;
using CyveTor.Client.Win.Migrator.Infrastructure;
using Shared.Logging;

/// <summary>
/// The migrator's start: parses the command line, builds the container and runs the command.
/// </summary>
public static class Module
{
    private const string MigrateCommand = "migrate";
    public const string SettingsFileSuffix = ".settings.json";
    private const string Usage = "Usage: migrate --source <old database> --target <new database> [--password <password>] [--repair]";

    /// <summary>
    /// Returns the process exit code: 1 for a usage error or any exception, otherwise the
    /// application controller's result.
    /// </summary>
    public static async Task<int> Run(string[] args, CancellationToken cancellationToken)
    {
        var commandLine = CommandLineParser.Parse(args, MigrateConfiguration.Parameters);
        // The command name is compared ignoring case. A missing or unknown command is only logged,
        // and the run continues with an empty command instead of stopping.
        if (commandLine == null || !string.Equals(commandLine.Command, MigrateCommand, StringComparison.OrdinalIgnoreCase))
        {
            Logger.Info(commandLine == null
                ? "No command given. " + Usage
                : "Unknown command: " + commandLine.Command);
            // An empty command skips the source and target check below, so the application still
            // starts with no paths.
            commandLine = new CommandLineParserResult(string.Empty, new Dictionary<string, string>());
        }

        var configuration = new MigrateConfiguration(commandLine);
        // Only a recognised command must have both a source and a target path.
        if (commandLine.Command != string.Empty && (string.IsNullOrEmpty(configuration.SourcePath) || string.IsNullOrEmpty(configuration.TargetPath)))
        {
            Log.WriteLine(LogLevels.Error, Usage);
            return 1;
        }

        // The new settings are kept beside the new database.
        var globalAppSettings = new GlobalAppSettings(configuration.TargetPath == null ? null : configuration.TargetPath + SettingsFileSuffix);
        try
        {
            // The target path is saved before the container is built, so snapshots taken later by
            // services already see it. Without a target path the settings stay in memory and no
            // file is written.
            using (var updater = await globalAppSettings.CreateUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                updater.Set(GlobalSettingsNames.DatabasePath, configuration.TargetPath);
                await updater.SaveAsync(cancellationToken).ConfigureAwait(false);
            }

            var serviceLocator = new ApplicationConfigurator()
                .WithAssembly(typeof(Module).Assembly)
                .WithInstance(commandLine)
                .WithInstance(configuration)
                .WithInstance(globalAppSettings)
                .WithModule(new MigratorModule())
                .Configure();
            return await serviceLocator.GetInstance<ApplicationController>().RunAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // Only the innermost exception's message is logged, without the stack trace.
            Log.WriteLine(LogLevels.Error, exception.GetBaseException().Message);
            return 1;
        }
    }
}
