/*
 * Checks an incoming timeline update against two optional limits read from app settings: a list of
 * allowed schemas and a maximum number of environments per owner. When neither limit is set, or
 * the update produces no timeline, it returns Disposable.Empty without checking. Otherwise it
 * takes a lock keyed by the owner id, loads all timelines and runs the checks. On success it
 * returns the lock's releaser, and the caller holds it until the update is stored, so two
 * concurrent updates for one owner cannot both pass. Any failure releases the lock and rethrows.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.AsyncHelpers;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Shared.Storage.Timelines
{
	public class TimelineConstraintService
	{
		readonly int? _maxTimelineEnvironmentsPerUser;
		readonly string[] _allowedSchemas;
		/// <summary>
		/// One lock per owner id string, so updates for different owners do not wait on each other.
		/// </summary>
		readonly AsyncLockWithKey _asyncLockWithKey = new AsyncLockWithKey(false);

		public TimelineConstraintService(IGlobalAppSettingsSnapshot appSettingsSnapshot)
		{
			_maxTimelineEnvironmentsPerUser = appSettingsSnapshot.Get<int?>("timeline.maxEnvironmentsPerUser");
			_allowedSchemas = appSettingsSnapshot.GetArrayOrNull<string>("timeline.allowedSchemas");
		}

		public async Task<IDisposable> LockAndAssertUpdateAsync(Timeline timelineBeforeUpdate, Timeline timelineAfterUpdate, Func<CancellationToken, Task<Timeline[]>> getTimelinesAsync, Func<CancellationToken, Task<string>> getHomeEnvironmentIdAsync, CancellationToken cancellationToken)
		{
			if ((_maxTimelineEnvironmentsPerUser == null && _allowedSchemas == null) || timelineAfterUpdate == null)
				return Disposable.Empty;

			// The timeline must name an environment, but only once at least one limit is
			// configured.
			if (string.IsNullOrEmpty(timelineAfterUpdate.EnvironmentId))
				throw new TimelineConstraintException("Missing timeline environment ID.");

			// Checked before taking the lock because it needs no other timelines. Contains on a
			// string array uses default equality, so the match is case-sensitive.
			if (_allowedSchemas != null && !_allowedSchemas.Contains(timelineAfterUpdate.Schema.Type.Name))
				throw new TimelineConstraintException(string.Format("Timeline schema '{0}' is not allowed.", timelineAfterUpdate.Schema.Type.Name));

			var releaser = await _asyncLockWithKey.LockAsync(timelineAfterUpdate.OwnerId.ToString(), cancellationToken).ConfigureAwait(false);
			try
			{
				var timelines = await getTimelinesAsync(cancellationToken).ConfigureAwait(false);

				// Excludes the timeline being updated, so its own earlier state never counts
				// against it.
				var otherTimelinesForUser = timelines.Where(t => t.OwnerId == timelineAfterUpdate.OwnerId && t.TimelineKey != timelineAfterUpdate.TimelineKey)
																						 .ToArray();
				if (_maxTimelineEnvironmentsPerUser != null)
				{
					// Runs only when the environment changes. A null before-state counts as a
					// change, so new timelines are always checked.
					if (timelineAfterUpdate.EnvironmentId != timelineBeforeUpdate?.EnvironmentId)
					{
						var homeEnvironmentId = await getHomeEnvironmentIdAsync(cancellationToken).ConfigureAwait(false);

						// Timelines in the home environment never count toward the limit.
						var environmentIds = otherTimelinesForUser.Where(t => t.EnvironmentId != homeEnvironmentId)
																												.Select(t => t.EnvironmentId)
																												.Distinct()
																												.ToArray();

						// Example with a limit of 2 and other timelines in E1 and E2: a new E3
						// gives a count of 2, which is at least 2, so it throws. E1 or the home
						// environment passes. A limit of 0 rejects every environment other than
						// the home one.
						if (timelineAfterUpdate.EnvironmentId != homeEnvironmentId && environmentIds.All(environmentId => environmentId != timelineAfterUpdate.EnvironmentId) && environmentIds.Length >= _maxTimelineEnvironmentsPerUser)
							throw new TimelineConstraintException(string.Format("Max environment count exceeded for user '{0}'.", timelineAfterUpdate.OwnerId));
					}
				}

				if (_allowedSchemas != null)
				{
					// With a schema list configured, an owner may have only one timeline of each
					// schema per environment.
					var matchingSchemaExists = otherTimelinesForUser.Any(t => t.EnvironmentId == timelineAfterUpdate.EnvironmentId && t.Schema.Type.Name == timelineAfterUpdate.Schema.Type.Name);
					if (matchingSchemaExists)
						throw new TimelineConstraintException("Timeline with schema '" + timelineAfterUpdate.Schema.Type.Name + "' already exists for environment '" + timelineAfterUpdate.EnvironmentId + "'.");
				}

				// The caller now owns the lock and must dispose the releaser after saving.
				return releaser;
			}
			catch
			{
				// Releases the lock on every failure, including cancellation and constraint
				// errors, before rethrowing.
				releaser.Dispose();
				throw;
			}
		}
	}
}
