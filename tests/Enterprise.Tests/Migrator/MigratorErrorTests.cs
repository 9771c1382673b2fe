using System.IO;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Xunit;

namespace Enterprise.Tests.Migrator
{
    public class MigratorErrorTests
    {
        [Theory]
        [InlineData("No command given.")]
        [InlineData("Unknown command: copy", "copy")]
        public void No_or_an_unknown_command_says_so_and_exits_with_1(string line, params string[] args)
        {
            // With no InlineData arguments, args is an empty array, which means no command.
            using (var run = new MigratorRun(_ => { }, args))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains(line, run.Output);
            }
        }

        [Theory]
        [InlineData("[Error] Unable to open the database file", "missing.db")]
        [InlineData("[Error] Could not find a part of the path", "missing/new.db")]
        [InlineData("[Error] Usage: migrate", "")]
        public void A_missing_old_database_target_folder_or_option_fails_with_its_error(string line, string target)
        {
            // An empty target is passed as is, leaving the option without a usable value and
            // giving the usage error. The second case points into a folder that does not exist.
            using (var run = new MigratorRun(_ => { }, new[] { "migrate", "--source", Path.Combine(Path.GetTempPath(), "missing.sdf"), "--target", target == "" ? "" : Path.Combine(Path.GetTempPath(), target) }))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains(line, run.Output);
                // A failed run must not have written the settings file.
                Assert.False(File.Exists(global::Module.SettingsFileSuffix));
            }
        }

        [Fact]
        public void A_missing_computer_usage_group_stops_the_migration_naming_it()
        {
            // Only the Active and Away groups exist. The message must name both missing ones,
            // SessionLocked before PowerOff.
            using (var run = new MigratorRun(db =>
            {
                db.Insert("Timelines", new { TimelineId = 1, Name = "Computer usage", DataDirectory = "ComputerUsage", FolderKey = "tl-1", FolderId = 10 });
                db.Insert("Activities", new { ActivityId = 1L, DateFrom = FullMigration.Day, DateTo = FullMigration.Day, TimelineID = 1 });
                FullMigration.Folder(db, 10, "tf-10", "Computer usage", 2, null);
                FullMigration.Folder(db, 11, ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Active), "Active", 2, 10);
                FullMigration.Folder(db, 12, ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Away), "Away", 2, 10);
            }))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Matches("#7596[^#]*/SessionLocked#7613[^#]*/PowerOff#7584", run.Output);
            }
        }
    }
}
