/*
 * Three methods stream rows from a SQL Server Compact database and turn them into server,
 * server-document and timeline-share objects. Each one is a lazy iterator: nothing runs until the
 * first MoveNext, and each enumeration opens its own connection through OpenConnection. Each runs
 * a query looked up by key in the shared sql map and maps the columns by position.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public partial class SourceDatabaseReader
	{
		public IEnumerable<SourceServer> ReadServers(CancellationToken cancellationToken)
		{
			SqlCeConnection connection = null;
			try
			{
				// Because this is an iterator, the token is checked at the first MoveNext, not
				// when ReadServers is called, and never again while rows stream.
				cancellationToken.ThrowIfCancellationRequested();
				connection = OpenConnection(cancellationToken);
				string cmdSql = this.sql["Server"];
				// Rows arrive as untyped object arrays, so the indices below depend on the column
				// order of the "Server" query.
				IEnumerator<object[]> enumerator = connection.Query(cmdSql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object[] row = enumerator.Current;
						// Convert.ToInt32 throws on a DBNull column, and the enum cast accepts any
						// integer without checking it is a defined value.
						yield return new SourceServer
						{
							CreateTimeUtc = Convert.ToInt32(row[0]),
							ServerAddress = Convert.ToString(row[4], null),
							ServerName = Convert.ToString(row[3], null),
							Password = Convert.ToString(row[6], null),
							Port = Convert.ToInt32(row[15]),
							ApproveTagSetup = (ApproveServerTagsType)Convert.ToInt32(row[14])
						};
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
			finally
			{
				// The connection is disposed when the loop ends, when a caller stops early and
				// disposes the enumerator (as foreach does), or when a row fails to convert.
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		public IEnumerable<SourceServerDocument> ReadServerDocuments(CancellationToken cancellationToken)
		{
			SqlCeConnection connection = null;
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				connection = OpenConnection(cancellationToken);
				string cmdSql = this.sql["ServerDocument"];
				IEnumerator<object[]> enumerator = connection.Query(cmdSql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object[] row = enumerator.Current;
						// Column 0 holds UTF-8 JSON bytes that are deserialized with the factory's
						// settings.
						SourceServerDocument document = JsonConvert.DeserializeObject<SourceServerDocument>(Encoding.UTF8.GetString((byte[])row[0]), JsonSettingsFactory.Create());
						// ServerId comes from column 4 and replaces any value the JSON set.
						document.ServerId = Convert.ToInt32(row[4]);
						yield return document;
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
			finally
			{
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		public IEnumerable<SourceTimelineShare> ReadTimelineShares(CancellationToken cancellationToken)
		{
			SqlCeConnection connection = null;
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				connection = OpenConnection(cancellationToken);
				string cmdSql = this.sql["TimelineShare"];
				IEnumerator<object[]> enumerator = connection.Query(cmdSql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object[] fields = enumerator.Current;
						// This method uses the same lazy pattern with the "TimelineShare" query.
						yield return new SourceTimelineShare
						{
							CreationTimeUtc = Convert.ToInt32(fields[0]),
							CreatedByUserId = Convert.ToInt32(fields[4]),
							ProfileId = Convert.ToInt32(fields[3]),
							ShareId = Convert.ToString(fields[6], null),
							UserId = Convert.ToString(fields[15], null)
						};
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
			finally
			{
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}
	}
}
