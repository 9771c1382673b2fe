using CyveTor.Client.Win.Migrator.CommandLineParsing;

namespace CyveTor.Client.Win.Migrator.AppSettings
{
    /// <summary>
    /// The options of the migrate command: the old database, its password, the new database and
    /// the repair switch.
    /// </summary>
    public class MigrateConfiguration
    {
        /// <summary>
        /// These names carry "--". The lookups below use the bare names "source", "password",
        /// "target" and "repair".
        /// </summary>
        public static readonly CommandLineParameter[] Parameters =
        {
            new CommandLineParameter("--source"),
            new CommandLineParameter("--password"),
            new CommandLineParameter("--target"),
            new CommandLineParameter("--repair", true),
        };

        public string SourcePath { get; }
        public string Password { get; }
        public string TargetPath { get; }
        public bool IsDatabaseRepair { get; }

        public MigrateConfiguration(CommandLineParserResult commandLine)
        {
            // An absent option leaves the property null, because TryGetValue sets its out value to
            // default.
            commandLine.Parameters.TryGetValue("source", out var sourcePath);
            commandLine.Parameters.TryGetValue("password", out var password);
            commandLine.Parameters.TryGetValue("target", out var targetPath);
            SourcePath = sourcePath;
            Password = password;
            TargetPath = targetPath;
            // Only the presence of the repair key counts; any value given with it is ignored.
            IsDatabaseRepair = commandLine.Parameters.ContainsKey("repair");
        }
    }

    public static class ConfigurationMapper
    {
        public static bool GetIsDatabaseRepair(MigrateConfiguration configuration) => configuration.IsDatabaseRepair;

        public static string GetPassword(MigrateConfiguration configuration) => configuration.Password;
    }

    public static class SourcePathResolver
    {
        public static string GetInputPath(MigrateConfiguration configuration) => configuration.SourcePath;
    }
}
