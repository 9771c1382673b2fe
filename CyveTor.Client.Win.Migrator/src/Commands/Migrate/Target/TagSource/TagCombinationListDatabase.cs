/*
 * Persists TagCombinationListDto documents through a DocumentDatabase. The constructor registers
 * the storage conventions for that type before any save can run. Saves are then passed straight to
 * the database's create call.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.DocumentDb;

    public class TagCombinationListDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TagCombinationListDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;

            // The id is generated automatically and written back into TagCombinationListId. The
            // timestamp is read from Timestamp and, on update, stored back into it as text.
            this.documentDatabase.Configure(
                DocumentConfiguration.Create<TagCombinationListDto>()
                                     .AutoGenerateIdConvention("TagCombinationList")
                                     .IdConvention(
                                         list => list.TagCombinationListId,
                                         (list, id) => list.TagCombinationListId = id)
                                     .TimestampConvention(list => list.Timestamp)
                                     .TimestampUpdateConvention(
                                         (list, timestamp) =>
                                             {
                                                 // Formats with a 24-hour clock and milliseconds, so
                                                 // 9:05:07.042 pm comes out as "21:05:07.042" after
                                                 // the date part.
                                                 list.Timestamp = timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                                 // The convention returns the same instance it
                                                 // received, now carrying the new timestamp text.
                                                 return list;
                                             }));
        }

        public async Task<TagCombinationListDto> SaveAsync(TagCombinationListDto tagCombinationListDto, CancellationToken cancellationToken)
        {
            // Returns what CreateAsync yields. ConfigureAwait(false) avoids resuming on the
            // caller's captured context.
            return await this.documentDatabase.CreateAsync(tagCombinationListDto, cancellationToken).ConfigureAwait(false);
        }
    }
}
