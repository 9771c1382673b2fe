/*
 * Wraps a document database for statistics groups: the constructor registers how
 * StatisticsGroupDto maps to the store, and SaveAsync creates or updates a group depending on its
 * id.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics
{
    using Shared.Storage.DocumentDb;
    using System.Threading;
    using System.Threading.Tasks;

    public class StatisticsDatabase
    {
        readonly DocumentDatabase database;

        public StatisticsDatabase(DocumentDatabase documentDatabase)
        {
            database = documentDatabase;

            // The key is the integer id as text; the reading side parses and reprints it, so "007"
            // becomes "7", and a non-numeric key makes int.Parse throw. BindMetadata rebuilds the
            // group through SetMetadata.
            database.Configure(DocumentConfiguration.Create<StatisticsGroupDto>()
                .HasName("StatisticsGroups")
                .HasKey(b => b.StatisticsGroupId, false)
                .KeyToString(b => b.StatisticsGroupId.ToString(),
                    key => int.Parse(key).ToString())
                .HasMetadata(b => b.UpdatedUtcTime, false)
                .HasMetadata(b => b.Timestamp)
                .BindMetadata((group, metadata) => group.SetMetadata(int.Parse(metadata.Key), metadata.Timestamp, metadata.UpdatedUtcTime)));
        }

        public async Task<StatisticsGroupDto> SaveAsync(StatisticsGroupDto statisticsGroup, CancellationToken cancellationToken)
        {
            // A zero id marks a group that has not been stored yet.
            if (statisticsGroup.StatisticsGroupId == 0)
            {
                return await database.CreateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                return await database.UpdateAsync(statisticsGroup, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
