/*
 * Copies one source timeline into a target change log inside the caller's transaction. Changes are
 * built in three stages (initial, secondary, then activities in batches), and each change is
 * passed to the state's handler. Processing of one batch runs on a background task while the next
 * batch is read and turned into changes. Across the stages the code tracks the first and last
 * sequence and the largest entity id, and feeds these into the following generator. At the end it
 * flushes the buffer, stores the sequence range and order on the change log, and returns the
 * change log with the collected entity keys.
 */
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Logging;
using Shared.Storage;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal partial class MigrationStartupService : IStartupService
{
	/// <summary>
	/// Returns null when activityCount is 0, before the change log is read or any change is built.
	/// </summary>
	private async Task<Tuple<ChangeLog, EntityKeyItem[]>> MigrateTimelineAsync(Timeline timeline, IDatabaseTransaction transaction, CancellationToken cancellationToken, int activityCount, int chunkSize, SourceTimeline sourceTimeline, Dictionary<int, int> activityGroupIds)
	{
		MigrationOptions options = new MigrationOptions();
		options.Transaction = transaction;
		options.Timeline = timeline;
		options.Service = this;
		options.CancellationToken = cancellationToken;
		using (DisposableFactory.Create(StringTable.Get(8020), null))
		{
			MigrationState state = new MigrationState();
			state.Options = options;
			Log.WriteLine(LogLevels.Info, StringTable.Get(8011) + " " + state.Options.Timeline.TimelineKey);
			if (activityCount == 0)
			{
				return null;
			}

			// The second argument multiplies before it divides in integer arithmetic, so a small
			// per-chunk share is not truncated to zero first. A chunkSize of 0 throws
			// DivideByZeroException.
			state.Progress = progressReport.GetReporter(activityCount, StateCodes.GetScale(3) * activityCount / chunkSize);
			SqlChangeLog changeLog = await targetCoreDatabase.GetChangeLogAsync(state.Options.Transaction, state.Options.Timeline.PublicChangeLogKey, state.Options.CancellationToken).ConfigureAwait(false);

			Dictionary<int, int> folderIdMap = new Dictionary<int, int>();
			Dictionary<int, int> groupIdMap = new Dictionary<int, int>();
			Dictionary<int, int> roundIdMap = new Dictionary<int, int>();
			Dictionary<int, string> nameMap = new Dictionary<int, string>();
			// Keys that differ only in case share one id here, while reverseKeyIdMap compares them
			// ordinally and keeps them apart.
			Dictionary<string, int> keyIdMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, int> reverseKeyIdMap = new Dictionary<string, int>();
			state.ChangeLog = changeLog;
			state.ChangeBuffer = new ConcurrentQueue<Change>();
			state.EntityKeys = new List<EntityKeyItem>();
			state.PendingCount = 0;
			state.ChangeCount = 0;
			Action<Change> changeHandler = new Action<Change>(state.HandleChange);

			Change[] initialChanges = CreateInitialChanges(sourceTimeline.SchemaName, state.Options.Timeline.TimelineKey, folderIdMap, groupIdMap, nameMap, keyIdMap, state.Options.CancellationToken);
			Change firstInitialChange = initialChanges.FirstOrDefault();
			RandomSequence firstSequence = firstInitialChange == null ? null : firstInitialChange.Id;
			Change lastInitialChange = initialChanges.LastOrDefault();
			RandomSequence lastSequence = lastInitialChange == null ? null : lastInitialChange.Id;
			// Falls back to 0 when there are no initial changes, so later generators start
			// numbering from 0.
			int maxChangeId = initialChanges.Any() ? initialChanges.Max(new Func<Change, int>(DelegateCache.Instance.ChangeEntityId)) : 0;
			EnumerableHelper.Each(initialChanges, changeHandler);

			// Receives the last sequence and the largest id from the initial stage, so its changes
			// continue from where those ended.
			Change[] secondaryChanges = CreateSecondaryChanges(sourceTimeline.SchemaName, sourceTimeline.TimelineId, folderIdMap, lastSequence, maxChangeId, state.Options.CancellationToken);
			// firstSequence comes from the secondary stage only when the initial stage produced
			// nothing.
			if (firstSequence == null)
			{
				Change firstSecondaryChange = secondaryChanges.FirstOrDefault();
				firstSequence = firstSecondaryChange == null ? null : firstSecondaryChange.Id;
			}
			Change lastSecondaryChange = secondaryChanges.LastOrDefault();
			RandomSequence secondaryLastSequence = lastSecondaryChange == null ? null : lastSecondaryChange.Id;
			lastSequence = secondaryLastSequence ?? lastSequence;
			// When there are secondary changes, their largest id replaces maxChangeId outright
			// rather than being compared with the earlier value.
			maxChangeId = secondaryChanges.Any() ? secondaryChanges.Max(new Func<Change, int>(DelegateCache.Instance.ChangeEntityId)) : maxChangeId;
			EnumerableHelper.Each(secondaryChanges, changeHandler);

			IDisposable readStep = DisposableFactory.Create(StringTable.Get(7988), null);
			Task pendingTask = null;
			try
			{
				// Activities arrive in batches. For example, a batch size of 100 with 250
				// activities gives batches of 100, 100 and 50.
				foreach (SourceActivity[] activities in EnumerableHelper.Batch<SourceActivity>(sourceDatabaseReader.GetActivities(sourceTimeline.TimelineId, state.Options.CancellationToken), StateCodes.Get(17)))
				{
					// This timing scope covers the wait for the next batch. It is closed when a
					// batch arrives and reopened at the end of each iteration.
					readStep.Dispose();
					readStep = null;
					using (DisposableFactory.Create(StringTable.Get(7970), null))
					{
						Change[] activityChanges = CreateActivityChanges(sourceTimeline.SchemaName, state.Options.Timeline.TimelineKey, activities, folderIdMap, groupIdMap, roundIdMap, nameMap, keyIdMap, reverseKeyIdMap, activityGroupIds, lastSequence, maxChangeId, state.Options.CancellationToken);
						// firstSequence is set once, from the first batch, if earlier stages left
						// it null. lastSequence and maxChangeId are overwritten by every batch.
						firstSequence = firstSequence ?? activityChanges.First().Id;
						lastSequence = activityChanges.Last().Id;
						maxChangeId = activityChanges.Max(new Func<Change, int>(DelegateCache.Instance.ChangeEntityId));
						EnumerableHelper.Each(activityChanges, changeHandler);
					}
					using (DisposableFactory.Create(StringTable.Get(7952), null))
					{
						// The previous batch's processing task is awaited before a new one starts,
						// so at most one ProcessChangesAsync runs at a time. The changes just
						// queued sit in the concurrent buffer meanwhile.
						if (pendingTask != null)
						{
							await pendingTask.ConfigureAwait(false);
						}
					}
					// If the token is already cancelled, Task.Run yields a cancelled task, and the
					// later await throws.
					pendingTask = Task.Run(new Func<Task>(state.ProcessChangesAsync), state.Options.CancellationToken);
					readStep = DisposableFactory.Create(StringTable.Get(7988), null);
				}
			}
			finally
			{
				// Closes the read scope left open after the last batch, or after an exception.
				if (readStep != null)
				{
					readStep.Dispose();
				}
			}

			using (DisposableFactory.Create(StringTable.Get(7952), null))
			{
				// Waits for the final batch's processing before the last flush.
				if (pendingTask != null)
				{
					await pendingTask.ConfigureAwait(false);
				}
			}
			using (DisposableFactory.Create(StringTable.Get(8039), null))
			{
				// Only the first count is kept, and it becomes the pending count checked below.
				Tuple<int, int> counts = await FlushChangesAsync(state.Options.Transaction, state.ChangeBuffer, state.PendingCount, state.ChangeLog.Id, state.ChangeLog.ChangeLog.ChangeLogKey, true, state.Options.CancellationToken).ConfigureAwait(false);
				state.PendingCount = counts.Item1;
			}
			state.Progress(activityCount);

			// Skipped when no stage produced a change, so the change log keeps its existing
			// sequence range.
			if (firstSequence != null)
			{
				// The sequence range is applied first, and the order is then applied from the
				// largest entity id.
				SqlChangeLog updatedChangeLog = new SqlChangeLog(state.ChangeLog.Id, ChangeLogOrderSetter.Apply(ChangeLogSequenceSetter.Apply(state.ChangeLog.ChangeLog, firstSequence, lastSequence, null), maxChangeId));
				state.ChangeLog = await targetCoreDatabase.UpdateChangeLogAsync(state.Options.Transaction, updatedChangeLog, state.Options.CancellationToken).ConfigureAwait(false);
			}
			// Runs only when the final flush left a positive pending count.
			if (state.PendingCount > 0)
			{
				await targetCoreDatabase.ExecuteAsync(state.Options.Transaction, string.Format(StringTable.Get(7937), state.ChangeLog.ChangeLog.ChangeLogKey, StringTable.Get(8179)), state.PendingCount, state.Options.CancellationToken).ConfigureAwait(false);
			}
			return Tuple.Create(state.ChangeLog.ChangeLog, state.EntityKeys.ToArray());
		}
	}
}
