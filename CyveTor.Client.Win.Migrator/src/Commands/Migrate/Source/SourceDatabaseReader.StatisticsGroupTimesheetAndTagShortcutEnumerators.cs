/*
 * Reads three kinds of records from a SQL Server Compact source database as lazy, single-pass
 * sequences. Statistics groups are mapped column by column, while timesheets and tag shortcuts are
 * each deserialized from JSON held in the first column. Each nested class is both the sequence and
 * its own enumerator. On the first MoveNext it acquires, in order, a disposable from
 * DisposableFactory, a connection from the owning reader and a row enumerator over the query, and
 * it releases them in reverse order on exhaustion, on error or on Dispose. An integer state
 * records how far acquisition got, so cleanup releases exactly what is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        internal sealed partial class DbStatisticsGroupEnumerator : IEnumerable<SourceDbStatisticsGroup>, IEnumerable, IEnumerator<SourceDbStatisticsGroup>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Advances one row. From state 0 it first acquires the three resources, raising the
            /// state to -3, -4 and -5 after each so Dispose knows what to release if a later step
            /// throws. From state 1 it resumes reading. Any other state means finished or disposed
            /// and yields false.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            // Created first so it is released last; the state is still -1 here, so
                            // if Create throws, Dispose has nothing to release.
                            disposable = DisposableFactory.Create(StringTable.Get(4009), null);
                            state = -3;
                            // Cancellation is checked before connecting and again before each row
                            // is mapped; the OperationCanceledException reaches the catch, which
                            // cleans up before rethrowing.
                            cancelToken.ThrowIfCancellationRequested();
                            connection = Owner.OpenConnection(cancelToken);
                            state = -4;
                            string sql = StringTable.Get(3972);
                            // The query takes no parameters; rows arrive as object arrays, read
                            // lazily while the connection stays open for the whole pass.
                            rowEnumerator = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
                            state = -5;
                            break;

                        // Resuming after a yielded item: back to -5 so that an exception while
                        // reading the next row still releases all three resources.
                        case 1:
                            state = -5;
                            break;

                        default:
                            return false;
                    }

                    // With two rows, the first two calls return true and leave state 1; the third
                    // finds no row, releases everything, leaves state -1 and returns false, and
                    // later calls return false through the default branch.
                    if (rowEnumerator.MoveNext())
                    {
                        object[] row = rowEnumerator.Current;
                        cancelToken.ThrowIfCancellationRequested();
                        var group = new SourceDbStatisticsGroup();
                        // Convert.ToInt32 and Convert.ToDateTime throw InvalidCastException on a
                        // DBNull value, which ends the pass through the catch, so these columns
                        // must hold values.
                        group.StatisticsGroupId = Convert.ToInt32(row[0]);
                        group.Name = Convert.ToString(row[1], null);
                        group.DisplayOrder = Convert.ToInt32(row[2]);
                        // Columns 0 to 2 are read by literal index, the rest through
                        // StateCodes.Get; the row layout must match the column order of the query
                        // text.
                        group.StatisticsGroupType = Convert.ToInt32(row[StateCodes.Get(6)]);
                        group.Date = Convert.ToDateTime(row[StateCodes.Get(15)]);
                        group.GroupBy = Convert.ToInt32(row[StateCodes.Get(14)]);
                        group.TimelineId = Convert.ToInt32(row[StateCodes.Get(16)]);
                        group.UpdatedTime = Convert.ToDateTime(row[StateCodes.Get(12)]);
                        // Kept in the field so both Current properties return it until the next
                        // successful MoveNext.
                        current = group;
                        state = 1;
                        return true;
                    }

                    // Released in reverse order of acquisition; each Clear call lowers the state
                    // one step before disposing, and the fields are nulled afterwards.
                    ClearRowEnumerator();
                    rowEnumerator = null;
                    ClearConnection();
                    connection = null;
                    ClearDisposable();
                    disposable = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    // By now Dispose has released whatever the state showed as held, so callers
                    // see the original exception with no connection left open.
                    throw;
                }
            }

            /// <summary>
            /// Sets -1 before disposing, so a throwing disposal is not retried and MoveNext returns
            /// false from then on.
            /// </summary>
            private void ClearDisposable()
            {
                state = -1;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            /// <summary>
            /// Lowers the state to -3, the level at which only the disposable is still held.
            /// </summary>
            private void ClearConnection()
            {
                state = -3;
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            /// <summary>
            /// Lowers the state to -4, leaving the connection and disposable for the outer cleanup
            /// steps.
            /// </summary>
            private void ClearRowEnumerator()
            {
                state = -4;
                if (rowEnumerator != null)
                {
                    rowEnumerator.Dispose();
                }
            }

            /// <summary>
            /// Returns the last item produced; the field is not cleared at the end, so after
            /// exhaustion it still returns the final row's group.
            /// </summary>
            SourceDbStatisticsGroup IEnumerator<CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics.SourceDbStatisticsGroup>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// A fresh pass needs a new GetEnumerator call, which runs the query again on a new
            /// connection.
            /// </summary>
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            [DebuggerHidden]
            IEnumerator<SourceDbStatisticsGroup> IEnumerable<SourceDbStatisticsGroup>.GetEnumerator()
            {
                SourceDatabaseReader.DbStatisticsGroupEnumerator enumerator;
                // The instance hands itself out only once, on its creating thread and while in
                // state -2. A second foreach or a call from another thread gets a new instance in
                // state 0 with the same Owner, so each pass opens its own connection.
                if ((this.state == -2) && (this.initialThreadId == Environment.CurrentManagedThreadId))
                {
                    this.state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new SourceDatabaseReader.DbStatisticsGroupEnumerator(0);
                    enumerator.Owner = this.Owner;
                }
                // The public token is copied into the private field that MoveNext checks, so
                // changing CancelToken later does not affect a running pass.
                enumerator.cancelToken = this.CancelToken;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceDbStatisticsGroup>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Same lifecycle as the statistics enumerator, but each row's first column holds JSON
        /// deserialized into a SourceTimeSheet.
        /// </summary>
        internal sealed class SourceTimeSheetEnumerator : IEnumerable<SourceTimeSheet>, IEnumerable, IEnumerator<SourceTimeSheet>, IDisposable, IEnumerator
        {
            /// <summary>
            /// 0 means ready to start, -2 constructed as a sequence not yet enumerated, and -1
            /// starting up or finished. -3 means the disposable is held, -4 the connection too, -5
            /// the row enumerator too, and 1 suspended after yielding an item.
            /// </summary>
            private int state;
            private SourceTimeSheet current;
            /// <summary>
            /// Creating thread; GetEnumerator reuses this instance only when called on it.
            /// </summary>
            private int threadId;
            public SourceDatabaseReader Reader;
            private CancellationToken cancellationToken;
            /// <summary>
            /// Set by the creator and copied into cancellationToken whenever an enumerator is
            /// handed out.
            /// </summary>
            public CancellationToken Token;
            private IDisposable disposable;
            private SqlCeConnection connection;
            private IEnumerator<object[]> rowEnumerator;

            [DebuggerHidden]
            public SourceTimeSheetEnumerator(int state)
            {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Releases by state: -3 frees the disposable only, -4 the connection and disposable,
            /// and -5 or 1 all three. Nested finally blocks let outer releases run even if an inner
            /// one throws, and states 0, -1 and -2 hold nothing.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                int currentState = this.state;
                if (currentState == -3 || currentState == -4 || currentState == -5 || currentState == 1)
                {
                    try
                    {
                        if (currentState == -4 || currentState == -5 || currentState == 1)
                        {
                            try
                            {
                                if (currentState == -5 || currentState == 1)
                                {
                                    ClearRowEnumerator();
                                }
                            }
                            finally
                            {
                                ClearConnection();
                            }
                        }
                    }
                    finally
                    {
                        ClearDisposable();
                    }
                }
            }

            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        // Here the token is checked only once, before connecting, not again for
                        // each row.
                        case 0:
                            state = -1;
                            disposable = DisposableFactory.Create(StringTable.Get(3598), null);
                            state = -3;
                            cancellationToken.ThrowIfCancellationRequested();
                            connection = Reader.OpenConnection(cancellationToken);
                            state = -4;
                            string sql = StringTable.Get(3811);
                            rowEnumerator = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
                            state = -5;
                            break;

                        case 1:
                            state = -5;
                            break;

                        default:
                            return false;
                    }

                    if (rowEnumerator.MoveNext())
                    {
                        object[] row = rowEnumerator.Current;
                        // Only column 0 is read, as text, with settings from
                        // JsonSettingsFactory.Create built anew for each row; malformed JSON
                        // throws, which disposes and ends the pass.
                        current = JsonConvert.DeserializeObject<SourceTimeSheet>(Convert.ToString(row[0], null), JsonSettingsFactory.Create());
                        state = 1;
                        return true;
                    }

                    // Exhausted: release in reverse order, leaving state -1 so later MoveNext
                    // calls return false.
                    ClearRowEnumerator();
                    rowEnumerator = null;
                    ClearConnection();
                    connection = null;
                    ClearDisposable();
                    disposable = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    // The catch has already run Dispose, so the rethrown exception leaves nothing
                    // open.
                    throw;
                }
            }

            /// <summary>
            /// Last release step; -1 is set first so a throwing disposal is not retried.
            /// </summary>
            private void ClearDisposable()
            {
                state = -1;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            /// <summary>
            /// Sets -3 before disposing, so the finally chain in Dispose moves on to the disposable
            /// only.
            /// </summary>
            private void ClearConnection()
            {
                state = -3;
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            /// <summary>
            /// Sets -4 before disposing, so a failing row-enumerator disposal is not repeated.
            /// </summary>
            private void ClearRowEnumerator()
            {
                state = -4;
                if (rowEnumerator != null)
                {
                    rowEnumerator.Dispose();
                }
            }

            SourceTimeSheet IEnumerator<CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets.SourceTimeSheet>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Same reuse rule as the statistics enumerator: the instance itself only in state -2
            /// on its creating thread, otherwise a new instance sharing Reader.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<SourceTimeSheet> IEnumerable<SourceTimeSheet>.GetEnumerator()
            {
                SourceDatabaseReader.SourceTimeSheetEnumerator enumerator;
                if ((this.state == -2) && (this.threadId == Environment.CurrentManagedThreadId))
                {
                    this.state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new SourceDatabaseReader.SourceTimeSheetEnumerator(0);
                    enumerator.Reader = this.Reader;
                }
                // Both branches get the current Token copied into the field that MoveNext checks.
                enumerator.cancellationToken = this.Token;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceTimeSheet>)this).GetEnumerator();
            }
        }

        internal sealed partial class TagShortcutEnumerator : IEnumerable<SourceTagShortcut>, IEnumerable, IEnumerator<SourceTagShortcut>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Same state values and meanings as in SourceTimeSheetEnumerator.
            /// </summary>
            private int state;
            private SourceTagShortcut current;
            private int initialThreadId;
            public SourceDatabaseReader Reader;
            private CancellationToken cancellationToken;
            public CancellationToken Token;
            private IDisposable disposable;
            private SqlCeConnection connection;
            private IEnumerator<object[]> rowEnumerator;

            [DebuggerHidden]
            public TagShortcutEnumerator(int state)
            {
                this.state = state;
                this.initialThreadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Cascades through nested finally blocks, so the disposable is released even if
            /// releasing the rows or connection throws.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                int currentState = this.state;
                if (currentState == -3 || currentState == -4 || currentState == -5 || currentState == 1)
                {
                    try
                    {
                        if (currentState == -4 || currentState == -5 || currentState == 1)
                        {
                            try
                            {
                                if (currentState == -5 || currentState == 1)
                                {
                                    // Lowers the state to -4 like the other enumerators do.
                                    ClearRowEnumerator();
                                }
                            }
                            finally
                            {
                                ClearConnection();
                            }
                        }
                    }
                    finally
                    {
                        ClearDisposable();
                    }
                }
            }

            /// <summary>
            /// Same three-step start-up and single pre-connect cancellation check as the timesheet
            /// enumerator, with its own query and disposable name.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            disposable = DisposableFactory.Create(StringTable.Get(3745), null);
                            state = -3;
                            cancellationToken.ThrowIfCancellationRequested();
                            connection = Reader.OpenConnection(cancellationToken);
                            state = -4;
                            string sql = StringTable.Get(3736);
                            rowEnumerator = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
                            state = -5;
                            break;

                        case 1:
                            state = -5;
                            break;

                        default:
                            return false;
                    }

                    if (rowEnumerator.MoveNext())
                    {
                        object[] row = rowEnumerator.Current;
                        // Column 0 holds a JSON document deserialized into a SourceTagShortcut
                        // with freshly created settings; a failure runs Dispose and rethrows.
                        current = JsonConvert.DeserializeObject<SourceTagShortcut>(Convert.ToString(row[0], null), JsonSettingsFactory.Create());
                        state = 1;
                        return true;
                    }

                    // End of rows: resources are released innermost first and the state finishes
                    // at -1.
                    ClearRowEnumerator();
                    rowEnumerator = null;
                    ClearConnection();
                    connection = null;
                    ClearDisposable();
                    disposable = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    throw;
                }
            }

            /// <summary>
            /// Sets -1 before disposing, so the enumerator counts as finished even if this disposal
            /// throws.
            /// </summary>
            private void ClearDisposable()
            {
                state = -1;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
