using System;

namespace Shared.Storage.DocumentDb
{
	/// <summary>
	/// What the database keeps beside a document: its id, its key, its timestamp and the time it
	/// was last written.
	/// </summary>
	public class DocumentMetadata
	{
		public int Id { get; }
		public string Key { get; }
		public string Timestamp { get; }
		public DateTime UpdatedUtcTime { get; }

		public DocumentMetadata(int id, string key, string timestamp, DateTime updatedUtcTime)
		{
			Id = id;
			Key = key;
			Timestamp = timestamp;
			UpdatedUtcTime = updatedUtcTime;
		}
	}
}
