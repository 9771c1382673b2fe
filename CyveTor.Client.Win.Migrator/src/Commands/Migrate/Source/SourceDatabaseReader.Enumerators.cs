using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        internal sealed partial class GroupStatisticsEnumerator
        {
            private int state;
            private SourceDbGroupStatistics current;
            private int initialThreadId;
            public SourceDatabaseReader Owner;
            private CancellationToken cancellationToken;
            public CancellationToken CancellationToken;
            private IDisposable disposable;
            private SqlCeConnection connection;
            private IEnumerator<object[]> rows;

            /// <summary>
            /// Remembers the creating thread. GetEnumerator reuses this object only on that thread.
            /// </summary>
            [DebuggerHidden]
            public GroupStatisticsEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }
        }

        internal sealed partial class GroupStatisticsGroupEnumerator
        {
            bool IEnumerator.MoveNext()
            {
                try
                {
                    // States: -2 is an unstarted enumerable, 0 is about to start, and 1 is paused
                    // after a row. -1 means finished or running. -3, -4 and -5 mean the scope,
                    // then the connection, then the rows are open.
                    switch (state)
                    {
                        case 0:
                            // Each step raises the state only after its resource exists, so a
                            // throw leaves a state that tells Dispose exactly what to release.
                            state = -1;
                            disposable = DisposableFactory.Create(nameof(GetGroupStatisticsGroup), null);
                            state = -3;
                            connection = Owner.OpenConnection(cancelToken);
                            state = -4;
                            // Cancellation is checked after the connection opens and before the
                            // query runs. A cancelled run still closes the connection through the
                            // catch.
                            cancelToken.ThrowIfCancellationRequested();
                            rows = connection.Query("SELECT g.GroupId, g.GroupKey FROM Groups as g").GetEnumerator();
                            state = -5;
                            break;
                        case 1:
                            state = -5;
                            break;
                        default:
                            return false;
                    }

                    if (rows.MoveNext())
                    {
                        object[] values = rows.Current;
                        // A GroupId that cannot be converted to int throws here, and the catch
                        // releases everything.
                        currentGroup = new SourceDbGroupStatisticsGroup { GroupId = Convert.ToInt32(values[0]), GroupKey = Convert.ToString(values[1], null) };
                        state = 1;
                        return true;
                    }

                    // Releases in reverse order of opening: rows, connection, scope. Each helper
                    // lowers the state first, so nothing is disposed twice.
                    DisposeRows();
                    rows = null;
                    CloseConnection();
                    connection = null;
                    DisposeScope();
                    disposable = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    // The catch has already released whatever the state shows as open.
                    throw;
                }
            }

            private void DisposeScope()
            {
                state = -1;
                if (disposable != null)
                    disposable.Dispose();
            }

            private void CloseConnection()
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

            SourceDbGroupStatisticsGroup IEnumerator<SourceDbGroupStatisticsGroup>.Current => currentGroup;

            object IEnumerator.Current => currentGroup;

            void IEnumerator.Reset()
            {
                // Reset is unsupported; call GetEnumerator again for a fresh pass.
                throw new NotSupportedException();
            }

            IEnumerator<SourceDbGroupStatisticsGroup> IEnumerable<SourceDbGroupStatisticsGroup>.GetEnumerator()
            {
                GroupStatisticsGroupEnumerator enumerator;
                // Reuses this object only if it was never enumerated and the caller is on the
                // creating thread. Otherwise a new enumerator starts at 0, so two loops never
                // share a cursor.
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new GroupStatisticsGroupEnumerator(0);
                    enumerator.Owner = Owner;
                }
                // The public token is copied when GetEnumerator runs; changing it later does not
                // affect a running pass.
                enumerator.cancelToken = CancelToken;
                return enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceDbGroupStatisticsGroup>)this).GetEnumerator();
            }
        }

        internal sealed partial class DbStatisticsGroupEnumerator
        {
            private int state;
            private SourceDbStatisticsGroup current;
            private int initialThreadId;
            public SourceDatabaseReader Owner;
            private CancellationToken cancelToken;
            public CancellationToken CancelToken;
            private IDisposable disposable;
            private SqlCeConnection connection;
            private IEnumerator<object[]> rowEnumerator;

            [DebuggerHidden]
            public DbStatisticsGroupEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                int currentState = state;
                // States 0, -1 and -2 hold nothing, so Dispose does nothing for them.
                if (currentState == -3 || currentState == -4 || currentState == -5 || currentState == 1)
                {
                    try
                    {
                        // Nested finally blocks release in reverse order. Rows are released only
                        // at -5 or 1, the connection from -4 on, and the scope from -3 on. A throw
                        // in one step still runs the rest.
                        if (currentState == -4 || currentState == -5 || currentState == 1)
                        {
                            try
                            {
                                if (currentState == -5 || currentState == 1)
                                    ClearRowEnumerator();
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
        }

        internal sealed partial class TagShortcutEnumerator
        {
            private void ClearConnection()
            {
                // Lowering the state before disposing means a later Dispose skips the connection
                // but still releases what lies below it.
                state = -3;
                if (connection != null)
                    connection.Dispose();
            }

            private void ClearRowEnumerator()
            {
                // Lowering the state before disposing keeps a later Dispose from releasing the
                // rows twice.
                state = -4;
                if (rowEnumerator != null)
                    rowEnumerator.Dispose();
            }

            SourceTagShortcut IEnumerator<SourceTagShortcut>.Current => current;

            object IEnumerator.Current => current;

            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            IEnumerator<SourceTagShortcut> IEnumerable<SourceTagShortcut>.GetEnumerator()
            {
                TagShortcutEnumerator enumerator;
                // A new enumerator is made unless this one is unstarted and on its creating
                // thread. That keeps concurrent or repeated loops independent.
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new TagShortcutEnumerator(0);
                    enumerator.Reader = Reader;
                }
                enumerator.cancellationToken = Token;
                return enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceTagShortcut>)this).GetEnumerator();
            }
        }

        internal sealed partial class SourceTimelineShareEnumerator
        {
            private int state;
            private SourceTimelineShare current;
            private int initialThreadId;
            public SourceDatabaseReader Owner;
            private CancellationToken cancellationToken;
            public CancellationToken CancellationToken;
            private SqlCeConnection connection;
            private IEnumerator<object[]> reader;

            [DebuggerHidden]
            public SourceTimelineShareEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // Only -3, -4 and 1 hold resources. -3 has just the connection; -4 and 1 also have
                // the reader, which is released first.
                if (state != -4 && state != 1)
                {
                    if (state == -3)
                        DisposeConnection();
                    return;
                }
                try
                {
                    DisposeRows();
                }
                finally
                {
                    DisposeConnection();
                }
            }

            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            // Cancellation is checked before any connection opens, so a cancelled
                            // call opens nothing.
                            cancellationToken.ThrowIfCancellationRequested();
                            connection = Owner.OpenConnection(cancellationToken);
                            state = -3;
                            reader = connection.Query("SELECT Id, Name, RemoteTimelineId, ServerId FROM TimelineShares").GetEnumerator();
                            state = -4;
                            break;
                        case 1:
                            state = -4;
                            break;
                        default:
                            return false;
                    }

                    if (reader.MoveNext())
                    {
                        object[] row = reader.Current;
                        // The casts need exact types: Id as long, Name and RemoteTimelineId as
                        // string, ServerId as long or null. Any other type throws
                        // InvalidCastException, and the catch releases the reader and connection.
                        current = new SourceTimelineShare((long)row[0], (string)row[1], (string)row[2], (long?)row[3]);
                        state = 1;
                        return true;
                    }

                    // Reader first, then connection, the reverse of opening.
                    DisposeRows();
                    reader = null;
                    DisposeConnection();
                    connection = null;
                    // With state -1, later MoveNext calls return false through the default branch.
                    state = -1;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    // The catch has already released whatever the state shows as open.
                    throw;
                }
            }
        }
    }
}
