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
        /// Iterator method: nothing runs, no connection opens and the query does not execute until
        /// enumeration starts. Each document is yielded as its row is read, so the connection stays
        /// open until the caller finishes or disposes the enumerator.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> ReadTagSourceInstanceDocument(CancellationToken cancellationToken)
        {
            using (DisposableFactory.dum(StringTable.dat(498), null))
            using (SqlCeConnection connection = ConnectionOpener.gnf(this, cancellationToken))
            {
                // Checked once before the query runs; cancellation is not checked again between
                // rows.
                cancellationToken.ThrowIfCancellationRequested();
                var query = StringTable.dat(344);
                using (IEnumerator<object[]> rows = DbRowSource.gpl(CommandFactory.gpj(connection, query, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        // Column 0 holds the stored JSON for one document; column 1 supplies the
                        // extra value set on it below.
                        var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceDocument>(DecimalValueConverter.gpr(row[0], null), JsonSettingsFactory.dra());
                        // The extra value is applied before the document is yielded, so callers
                        // always receive it already set.
                        bdc.gzd(document, ValueConverter.gpp(row[1]));
                        yield return document;
                    }
                }
            }
        }

        public IEnumerable<SourceTagSourceInstanceCacheDocument> ReadTagSourceInstanceCacheDocument(CancellationToken cancellationToken)
        {
            using (DisposableFactory.dum(StringTable.dat(494), null))
            using (SqlCeConnection connection = ConnectionOpener.gnf(this, cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var query = StringTable.dat(440);
                using (IEnumerator<object[]> rows = DbRowSource.gpl(CommandFactory.gpj(connection, query, Array.Empty<KeyValuePair<string, object>>())))
                {
                    while (rows.MoveNext())
                    {
                        object[] row = rows.Current;
                        // Column 0 is converted by a different helper than in the non-cache
                        // reader, so the two readers are not interchangeable.
                        var document = JsonConvert.DeserializeObject<SourceTagSourceInstanceCacheDocument>(ij.dkc(row[0]), JsonSettingsFactory.dra());
                        bdi.gzp(document, ValueConverter.gpp(row[1]));
                        yield return document;
                    }
                }
            }
        }
    }
}
