/*
 * Two enumerators that act both as enumerable and enumerator and stream data out of a SQL Server
 * Compact database, tracking progress and open scopes in an integer state.
 * DailyTimeEntryEnumerator opens a disposable resource, then a connection via
 * owner.OpenConnection, then a query over CoreDocuments, and yields one JSON-deserialized document
 * per row. Cleanup unwinds these three scopes innermost first, whether enumeration ends, throws or
 * is disposed early. GetEnumerator hands out the same instance only when its state is -2 on the
 * creating thread; otherwise it builds a fresh one, so each enumeration gets its own state.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        internal sealed partial class SourceTimelineShareEnumerator :
            IEnumerable<SourceTimelineShare>,
            IEnumerable,
            IEnumerator<SourceTimelineShare>,
            IDisposable,
            IEnumerator
        {
            /// <summary>
            /// Setting -3 first records that only the outermost scope is still open, so a later
            /// Dispose skips the connection.
            /// </summary>
            private void DisposeConnection()
            {
                state = -3;
                if (connection != null)
                    connection.Dispose();
            }

            /// <summary>
            /// Setting -4 records that the reader is gone but the connection is still held.
            /// </summary>
            private void DisposeRows()
            {
                state = -4;
                if (reader != null)
                    reader.Dispose();
            }

            SourceTimelineShare IEnumerator<SourceTimelineShare>.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            /// <summary>
            /// Enumeration cannot be restarted; calling GetEnumerator again produces a new pass.
            /// </summary>
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            [DebuggerHidden]
            IEnumerator<SourceTimelineShare> IEnumerable<SourceTimelineShare>.GetEnumerator()
            {
                SourceTimelineShareEnumerator result;
                // The instance is reused only once, on the thread that created it; later or
                // cross-thread calls get a copy so states are never shared.
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    result = this;
                }
                else
                {
                    result = new SourceTimelineShareEnumerator(0);
                    result.Owner = Owner;
                }

                // The token is copied at each GetEnumerator call, so every pass observes the token
                // current at that moment.
                result.cancellationToken = CancellationToken;
                return result;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceTimelineShare>) this).GetEnumerator();
            }
        }

        internal sealed class DailyTimeEntryEnumerator :
            IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>,
            IEnumerable,
            IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>,
            IDisposable,
            IEnumerator
        {
            /// <summary>
            /// Values: 0 not started, 1 suspended after a yield, -1 finished, -2 enumerable not yet
            /// claimed, and -3, -4, -5 inside the resource, connection and rows scopes.
            /// </summary>
            private int state;
            private SourceFreshBooksDailyTimeEntryPerProjectDocument current;
            private int threadId;
            public SourceDatabaseReader owner;
            private CancellationToken initialToken;
            /// <summary>
            /// Public token read by GetEnumerator; initialToken is the copy MoveNext actually
            /// checks.
            /// </summary>
            public CancellationToken Token;
            private IDisposable resource;
            private SqlCeConnection connection;
            private IEnumerator<object[]> rows;

            [DebuggerHidden]
            public DailyTimeEntryEnumerator(int state)
            {
                this.state = state;
                threadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Trace: state 1 or -5 disposes rows, connection, resource; -4 skips rows; -3 fails
            /// the inner check and returns, but the outer finally still disposes the resource; any
            /// other state does nothing.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                var currentState = state;
                if ((currentState < -5 || currentState > -3) && currentState != 1)
                    return;

                try
                {
                    if ((currentState < -5 || currentState > -4) && currentState != 1)
                        return;

                    try
                    {
                        if (currentState == -5 || currentState == 1)
                            DisposeRows();
                    }
                    finally
                    {
                        DisposeConnection();
                    }
                }
                finally
                {
                    DisposeResource();
                }
            }

            /// <summary>
            /// Case 0 opens all scopes before reading the first row, case 1 resumes reading, and
            /// any other state reports no more items.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                const string sql = @"SELECT [Key], TextData FROM CoreDocuments";

                var completed = false;
                try
                {
                    switch (state)
                    {
                        case 0:
                            // Held at -1 while the resource is created, so a failure there
                            // triggers no cleanup of a resource that does not exist.
                            state = -1;
                            resource = DisposableFactory.Create(StringTable.Get(1009), null);
                            // From here a failure disposes the resource, including a cancellation
                            // thrown on the next line before the connection opens.
                            state = -3;
                            initialToken.ThrowIfCancellationRequested();
                            connection = owner.OpenConnection(initialToken);
                            state = -4;
                            rows = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
                            state = -5;
                            break;
                        case 1:
                            state = -5;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    // The first column holds the document's JSON text; the row's other columns
                    // fill ProjectId and Date.
                    if (rows.MoveNext())
                    {
                        var values = rows.Current;
                        var document = JsonConvert.DeserializeObject<SourceFreshBooksDailyTimeEntryPerProjectDocument>(
                            Convert.ToString(values[0], null),
                            JsonSettingsFactory.Create());
                        document.ProjectId = Convert.ToString(values[2], null);
                        document.Date = Convert.ToString(values[1], null);
                        current = document;
                        // State 1 marks a suspended iteration with rows still open, so a caller
                        // disposing mid-way closes rows, connection and resource.
                        state = 1;
                        completed = true;
                        return true;
                    }

                    // On exhaustion scopes close innermost first; DisposeResource leaves state at
                    // -1, so any further MoveNext returns false.
                    DisposeRows();
                    rows = null;
                    DisposeConnection();
                    connection = null;
                    DisposeResource();
                    resource = null;
                    completed = true;
                    return false;
                }
                finally
                {
                    // completed stays false only when an exception escapes, in which case Dispose
                    // releases whatever the current state says is open.
                    if (!completed)
                        ((IDisposable) this).Dispose();
                }
            }

            /// <summary>
            /// The final step of every cleanup path; -1 is the terminal state.
            /// </summary>
            private void DisposeResource()
            {
                state = -1;
                if (resource != null)
                    resource.Dispose();
            }

            private void DisposeConnection()
            {
                state = -3;
                if (connection != null)
                    connection.Dispose();
            }

            private void DisposeRows()
            {
                state = -4;
                if (rows != null)
                    rows.Dispose();
            }

            SourceFreshBooksDailyTimeEntryPerProjectDocument IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument>.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            [DebuggerHidden]
            IEnumerator<SourceFreshBooksDailyTimeEntryPerProjectDocument> IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>.GetEnumerator()
            {
                DailyTimeEntryEnumerator result;
                if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    result = this;
                }
                else
                {
                    result = new DailyTimeEntryEnumerator(0);
                    result.owner = owner;
                }

                // The new or reused enumerator receives the public Token as the token it will
                // check.
                result.initialToken = Token;
                return result;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument>) this).GetEnumerator();
            }
        }
    }
}
