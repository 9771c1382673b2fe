using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.Sqlite;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.DocumentDb
{
	/// <summary>
	/// Keeps each document type in its own table, one row per document: id, key, timestamp,
	/// update time, the document as JSON, and a column per indexed member. Tables are created when
	/// missing. Calls with a transaction run in it; calls without one run in the transaction
	/// open on the database, if any.
	/// </summary>
	public class SqlDocumentDatabase : DocumentDatabase
	{
		const string TimestampSequenceName = "Timestamp";
		/// <summary>
		/// DateParseHandling.None keeps date-like strings as plain strings when reading, so their
		/// text round-trips unchanged.
		/// </summary>
		static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

		readonly SqliteSqlDatabaseProvider _provider;
		readonly SqliteSequence _sequence;

		public SqlDocumentDatabase(SqliteSqlDatabaseProvider provider, SqliteSequence sequence)
		{
			_provider = provider;
			_sequence = sequence;
			// The change log table is configured on every instance.
			Configure(ChangeLogDto.Configuration);
		}

		public Task<IEnumerable<T>> GetAsync<T>(IDatabaseTransaction transaction, DocumentQuery query, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var configuration = GetConfiguration<T>();
			var database = GetDatabase(configuration);
			var sql = "SELECT Id, Key, Timestamp, UpdatedUtcTime, Json FROM [" + configuration.Name + "]";
			var parameters = new List<DbQueryParameter>();
			if (query.Key != null)
			{
				sql += " WHERE Key = @key";
				// The key is normalised the same way as on write, so lookups match.
				parameters.Add(DbQueryParameter.Create("@key", configuration.NormalizeKey(query.Key)));
			}

			// Rows are returned in Id order.
			IEnumerable<T> documents = database.Query(sql + " ORDER BY Id", parameters, r => Read(configuration, r));
			return Task.FromResult(documents);
		}

		public Task<T> CreateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
		{
			return WriteAsync(document, true, cancellationToken);
		}

		public Task<T> UpdateAsync<T>(IDatabaseTransaction transaction, T document, CancellationToken cancellationToken)
		{
			return WriteAsync(document, false, cancellationToken);
		}

		public override Task<T> CreateAsync<T>(T document, CancellationToken cancellationToken)
		{
			return WriteAsync(document, true, cancellationToken);
		}

		public override Task<T> UpdateAsync<T>(T document, CancellationToken cancellationToken)
		{
			return WriteAsync(document, false, cancellationToken);
		}

		/// <summary>
		/// Create takes the document's id, or the next value from the sequence when that id is 0.
		/// Update finds the row by key and throws if there is none.
		/// </summary>
		Task<T> WriteAsync<T>(T document, bool create, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var configuration = GetConfiguration<T>();
			var database = GetDatabase(configuration);
			var table = "[" + configuration.Name + "]";

			return Task.FromResult(database.Run(() =>
			{
				// Without GetId the id is 0.
				var id = configuration.GetId?.Invoke(document) ?? 0;
				if (!create)
				{
					// Update locates the row by key, not by the document's id, and then takes the
					// id from that row.
					var existingKey = GetKey(configuration, document, id);
					// No row gives 0. Key is the primary key, so there is at most one row.
					id = database.Query("SELECT Id FROM " + table + " WHERE Key = @key", new[] { DbQueryParameter.Create("@key", existingKey) }, r => r.GetInt32(0))
											 .DefaultIfEmpty(0)
											 .Single();
					if (id == 0)
						throw new InvalidOperationException(string.Format("Document '{0}' of '{1}' does not exist.", existingKey, configuration.Name));
				}
				else if (id == 0)
				{
					// Each document type has its own sequence: SequenceName if set, otherwise the
					// table name.
					id = _sequence.Next(configuration.SequenceName ?? configuration.Name);
					// The new id is written back into the document before it is serialised.
					configuration.SetId?.Invoke(document, id);
				}

				var updatedUtcTime = DateTime.UtcNow;
				if (configuration.UpdateTimestamp != null)
					document = configuration.UpdateTimestamp(document, updatedUtcTime);
				// Without a timestamp of its own, the document takes the next value of the shared
				// "Timestamp" sequence, zero-padded; for example 42 becomes "0000000042". Up to 10
				// digits, text order then matches numeric order.
				var timestamp = configuration.GetTimestamp?.Invoke(document) ?? _sequence.Next(TimestampSequenceName).ToString("D10", CultureInfo.InvariantCulture);
				if (configuration.Bind != null)
					document = configuration.Bind(document, new DocumentMetadata(id, id.ToString(CultureInfo.InvariantCulture), timestamp, updatedUtcTime));

				var json = JObject.FromObject(document, Serializer);
				var indexColumns = configuration.IndexColumns;
				// Index values are read before MembersNotInDocument are removed, so a member can
				// be indexed without being stored in Json. Parameters are named @ix0, @ix1 and so
				// on, in IndexColumns order.
				var parameters = indexColumns.Select((member, i) => DbQueryParameter.Create("@ix" + i, GetIndexValue(json[member]))).ToList();
				foreach (var member in configuration.MembersNotInDocument)
					json.Remove(member);

				parameters.Add(DbQueryParameter.Create("@id", id));
				parameters.Add(DbQueryParameter.Create("@key", GetKey(configuration, document, id)));
				parameters.Add(DbQueryParameter.Create("@timestamp", timestamp));
				// The round-trip "o" format lets Read restore the time as UTC.
				parameters.Add(DbQueryParameter.Create("@updatedUtcTime", updatedUtcTime.ToString("o", CultureInfo.InvariantCulture)));
				parameters.Add(DbQueryParameter.Create("@json", json.ToString(Formatting.None)));

				// An update never rewrites Id or Key.
				var sql = create
					? "INSERT INTO " + table + " (Id, Key, Timestamp, UpdatedUtcTime, Json" + string.Concat(indexColumns.Select(c => ", [ix_" + c + "]")) + ") VALUES (@id, @key, @timestamp, @updatedUtcTime, @json" + string.Concat(indexColumns.Select((c, i) => ", @ix" + i)) + ")"
					: "UPDATE " + table + " SET Timestamp = @timestamp, UpdatedUtcTime = @updatedUtcTime, Json = @json" + string.Concat(indexColumns.Select((c, i) => ", [ix_" + c + "] = @ix" + i)) + " WHERE Id = @id";
				database.Execute(sql, parameters);
				return document;
			}));
		}

		static string GetKey<T>(DocumentConfiguration<T> configuration, T document, int id)
		{
			// Without GetKey the key is the id as invariant text; for example 7 becomes "7".
			return configuration.GetKey == null ? id.ToString(CultureInfo.InvariantCulture) : configuration.NormalizeKey(configuration.GetKey(document));
		}

		static object GetIndexValue(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null)
				return null;
			// Scalars are stored as their value. Objects and arrays are stored as compact JSON
			// text.
			return token is JValue value ? value.Value : token.ToString(Formatting.None);
		}

		static T Read<T>(DocumentConfiguration<T> configuration, System.Data.IDataRecord record)
		{
			// The column order must match the SELECT in GetAsync: Id, Key, Timestamp,
			// UpdatedUtcTime, Json.
			var metadata = new DocumentMetadata(record.GetInt32(0), record.GetString(1), record.GetString(2), DateTime.Parse(record.GetString(3), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
			var document = JObject.Parse(record.GetString(4)).ToObject<T>(Serializer);
			// Bind runs on read as well, with the metadata taken from the row.
			return configuration.Bind == null ? document : configuration.Bind(document, metadata);
		}

		/// <summary>
		/// Creates the table when it is missing, also after a rolled back transaction dropped it.
		/// </summary>
		SqliteDatabase GetDatabase<T>(DocumentConfiguration<T> configuration)
		{
			var database = _provider.Database;
			var table = configuration.Name;
			// Runs on every call. Key is the primary key and Id must be unique. Index columns are
			// untyped and named "ix_" followed by the member.
			database.Execute("CREATE TABLE IF NOT EXISTS [" + table + "] (Id INTEGER NOT NULL UNIQUE, Key TEXT NOT NULL PRIMARY KEY, Timestamp TEXT NOT NULL, UpdatedUtcTime TEXT NOT NULL, Json TEXT NOT NULL" + string.Concat(configuration.IndexColumns.Select(c => ", [ix_" + c + "]")) + ")", null);
			foreach (var index in configuration.Indexes)
				database.Execute("CREATE " + (index.Item2 ? "UNIQUE " : "") + "INDEX IF NOT EXISTS [IX_" + table + "_" + string.Join("_", index.Item1) + "] ON [" + table + "] (" + string.Join(", ", index.Item1.Select(c => "[ix_" + c + "]")) + ")", null);
			return database;
		}
	}
}
