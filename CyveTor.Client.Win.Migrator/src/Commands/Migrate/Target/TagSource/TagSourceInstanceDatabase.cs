/*
 * Wraps a DocumentDatabase for tag source instance documents. The constructor registers their
 * indexes and their creation callback, so that configuration is in place before SaveAsync stores a
 * document through CreateAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
	public class TagSourceInstanceDatabase
	{
		private readonly DocumentDatabase _documentDatabase;
		
		public TagSourceInstanceDatabase(DocumentDatabase documentDatabase)
		{
			_documentDatabase = documentDatabase;
			
			_documentDatabase.Configure(
				DocumentConfiguration
					.Create<TagSourceInstanceDocument>()
					.CreateIndex(x => x.TagSourceInstanceId, isUnique: false)
					.CreateIndex(
						x => x.ServiceProviderId,
						x => x.Name)
					.CreateIndex(x => x.Timestamp)
					.CreateIndex(x => x.UpdatedUtcTime, isUnique: false)
					.OnCreate(
						(entity, metadata) => new TagSourceInstanceDocument(
							tagSourceInstanceId: metadata.Id,
							serviceProviderId: entity.ServiceProviderId,
							name: entity.Name,
							startingTags: entity.StartingTags,
							isApprovedTagSource: entity.IsApprovedTagSource,
							settings: entity.Settings,
							updatedUtcTime: metadata.UpdatedUtcTime,
							timestamp: metadata.Timestamp)));
		}
		
		public async Task<TagSourceInstanceDocument> SaveAsync(TagSourceInstanceDocument tagSourceInstance, CancellationToken cancellationToken)
		{
			return await _documentDatabase.CreateAsync(tagSourceInstance, cancellationToken).ConfigureAwait(false);
		}
	}
}
