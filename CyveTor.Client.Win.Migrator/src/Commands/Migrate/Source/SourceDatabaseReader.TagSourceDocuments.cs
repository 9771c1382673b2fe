/*
 * Two lazy readers stream JSON documents out of a SQL Server Compact database. Each runs one fixed
 * query, deserializes column 0 of every row into its document type and writes column 1 into an
 * integer id property. Because they are iterators, the connection opens only when enumeration
 * starts and stays open until enumeration ends or the enumerator is disposed.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Nothing runs until the caller enumerates; each document yielded is built from exactly
        /// one row.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceInstanceDocument(CancellationToken cancellationToken)
        {
            using (DisposableFactory.Create(StringTable.Get(498), null))
            using (SqlCeConnection connection = this.OpenConnection(cancellationToken))
            {
                // Cancellation is checked here, before the query runs, but not inside the row
                // loop, so a started read ends only when the caller stops enumerating.
                cancellationToken.ThrowIfCancellationRequested();
                var query = StringTable.Get(344);
                // The explicit enumerator in a using block releases the row source even if the
                // caller stops early.
                using (IEnumerator<object[]> rows = connection.Query(query, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator())
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(Convert.ToString(row[0], null), JsonSettingsFactory.Create());
                        // The row's id overwrites any DocumentId the JSON carried; a null value
                        // becomes 0.
                        document.DocumentId = Convert.ToInt32(row[1]);
                        yield return document;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the reader above, but column 1 fills TagSourceInstanceId instead of
        /// DocumentId.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> ReadTagSourceInstanceCacheDocument(CancellationToken cancellationToken)
        {
            using (DisposableFactory.Create(StringTable.Get(494), null))
            using (SqlCeConnection connection = this.OpenConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var query = StringTable.Get(440);
                using (IEnumerator<object[]> rows = connection.Query(query, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator())
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>(Convert.ToString(row[0], null), JsonSettingsFactory.Create());
                        // The row value wins over any TagSourceInstanceId in the JSON, and
                        // Convert.ToInt32 throws if it falls outside the int range.
                        document.TagSourceInstanceId = Convert.ToInt32(row[1]);
                        yield return document;
                    }
                }
            }
        }
    }
}
