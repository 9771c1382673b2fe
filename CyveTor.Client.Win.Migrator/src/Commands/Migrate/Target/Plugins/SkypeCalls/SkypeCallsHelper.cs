/*
 * Swaps a Skype calls timeline's schema for the standard timeline schema name and always succeeds.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.SkypeCalls
{
    public static class SkypeCallsHelper
    {
        public static bool MigrateTargetValues(out string schemaName)
        {
            schemaName = Core.Constants.Databases.ManicTimeDatabaseSchemaNames.StandardTimelineSchemaName;
            return true;
        }
    }
}
