/*
 * Holds one static, process-wide flag telling whether migration completed.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrationResult
    {
        public static bool Completed { get; set; }
    }
}
