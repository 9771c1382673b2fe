/*
 * Lazily reads statistics rows from the source database and turns each row into a statistics
 * object, one row per MoveNext call. Each enumerator, on its first MoveNext, opens a scope from
 * DisposableFactory, then a connection through Owner.OpenConnection, then runs a parameterless
 * query and walks its object[] rows. The integer state field records which of these resources are
 * held, and every release path reads it: normal end of rows, an exception inside MoveNext, and
 * Dispose. Resources are released in reverse order (rows, connection, scope). A cancellation token
 * copied in GetEnumerator is checked before the query and after each row is fetched.
 */
#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        internal sealed partial class GroupStatisticsEnumerator : IEnumerable<SourceDbGroupStatistics>, IEnumerable, IEnumerator<SourceDbGroupStatistics>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Releases only what the current state says is still held, so in states 0, -1 and -2
            /// it does nothing.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // The state is copied first because DisposeRows, CloseConnection and DisposeScope
                // each overwrite it, and the range checks below must test the value from before
                // any release.
                int currentState = state;
                // (uint)(state + 5) <= 2 holds only for states -5, -4 and -3. For example, -4
                // gives 1, so the connection and the scope are released but not the rows. State 1
                // means a row was yielded, so the rows are still open. Any other state means
                // nothing is held.
                if ((uint)(currentState + 5) <= 2u || currentState == 1)
                {
                    try
                    {
                        // This narrows the range to -5 and -4, the states where the connection was
                        // assigned. At -3 only the scope is disposed.
                        if ((uint)(currentState + 5) <= 1u || currentState == 1)
                        {
                            try
                            {
                                // Only -5 and 1 mean the rows enumerator exists. The nested
                                // finally blocks release resources innermost first: rows, then
                                // connection, then scope, even if an earlier release throws.
                                if (currentState == -5 || currentState == 1)
                                {
                                    try
                                    {
                                    }
                                    finally
                                    {
                                        DisposeRows();
                                    }
                                }
                            }
                            finally
                            {
                                CloseConnection();
                            }
                        }
                    }
                    finally
                    {
                        // DisposeScope leaves the state at -1, so a later MoveNext falls to the
                        // default branch and returns false, and a second Dispose does nothing.
                        DisposeScope();
                    }
                }
            }

            /// <summary>
            /// State 0 acquires the resources and reads the first row. State 1 resumes after a row
            /// was returned. Any other state returns false without touching the database.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                try
                {
                    string sql;
                    switch (state)
                    {
                        case 0:
                            // While the scope is being created the state is -1, so if Create
                            // throws, the catch calls Dispose and nothing is released, because
                            // nothing is held yet.
                            state = -1;
                            disposable = DisposableFactory.Create(StringTable.Get(3121), null);
                            // The scope is now held. If OpenConnection throws, Dispose sees -3 and
                            // releases only the scope.
                            state = -3;
                            connection = Owner.OpenConnection(cancellationToken);
                            // At -4 a failure in the cancellation check or in Query makes Dispose
                            // release the connection and then the scope, but not the rows, which
                            // do not exist yet.
                            state = -4;
                            cancellationToken.ThrowIfCancellationRequested();
                            sql = StringTable.Get(3115);
                            rows = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
                            state = -5;
                            break;
                        case 1:
                            // The state is set to -5 while the next row is fetched, so an
                            // exception from rows.MoveNext or the conversions causes all three
                            // resources to be released.
                            state = -5;
                            break;
                        default:
                            return false;
                    }

                    if (rows.MoveNext())
                    {
                        object[] values = rows.Current;
                        // Cancellation is checked after the row is fetched and before the result
                        // is built. A cancelled token therefore stops between rows, and the catch
                        // releases everything.
                        cancellationToken.ThrowIfCancellationRequested();
                        current = new SourceDbGroupStatistics();
                        // Convert.ToInt32 accepts any convertible numeric column value, but the
                        // second value is cast directly. A value the cast does not accept throws
                        // InvalidCastException, which triggers the cleanup in the catch.
                        current.Timestamps = Convert.ToInt32(values[0]);
                        current.Group = (SourceDbGroupStatisticsGroup)values[1];
                        // State 1 marks that a row was returned while rows, connection and scope
                        // all stay open for the next call.
                        state = 1;
                        return true;
                    }

                    // When the rows run out, the resources are released in reverse order of
                    // acquisition. The fields are then cleared, and the state ends at -1 after
                    // DisposeScope.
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
                    // The exception is rethrown unchanged after Dispose has released whatever the
                    // state showed was held.
                    throw;
                }
            }

            /// <summary>
            /// The state is lowered before the release. Even if disposable.Dispose throws, the
            /// state is already -1, so a repeated Dispose will not release the scope again.
            /// </summary>
            private void DisposeScope()
            {
                state = -1;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            /// <summary>
            /// Setting -3 records that only the scope remains held once the connection is released.
            /// </summary>
            private void CloseConnection()
            {
                state = -3;
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            /// <summary>
            /// Setting -4 records that the connection and the scope remain held once the rows are
            /// released.
            /// </summary>
            private void DisposeRows()
            {
                state = -4;
                if (rows != null)
                {
                    rows.Dispose();
                }
            }

            /// <summary>
            /// Returns the object built by the last successful MoveNext. The value is not cleared
            /// when enumeration ends.
            /// </summary>
            SourceDbGroupStatistics IEnumerator<SourceDbGroupStatistics>.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// To enumerate again, call GetEnumerator on the enumerable instead of resetting the
            /// enumerator.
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
                    return current;
                }
            }

            /// <summary>
            /// State -2 marks an enumerable that has not been enumerated yet. The first
            /// GetEnumerator on the creating thread reuses this object and sets state 0. A second
            /// call sees 0 instead of -2 and creates a new enumerator that shares Owner, so two
            /// loops never share one connection.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<SourceDbGroupStatistics> IEnumerable<SourceDbGroupStatistics>.GetEnumerator()
            {
                GroupStatisticsEnumerator enumerator;
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new GroupStatisticsEnumerator(0);
                    enumerator.Owner = Owner;
                }
                // The token is copied when enumeration begins, so a value assigned to
                // CancellationToken after GetEnumerator does not affect this enumeration.
                enumerator.cancellationToken = CancellationToken;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceDbGroupStatistics>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Follows the same lifecycle and state values as GroupStatisticsEnumerator, but runs a
        /// different query and maps four values per row.
        /// </summary>
        internal sealed class TopStatisticsEnumerator : IEnumerable<SourceDbTopStatistics>, IEnumerable, IEnumerator<SourceDbTopStatistics>, IDisposable, IEnumerator
        {
            /// <summary>
            /// -2 means a fresh enumerable, 0 ready to start, -1 finished with nothing held, -3
            /// scope held, -4 scope and connection held, -5 all three held while a row is read, and
            /// 1 a row returned.
            /// </summary>
            private int state;
            private SourceDbTopStatistics currentTopStatistics;
            /// <summary>
            /// Lets GetEnumerator reuse this object only on the thread that constructed it. Any
            /// other thread gets a new instance.
            /// </summary>
            private int initialThreadId;
            /// <summary>
            /// Owner and CancellationToken are set by the creator before GetEnumerator. Owner
            /// supplies the connection, and the public token is copied into the private one.
            /// </summary>
            public SourceDatabaseReader Owner;
            private System.Threading.CancellationToken cancellationToken;
            public System.Threading.CancellationToken CancellationToken;
            private IDisposable disposable;
            private System.Data.SqlServerCe.SqlCeConnection connection;
            private IEnumerator<object[]> rows;

            /// <summary>
            /// Called with -2 for the enumerable, and with 0 by GetEnumerator for a new enumerator
            /// that is ready to run.
            /// </summary>
            [DebuggerHidden]
            public TopStatisticsEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Uses the same nested release order as GroupStatisticsEnumerator: rows only in states
            /// -5 and 1, the connection in -5, -4 and 1, and the scope in -5, -4, -3 and 1.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                int currentState = state;
                if ((uint)(currentState + 5) <= 2u || currentState == 1)
                {
                    try
                    {
                        if ((uint)(currentState + 5) <= 1u || currentState == 1)
                        {
                            try
                            {
                                if (currentState == -5 || currentState == 1)
                                {
                                    try
                                    {
                                    }
                                    finally
                                    {
                                        DisposeRows();
                                    }
                                }
                            }
                            finally
                            {
                                CloseConnection();
                            }
                        }
                    }
                    finally
                    {
                        DisposeScope();
                    }
                }
            }

            bool IEnumerator.MoveNext()
            {
                try
                {
                    string sql;
                    switch (state)
                    {
                        case 0:
                            // Acquisition follows the same order of scope, then connection, then
                            // rows, with the state advanced before each step so that cleanup can
                            // match it.
                            state = -1;
                            disposable = DisposableFactory.Create(StringTable.Get(3121), null);
                            state = -3;
                            connection = Owner.OpenConnection(cancellationToken);
                            state = -4;
                            cancellationToken.ThrowIfCancellationRequested();
                            // Only the query text differs from the group reader. The scope name
                            // and the order of acquisition are the same.
                            sql = StringTable.Get(3299);
                            rows = connection.Query(sql, Array.Empty<KeyValuePair<string, object>>()).GetEnumerator();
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
                        cancellationToken.ThrowIfCancellationRequested();
                        currentTopStatistics = new SourceDbTopStatistics();
                        // A row with fewer than four values throws IndexOutOfRangeException, and a
                        // value that Convert cannot turn into an int or a DateTime throws as well.
                        // Either way the catch releases everything before rethrowing.
                        currentTopStatistics.Timestamps = Convert.ToInt32(values[0]);
                        currentTopStatistics.GroupCount = Convert.ToInt32(values[1]);
                        currentTopStatistics.Group = (SourceDbGroupStatisticsGroup)values[2];
                        currentTopStatistics.Date = Convert.ToDateTime(values[3]);
                        state = 1;
                        return true;
                    }

                    // On a normal end the resources are released in reverse order, and the state
                    // finishes at -1.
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
                    throw;
                }
            }

            private void DisposeScope()
            {
                state = -1;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            private void CloseConnection()
            {
                state = -3;
                if (connection != null)
                {
                    connection.Dispose();
                }
            }

            private void DisposeRows()
            {
                state = -4;
                if (rows != null)
                {
                    rows.Dispose();
                }
            }

            SourceDbTopStatistics IEnumerator<SourceDbTopStatistics>.Current
            {
                [DebuggerHidden]
                get
                {
                    return currentTopStatistics;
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
                    return currentTopStatistics;
                }
            }

            /// <summary>
            /// Reuses this object for the first enumeration on the creating thread. Otherwise it
            /// creates a new enumerator with state 0 that shares Owner, and then copies the public
            /// token.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<SourceDbTopStatistics> IEnumerable<SourceDbTopStatistics>.GetEnumerator()
            {
                TopStatisticsEnumerator enumerator;
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new TopStatisticsEnumerator(0);
                    enumerator.Owner = Owner;
                }
                enumerator.cancellationToken = CancellationToken;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<SourceDbTopStatistics>)this).GetEnumerator();
            }
        }

        internal sealed partial class GroupStatisticsGroupEnumerator : IEnumerable<SourceDbGroupStatisticsGroup>, IEnumerable, IEnumerator<SourceDbGroupStatisticsGroup>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Holds the same state values as the other two enumerators. The token fields here are
            /// named cancelToken and CancelToken.
            /// </summary>
            private int state;
            private SourceDbGroupStatisticsGroup currentGroup;
            private int initialThreadId;
            public SourceDatabaseReader Owner;
            private System.Threading.CancellationToken cancelToken;
            /// <summary>
            /// Set by the creator before enumeration. Its value is the one the private cancelToken
            /// field receives.
            /// </summary>
            public System.Threading.CancellationToken CancelToken;
            private IDisposable disposable;
            private System.Data.SqlServerCe.SqlCeConnection connection;
            private IEnumerator<object[]> rows;

            /// <summary>
            /// The state passed here has the same meaning as in the other two constructors. The
            /// creating thread is recorded so the enumerable is reused only on that thread.
            /// </summary>
            [DebuggerHidden]
            public GroupStatisticsGroupEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // The snapshot is needed for the same reason as in the other readers: each release
                // step overwrites the state before the next range check would run.
                int currentState = state;
                // This uses the same state range as the other readers. Here the handler methods
                // perform the rows, connection and scope release steps.
                if ((uint)(currentState + 5) <= 2u || currentState == 1)
                {
                    try
                    {
                        if ((uint)(currentState + 5) <= 1u || currentState == 1)
                        {
                            try
                            {
                                if (currentState == -5 || currentState == 1)
                                {
                                    try
                                    {
                                    }
                                    finally
                                    {
                                        DisposeRows();
                                    }
                                }
                            }
                            finally
                            {
                                CloseConnection();
                            }
                        }
                    }
                    finally
                    {
                        DisposeScope();
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
