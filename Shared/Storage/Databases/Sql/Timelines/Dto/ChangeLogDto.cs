using Shared.Storage.DocumentDb;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
	/// <summary>
	/// A change log as stored in the document database, found by its key.
	/// </summary>
	public class ChangeLogDto
	{
		/// <summary>
		/// Stored in a table named "ChangeLogs". The document id is the Id property, and the change
		/// log key is used as its key unchanged.
		/// </summary>
		internal static readonly DocumentConfiguration<ChangeLogDto> Configuration = DocumentConfiguration.Create<ChangeLogDto>()
			.HasName("ChangeLogs")
			.IdConvention(c => c.Id, (c, id) => c.Id = id)
			.KeyToString(c => c.ChangeLogKey, key => key);

		public int Id { get; set; }
		public string ChangeLogKey { get; set; }
		public int EntityId { get; set; }
		public long? CommitedFrom { get; set; }
		public long? CommitedTo { get; set; }
		public long? ContinuesFrom { get; set; }

		/// <summary>
		/// Null converts to null, in both directions.
		/// </summary>
		public static explicit operator SqlChangeLog(ChangeLogDto dto)
		{
			if (dto == null)
				return null;

			// CommitedFrom and CommitedTo are stored as a pair. CommitedTo is read only when
			// CommitedFrom is present, and a row with From but no To throws.
			var commitedRange = dto.CommitedFrom == null ? null : new CommitedRange(new RandomSequence(dto.CommitedFrom.Value), new RandomSequence(dto.CommitedTo.Value));
			var continuesFrom = dto.ContinuesFrom == null ? null : new RandomSequence(dto.ContinuesFrom.Value);
			return new SqlChangeLog(dto.Id, new ChangeLog(dto.ChangeLogKey, dto.EntityId, commitedRange, continuesFrom));
		}

		public static explicit operator ChangeLogDto(SqlChangeLog changeLog)
		{
			if (changeLog == null)
				return null;

			var log = changeLog.ChangeLog;
			return new ChangeLogDto
			{
				Id = changeLog.Id,
				ChangeLogKey = log.ChangeLogKey,
				EntityId = log.EntityId,
				CommitedFrom = log.CommitedRange?.From?.Value,
				CommitedTo = log.CommitedRange?.To?.Value,
				ContinuesFrom = log.ContinuesFrom?.Value
			};
		}
	}
}
