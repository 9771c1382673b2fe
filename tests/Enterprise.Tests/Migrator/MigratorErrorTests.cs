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
            using (var run = new MigratorRun(_ => { }, args))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains(line, run.Output);
            }
        }

        [Fact]
        public void A_missing_old_database_fails_with_the_engine_error()
        {
            using (var run = new MigratorRun(_ => { }, new[] { "migrate", "--source", Path.Combine(Path.GetTempPath(), "missing.sdf"), "--target", Path.Combine(Path.GetTempPath(), "missing.db") }))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains("[Error] Unable to open the database file", run.Output);
            }
        }

        [Fact]
        public void A_missing_computer_usage_group_stops_the_migration_naming_it()
        {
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
