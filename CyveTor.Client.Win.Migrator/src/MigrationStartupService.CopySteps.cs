/*
 * Copies data from the source database into the target stores during migration, running each step
 * in a fixed order from MigrateAsync. Each copy step reads through sourceDatabaseReader, converts
 * the result with TargetConverter and saves it to the matching target database. Every step is
 * awaited before the next starts, so an exception or cancellation in one step skips all the steps
 * after it.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Statistics;
using Shared.Logging;
using Shared.Storage.Timesheets;

internal partial class MigrationStartupService : IStartupService
{
  #region Private methods

  /// <summary>
  /// The steps run one after another; data saved by earlier steps stays saved if a later step
  /// throws.
  /// </summary>
  private async Task MigrateAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
  {
    await MigrateTagSourcesAsync(migrationInfo, cancellationToken).ConfigureAwait(false);

    await CopyStatisticsAsync(cancellationToken).ConfigureAwait(false);

    await CopyActiveTagAsync(cancellationToken).ConfigureAwait(false);

    await CopyTimesheetsAsync(migrationInfo, cancellationToken).ConfigureAwait(false);

    await MigrateTagShortcutsAsync(cancellationToken).ConfigureAwait(false);
  }

  private async Task CopyStatisticsAsync(CancellationToken cancellationToken)
  {
    // Disposing the measurement at the end of the using block times the read, the conversion and
    // every save together.
    using (Log.TimeMeasurement(MethodBase.GetCurrentMethod()))
    {
      Log.WriteLine(LogLevels.Info, "Copy statistics");

      // Groups and their statistics are read by two separate calls, and the converter combines
      // them into one array of group DTOs.
      StatisticsGroupDto[] sourceStatisticsGroupDtos = TargetConverter.Convert(sourceDatabaseReader.ReadAllTagStatisticsGroup(cancellationToken), sourceDatabaseReader.ReadAllTagStatistics(cancellationToken));

      foreach (StatisticsGroupDto statisticsGroupDto in sourceStatisticsGroupDtos)
      {
        // Each save is awaited before the next starts, so cancelling partway leaves the groups
        // already saved in place.
        await statisticsDatabase.SaveAsync(statisticsGroupDto, cancellationToken).ConfigureAwait(false);
      }
    }
  }

  private async Task CopyTimesheetsAsync(MigrationInfo migrationInfo, CancellationToken cancellationToken)
  {
    using (Log.TimeMeasurement(MethodBase.GetCurrentMethod()))
    {
      Log.WriteLine(LogLevels.Info, "Copy timesheets");

      // The converter gets the same migrationInfo that MigrateTagSourcesAsync received earlier in
      // MigrateAsync.
      Timesheet[] sourceTimesheets = TargetConverter.Convert(sourceDatabaseReader.GetTimesheets(cancellationToken), migrationInfo);

      foreach (Timesheet sourceTimesheet in sourceTimesheets)
      {
        await timesheetDatabase.SaveAsync(sourceTimesheet, cancellationToken).ConfigureAwait(false);
      }
    }
  }

  private async Task CopyActiveTagAsync(CancellationToken cancellationToken)
  {
    using (Log.TimeMeasurement(MethodBase.GetCurrentMethod()))
    {
      Log.WriteLine(LogLevels.Info, "Copy last active tag");

      // The four kinds of last-used state all go to lastActiveTagDatabase; each one is saved only
      // when its conversion returns non-null, so a missing value skips only that save.
      LastActiveTagController lastActiveTag = TargetConverter.Convert(sourceDatabaseReader.GetLastActiveTagController(cancellationToken));

      if (lastActiveTag != null)
      {
        await lastActiveTagDatabase.SaveAsync(lastActiveTag, cancellationToken).ConfigureAwait(false);
      }

      LastStopwatchTag lastStopwatchTag = TargetConverter.Convert(sourceDatabaseReader.GetLastStopwatchTag(cancellationToken));

      if (lastStopwatchTag != null)
      {
        await lastActiveTagDatabase.SaveAsync(lastStopwatchTag, cancellationToken).ConfigureAwait(false);
      }

      LastTimerDurations lastTimerDurations = TargetConverter.Convert(sourceDatabaseReader.GetLastTimerDurations(cancellationToken));

      if (lastTimerDurations != null)
      {
        await lastActiveTagDatabase.SaveAsync(lastTimerDurations, cancellationToken).ConfigureAwait(false);
      }

      LastPomodoroTag lastPomodoroTag = TargetConverter.Convert(sourceDatabaseReader.GetLastPomodoroTag(cancellationToken));

      if (lastPomodoroTag != null)
      {
        await lastActiveTagDatabase.SaveAsync(lastPomodoroTag, cancellationToken).ConfigureAwait(false);
      }
    }
  }

  #endregion
}
